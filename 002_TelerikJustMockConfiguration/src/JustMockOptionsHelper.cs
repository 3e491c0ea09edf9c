using System;
using System.Runtime.InteropServices;

namespace Telerik.JustMock.Configuration
{
	static class JustMockOptionsHelper
	{
		/// <summary>
		/// A 64-bit OS, where 32-bit programs run under WoW64.
		/// </summary>
		internal static bool IsWoW64
		{
			get { return Environment.Is64BitOperatingSystem; }
		}

		/// <summary>
		/// Unlinks every product of the configuration.
		/// </summary>
		internal static void CleanOldConfiguration()
		{
			JustMockConfiguration.GetConfiguration().UnlinkAll();
		}
	}

	static class Win32Imports
	{
		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.I1)]
		internal static extern bool CreateSymbolicLink(string symlinkFileName, string targetFileName, int flags);
	}
}
