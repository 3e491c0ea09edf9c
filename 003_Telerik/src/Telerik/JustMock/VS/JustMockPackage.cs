using System;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.InteropServices;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;
using OleInterop = Microsoft.VisualStudio.OLE.Interop;
using Telerik.JustMock.VS;
using System.Reflection;
using System.IO;
using System.Linq;

#if VS2012 || VS2013 || VS2015 || VS2017 || VS2019
using Microsoft.VisualStudio.Shell.Events;
#else
using Microsoft.VisualStudio.Shell;
#endif

namespace Telerik.JustMock.VS
{
    /// <summary>
    /// This is the class that implements the package exposed by this assembly.
    /// 
    /// The minimum requirement for a class to be considered a valid package for Visual Studio
    /// is to implement the IVsPackage interface and register itself with the shell.
    /// This package uses the helper classes defined inside the Managed Package Framework (MPF)
    /// to do it: it derives from the Package class that provides the implementation of the 
    /// IVsPackage interface and uses the registration attributes defined in the framework to
    /// register itself and its components with the shell. 
    /// 
    /// The package object is created when user selects Telerik->JustMock new project option template.
    /// </summary>
    // This attribute tells the registration utility (regpkg.exe) that this class needs
    // to be registered as package.
    [PackageRegistrationAttribute(UseManagedResourcesOnly = true)]
    // This attribute is used to register the information needed to show this package
    // in the Help/About dialog of Visual Studio.
#if VS2017 || VS2019
    [InstalledProductRegistrationAttribute("#110", "#112", "2020.1.113.1", IconResourceID = 400)]
#else
    [InstalledProductRegistrationAttribute("#110", "#112", "2020.1.113.1", IconResourceID = 400)]
#endif
    [ProvideMenuResource("Menus.ctmenu", 1)]

    [ProvideAutoLoad("{ADFC4E64-0397-11D1-9F4E-00A0C911004F}")]
    // This guid must match the guid specified to ProvideProjectFactory that hosts the vstemplate
    [Guid(GuidList.guidTelerik_JustMock_VSPkgString)]

    //this attribute will expose the JustMock specific extensions ...
    // !!! DO NOT set useCleanLanguage !!!
    [ProvideProjectFactory(typeof(TelerikProjectFactory), null, null, null, null, null, SortPriority = 1, LanguageVsTemplate = "Telerik")]
    public sealed class JustMockPackage : Package, IVsPersistSolutionOpts
    {
        private readonly DTE2 applicationObject;
        private readonly IJustMockPackageImplementation packageImplementation;

        private static readonly Lazy<string> JustMockInstallPath = new Lazy<string>(
            () =>
            {
                using (var key = Registry.LocalMachine.OpenSubKey(@"Software\Telerik\JustMock"))
                {
                    return (string)key.GetValue("BinaryPath");
                }
            },
            true);

        static JustMockPackage()
        {
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
        }

