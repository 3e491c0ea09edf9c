/*
 * Chooses an implementation assembly by Visual Studio version and creates the implementation by
 * reflection. It loads the assembly by name and calls the constructor that matches the given
 * arguments.
 */
using System;
using EnvDTE80;
using Microsoft.VisualStudio.Shell;

namespace Telerik.JustMock.VS
{
    public static class DynamicActivator
    {
        /// <summary>
        /// If the type name is not found, the null type makes Activator.CreateInstance throw; an
        /// object that does not implement T fails the cast.
        /// </summary>
        public static T CreateInstance<T>(string assemblyName, string typeName, params object[] parameters)
        {
            var assembly = System.Reflection.Assembly.Load(assemblyName);
            var type = assembly.GetType(typeName);
            return (T)Activator.CreateInstance(type, parameters);
        }

        internal static IJustMockPackageImplementation CreatePackageImplementation(DTE2 appObject, Package package)
        {
            var version = appObject.Version;
            switch (version)
            {
                // Only exactly "15.0" takes this branch; a version such as "16.0" falls to the
                // default case.
                case "15.0":
                    return CreateInstance<IJustMockPackageImplementation>("Telerik.JustMock.VS2017.Implementation", "Telerik.JustMock.VS.JustMockPackageImplementation", appObject, package);
                default:
                    return CreateInstance<IJustMockPackageImplementation>("Telerik.JustMock.VS.Implementation", "Telerik.JustMock.VS.JustMockPackageImplementation", appObject, package);
            }
        }
    }
}
