/*
 * COM interop view of the Visual Studio automation root object, exposing its name, its version
 * string and the open solution. DTE2 extends it, and the package reads the version to choose code
 * for each Visual Studio release.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace EnvDTE
{
    [ComImport]
    [DefaultMember("Name")]
    [TypeIdentifier]
    [Guid("04A72314-32E9-48E2-9B87-A63603454F3E")]
    public interface _DTE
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
        /// Plain text such as "15.0", which this program compares by exact string value.
        /// </summary>
        [DispId(100)]
        string Version
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(100)]
            get;
        }

        /// <summary>
        /// Returned as a COM interface, so a later cast to Solution2 works only if the COM object
        /// supports that interface.
        /// </summary>
        [DispId(209)]
        Solution Solution
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(209)]
            get;
        }
    }
}