        /// <summary>
        /// Default constructor of the package.
        /// Inside this method you can place any initialization code that does not require 
        /// any Visual Studio service because at this point the package object is created but 
        /// not sited yet inside Visual Studio environment. The place to do all the other 
        /// initialization is the Initialize method.
        /// </summary>
        public JustMockPackage()
        {
            try
            {
                applicationObject = GetGlobalService(typeof(EnvDTE.DTE)) as DTE2;
                packageImplementation = DynamicActivator.CreatePackageImplementation(applicationObject, this);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /////////////////////////////////////////////////////////////////////////////
        // Overriden Package Implementation

        /// <summary>
        /// Initialization of the package; this method is called right after the package is sited, so this is the place
        /// where you can put all the initialization code that rely on services provided by VisualStudio.
        /// </summary>
        protected override void Initialize()
        {
            try
            {
                // Add our command handlers for menu (commands must exist in the .vsct file)
                var shell = GetService(typeof(SVsShell)) as IVsShell;
                var menuCommandService = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;

                base.Initialize();

                packageImplementation.Initialize(shell, menuCommandService);
            }
            catch (Exception)
            {
                throw;
            }
        }

        protected override void Dispose(bool disposing)
        {
            packageImplementation.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// This function is the callback used to execute a command when the a menu item is clicked.
        /// See the Initialize method to see how the menu item is associated to this function using
        /// the OleMenuCommandService service and the MenuCommand class.
        /// </summary>
        private void MenuItemCallback(object sender, EventArgs e)
        {
            // Show a Message Box to prove we were here
            IVsUIShell uiShell = (IVsUIShell)GetService(typeof(SVsUIShell));
            Guid clsid = Guid.Empty;
            int result;
            ErrorHandler.ThrowOnFailure(uiShell.ShowMessageBox(
                       0,
                       ref clsid,
                       "Telerik.JustMock.VS",
                       string.Format(CultureInfo.CurrentCulture, "Inside {0}.MenuItemCallback()", this.ToString()),
                       string.Empty,
                       0,
                       OLEMSGBUTTON.OLEMSGBUTTON_OK,
                       OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST,
                       OLEMSGICON.OLEMSGICON_INFO,
                       0,        // false
                       out result));
        }

        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                if (args.Name.Contains(".resources") || args.Name.Contains("XmlSerializers"))
                    return null;

                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (assembly.FullName == args.Name)
                        return assembly;
                }

                var assemblyName = new AssemblyName(args.Name);

                var name = args.Name.Split(',')[0];

                var exePath = Path.Combine(JustMockInstallPath.Value, name + ".dll");
                var dllPath = Path.Combine(JustMockInstallPath.Value, name + ".exe");

                if (File.Exists(exePath))
                {
                    if (MatchAssemblyNames(AssemblyName.GetAssemblyName(exePath), assemblyName))
                        return Assembly.LoadFrom(exePath);
                }
                else if (File.Exists(dllPath))
                {
                    if (MatchAssemblyNames(AssemblyName.GetAssemblyName(dllPath), assemblyName))
                        return Assembly.LoadFrom(dllPath);
                }               
            }
            catch (Exception) { }

            return null;
        }

        private static bool MatchAssemblyNames(AssemblyName first, AssemblyName second)
        {
            if (string.Compare(first.Name, second.Name, StringComparison.OrdinalIgnoreCase) != 0)
                return false;

            if (first.Version != null && second.Version != null)
            {
                if (!first.Version.Equals(second.Version))
                    return false;
            }

            if (first.CultureInfo != null && second.CultureInfo != null)
            {
                if (first.CultureInfo.EnglishName != second.CultureInfo.EnglishName)
                    return false;
            }

            var firstToken = first.GetPublicKeyToken();
            var secondToken = second.GetPublicKeyToken();

            if (firstToken != null && secondToken != null)
            {
                for (int i = 0; i < firstToken.Length; ++i)
                {
                    if (firstToken[i] != secondToken[i])
                        return false;
                }
            }

            return true;
        }

        #region IVsPersistSolutionOpts Members

        int IVsPersistSolutionOpts.LoadUserOptions(IVsSolutionPersistence pPersistence, uint grfLoadOpts)
        {
            return packageImplementation.LoadUserOptions(pPersistence, grfLoadOpts);
        }

        int IVsPersistSolutionOpts.ReadUserOptions(OleInterop.IStream pOptionsStream, string pszKey)
        {
            return packageImplementation.ReadUserOptions(pOptionsStream, pszKey);
        }

        int IVsPersistSolutionOpts.SaveUserOptions(IVsSolutionPersistence pPersistence)
        {
            return packageImplementation.SaveUserOptions(pPersistence);
        }

        int IVsPersistSolutionOpts.WriteUserOptions(OleInterop.IStream pOptionsStream, string pszKey)
        {
            return packageImplementation.WriteUserOptions(pOptionsStream, pszKey);
        }

        #endregion
    }
}
