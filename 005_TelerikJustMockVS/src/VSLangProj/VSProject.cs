/*
 * Declares locally, for COM type equivalence, the part of the project automation model the package
 * uses. This covers a project's reference collection, the name and path of each reference and its
 * removal, and adding a reference by path. The DispId on each member selects the automation member
 * that gets called, so it must match the COM interface rather than the declaration order.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace VSLangProj
{
	[ComImport, TypeIdentifier, Guid("2CFB826F-F6BF-480D-A546-95A0381CC411")]
	public interface VSProject
	{
		[DispId(1)]
		References References { [MethodImpl(MethodImplOptions.InternalCall)][DispId(1)][return: MarshalAs(UnmanagedType.Interface)] get; }

		[DispId(4)]
		EnvDTE.Project Project { [MethodImpl(MethodImplOptions.InternalCall)][DispId(4)][return: MarshalAs(UnmanagedType.Interface)] get; }

		[MethodImpl(MethodImplOptions.InternalCall), DispId(9)]
		void Refresh();
	}

	[ComImport, TypeIdentifier, Guid("35D6FB50-35B6-4C81-B91C-3930B0D95386")]
	public interface Reference
	{

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(4)]
		void Remove();

		[DispId(5)]
		String Name { [MethodImpl(MethodImplOptions.InternalCall)][DispId(5)][return: MarshalAs(UnmanagedType.BStr)] get; }

		[DispId(8)]
		String Path { [MethodImpl(MethodImplOptions.InternalCall)][DispId(8)][return: MarshalAs(UnmanagedType.BStr)] get; }

	}
	[ComImport, TypeIdentifier, DefaultMember("Item"), Guid("B8758EE4-0553-4BC9-8432-440449D35C14")]
	public interface References : System.Collections.IEnumerable
	{

		/// <summary>
		/// DispId 0 makes Item the default member; its index is marshalled as a VARIANT.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0)]
		[return: MarshalAs(UnmanagedType.Interface)]
		Reference Item([In][MarshalAs(UnmanagedType.Struct)] object index);

		/// <summary>
		/// Takes a file path, marshalled as a BSTR, and returns a Reference.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(6)]
		[return: MarshalAs(UnmanagedType.Interface)]
		Reference Add([In][MarshalAs(UnmanagedType.BStr)] String bstrPath);

	}
}
