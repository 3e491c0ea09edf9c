/*
 * Checks whether an assembly file is a commercial JustMock build by inspecting it inside a
 * temporary AppDomain. LoadAssemblyAndCheckVersion creates the domain, creates this class inside
 * it and receives a proxy, because the class derives from MarshalByRefObject. It calls Run through
 * that proxy and unloads the domain in finally, whether or not the check throws.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security;

namespace Telerik.JustMock.VS.Core
{
    [Serializable]
    public class AssemblyLoadHelper : MarshalByRefObject, IRuntime
    {
        public static bool LoadAssemblyAndCheckVersion(string assemblyPath)
        {
            AppDomain domain = null;

            try
            {
                // Construct and initialize settings for a second AppDomain.
                AppDomainSetup domainSetup = new AppDomainSetup();
                // The new domain's base directory is this assembly's folder, so it can resolve
                // AssemblyLoadHelper when creating the instance.
                domainSetup.ApplicationBase = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                // Create the second AppDomain.
                domain = AppDomain.CreateDomain("TemporaryJmAppDomain", null, domainSetup);

                return ((IRuntime)domain.CreateInstanceAndUnwrap(typeof(AssemblyLoadHelper).Assembly.FullName, typeof(AssemblyLoadHelper).FullName)).Run(assemblyPath);
            }
            finally
            {
                if (domain != null)
                    AppDomain.Unload(domain);
            }
        }
        
        public bool Run(string assemblyPath)
        {
            bool result = false;

            // because the version format in older JustMock releases is not uniform
            // JustMock releases from 2013
            if (AssemblyName.GetAssemblyName(assemblyPath).Version.CompareTo(new Version("2013.3.1105.0")) < 0)
            {
                result = Assembly.ReflectionOnlyLoadFrom(assemblyPath).GetType("Telerik.JustMock.Mock").GetMethod("SetupStatic", new Type[] { typeof(Type) }) != null;
            }
            else
            {
                result = FileVersionInfo.GetVersionInfo(assemblyPath).ProductName.CompareTo("Telerik JustMock Commercial") == 0;
            }

            return result;
        }
    }
}
