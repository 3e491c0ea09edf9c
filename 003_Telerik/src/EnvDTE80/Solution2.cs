/*
 * Extended solution interface used by EntryPointTemplateWizard. GetProjectTemplate turns a
 * template name and a language into a template path, and AddFromTemplate takes that path back to
 * create a project in a given folder.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using EnvDTE;

namespace EnvDTE80
{
    [ComImport]
    [DefaultMember("Item")]
    [TypeIdentifier]
    [Guid("FA238614-FBB1-4314-A7F7-49AE8BB6C6BA")]
    public interface Solution2 : EnvDTE._Solution
    {
        /// <summary>
        /// Redeclared with new, so Item on Solution2 keeps DispId 0 and a VARIANT index like the
        /// base.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0)]
        new Project Item([In][MarshalAs(UnmanagedType.Struct)] object index);

        /// <summary>
        /// Exclusive defaults to false, and the wizard also passes false explicitly.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(15)]
        Project AddFromTemplate([In][MarshalAs(UnmanagedType.BStr)] string FileName, [In][MarshalAs(UnmanagedType.BStr)] string Destination, [In][MarshalAs(UnmanagedType.BStr)] string ProjectName, [In] bool Exclusive = false);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(103)]
        string GetProjectTemplate([MarshalAs(UnmanagedType.BStr)] string TemplateName, [MarshalAs(UnmanagedType.BStr)] string Language);
    }
}
