/*
 * COM view of an open solution that can be enumerated and that, through Item, returns one project
 * for an index passed as a VARIANT.
 */
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace EnvDTE
{
    /// <summary>
    /// Item is the default member, so late-bound indexing on a solution resolves to it.
    /// </summary>
    [ComImport]
    [DefaultMember("Item")]
    [TypeIdentifier]
    [Guid("26F6CC4B-7A48-4E4D-8AF5-9E960232E05F")]
    public interface _Solution : IEnumerable
    {
        // Not relevant values are ommited.
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0)]
        Project Item([In][MarshalAs(UnmanagedType.Struct)] object index);
    }
}
