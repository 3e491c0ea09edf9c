/*
 * Newer automation root interface extending _DTE. It redeclares Name and Version with the same
 * DispIds, and it is the type the package obtains and passes to DynamicActivator.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using EnvDTE;

namespace EnvDTE80
{
    [ComImport]
    [DefaultMember("Name")]
    [TypeIdentifier]
    [Guid("2EE1E9FA-0AFE-4348-A89F-ED9CB45C99CF")]
    public interface DTE2 : _DTE
    {
        // Not relevant values are ommited.
        [DispId(0)]
        string Name
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(0)]
            get;
        }

        /// <summary>
        /// DynamicActivator switches on this value to decide which implementation assembly to load.
        /// </summary>
        [DispId(100)]
        string Version
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(100)]
            get;
        }
    }
}
