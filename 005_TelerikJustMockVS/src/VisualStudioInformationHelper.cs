/*
 * Builds a snapshot of the running IDE: every automation add-in with its connected flag, and the
 * display names of registered packages that are currently loaded. Package discovery gets the local
 * registry root through ILocalRegistry2, lists the GUID subkeys of its Packages key under HKLM,
 * and asks IVsShell whether each one is loaded. VsAutomationHelper fetches these services by
 * querying the DTE's COM IServiceProvider.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using EnvDTE;
using JustMockStartPage;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;

namespace Telerik.JustMock.VS
{
    public class VisualStudioInformationHelper
    {
        public static VisualStudioInformation GetCurrentVisualStudioInformation(_DTE applicationObject)
        {
            return new VisualStudioInformation ( GetVisualStudioAddins(applicationObject), GetLoadedVisualStudioExtensions(applicationObject));
        }

        private static VisualStudioAddinInfo[] GetVisualStudioAddins(_DTE applicationObject)
        {
            var visualStudioAddins = new List<VisualStudioAddinInfo>();
            foreach (EnvDTE.AddIn addin in applicationObject.AddIns)
            {
                // Records every add-in, whether or not it is connected.
                visualStudioAddins.Add(new VisualStudioAddinInfo(addin.Name, addin.Connected));
            }
            return visualStudioAddins.ToArray();
        }

        private static string[] GetLoadedVisualStudioExtensions(object dte)
        {
            var loadedVisualStudioExtensions = new List<string>();
            try
            {
                // A failure at any step, including a subkey name that is not a GUID, ends the
                // scan; the names collected up to that point are still returned.
                var registry = VsAutomationHelper.GetService<SLocalRegistry>(dte) as ILocalRegistry2;
                string localRegistryRoot;
                var vsShell = VsAutomationHelper.GetService<IVsShell>(dte);

                ErrorHandler.ThrowOnFailure(registry.GetLocalRegistryRoot(out localRegistryRoot));

                using (var extensionPackagesKey = Registry.LocalMachine.OpenSubKey(Path.Combine(localRegistryRoot, "Packages")))
                {
                    foreach (string extensionGuid in extensionPackagesKey.GetSubKeyNames())
                    {
                        IVsPackage package;
                        Guid packageGuid = new Guid(extensionGuid);

                        string extensionName;
                        using (var extensionKey = extensionPackagesKey.OpenSubKey(extensionGuid))
                            extensionName = (string)extensionKey.GetValue(string.Empty);
                        // Only checks whether the package is loaded without loading it; package is
                        // non-null only when it is loaded.
                        vsShell.IsPackageLoaded(ref packageGuid, out package);

                        if (package != null)
                        {
                            loadedVisualStudioExtensions.Add(extensionName);
                        }
                    }
                }
            }
            catch
            {

            }


            return loadedVisualStudioExtensions.ToArray();
        }
    }

    internal static class VsAutomationHelper
    {
        /// <summary>
        /// Queries the DTE as a COM IServiceProvider, passing one GUID as both the service id and
        /// the interface id. A failing HRESULT is thrown as an exception, and a null pointer yields
        /// null.
        /// </summary>
        public static object GetService(object dte, Guid guid)
        {
            object service = null;
            var serviceProvider = (Microsoft.VisualStudio.OLE.Interop.IServiceProvider)dte;

            var guidService = guid;
            var interfaaceId = guid;

            IntPtr serviceIntPtr;

            // call IServiceProvider.QueryService 
            var hr = serviceProvider.QueryService(ref guidService, ref interfaaceId, out serviceIntPtr);

            if (hr != 0)
            {
                // Converts the failing HRESULT into the matching .NET exception.
                Marshal.ThrowExceptionForHR(hr);
            }
            else if (!serviceIntPtr.Equals(IntPtr.Zero))
            {
                // convert back to an object
                // will be null if the interfaceId is not 
                // supported by the object
                service = Marshal.GetObjectForIUnknown(serviceIntPtr);

                // otherwise release the pointer
                Marshal.Release(serviceIntPtr);
            }

            return service;
        }

        public static TService GetService<TService>(object dte) where TService : class
        {
            // The as cast yields null, instead of throwing, when the object does not implement
            // TService.
            return GetService(dte, typeof(TService).GUID) as TService;
        }
    }
}
