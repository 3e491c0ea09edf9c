/*
 * COM interop view of a Visual Studio automation project that declares only its Name property. The
 * Guid and TypeIdentifier let this local interface stand for the real automation type.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace EnvDTE
{
    [ComImport]
    [DefaultMember("Name")]
    [TypeIdentifier]
    [Guid("866311E6-C887-4143-9833-645F5B93F6F1")]
    public interface Project
    {
        // Not relevant values are ommited.
        [DispId(0)]
        string Name
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(0)]
            get;
            // Name can be written as well as read, and the string crosses COM as a BSTR in both
            // directions.
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            [DispId(0)]
            set;
        }
    }
}
