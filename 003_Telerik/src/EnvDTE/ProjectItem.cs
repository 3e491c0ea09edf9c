/*
 * COM interop view of a single item inside a project, limited to its Name property. Equivalence
 * with the real automation interface comes from the Guid with TypeIdentifier.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace EnvDTE
{
    [ComImport]
    [DefaultMember("Name")]
    [TypeIdentifier]
    [Guid("0B48100A-473E-433C-AB8F-66B9739AB620")]
    public interface ProjectItem
    {
        // Not relevant values are ommited.
        [DispId(0)]
        string Name
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(0)]
            get;
            // The setter takes the new name as an input BSTR, so renaming goes through the COM
            // object itself.
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            [DispId(0)]
            set;
        }
    }
}
