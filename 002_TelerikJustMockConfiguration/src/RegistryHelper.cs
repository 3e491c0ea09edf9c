using Microsoft.Win32;

namespace Telerik.JustMock.Configuration
{
	/// <summary>
	/// Registry access in the 32-bit or the 64-bit view. A null value name is the key's default
	/// value.
	/// </summary>
	static class RegistryHelper
	{
		/// <summary>
		/// The explicit view selects that registry side whatever the bitness of this process.
		/// </summary>
		internal static string ReadRegistryString32(RegistryHive hive, string key, string valueName)
		{
			return ReadRegistryString(hive, RegistryView.Registry32, key, valueName);
		}

		internal static string ReadRegistryString64(RegistryHive hive, string key, string valueName)
		{
			return ReadRegistryString(hive, RegistryView.Registry64, key, valueName);
		}

		internal static bool WriteRegistryString32(RegistryHive hive, string key, string valueName, string value)
		{
			return WriteRegistryString(hive, RegistryView.Registry32, key, valueName, value);
		}

		internal static bool WriteRegistryString64(RegistryHive hive, string key, string valueName, string value)
		{
			return WriteRegistryString(hive, RegistryView.Registry64, key, valueName, value);
		}

		internal static void DeleteRegistryValue32(RegistryHive hive, string key, string valueName)
		{
			DeleteRegistryValue(hive, RegistryView.Registry32, key, valueName);
		}

		internal static void DeleteRegistryValue64(RegistryHive hive, string key, string valueName)
		{
			DeleteRegistryValue(hive, RegistryView.Registry64, key, valueName);
		}

		internal static void DeleteRegistryKey32(RegistryHive hive, string key)
		{
			DeleteRegistryKey(hive, RegistryView.Registry32, key);
		}

		internal static void DeleteRegistryKey64(RegistryHive hive, string key)
		{
			DeleteRegistryKey(hive, RegistryView.Registry64, key);
		}

		static string ReadRegistryString(RegistryHive hive, RegistryView view, string key, string valueName)
		{
			using (var baseKey = RegistryKey.OpenBaseKey(hive, view))
			using (var subKey = baseKey.OpenSubKey(key))
			{
				// Null when the key or the value is missing, or when the value is not a string,
				// such as a DWORD.
				return subKey?.GetValue(valueName) as string;
			}
		}

		static bool WriteRegistryString(RegistryHive hive, RegistryView view, string key, string valueName, string value)
		{
			using (var baseKey = RegistryKey.OpenBaseKey(hive, view))
			using (var subKey = baseKey.CreateSubKey(key))
			{
				// A key that could not be opened is reported as false.
				if (subKey == null)
					return false;
				// An empty name writes the key's default value.
				subKey.SetValue(valueName ?? string.Empty, value, RegistryValueKind.String);
				return true;
			}
		}

		static void DeleteRegistryValue(RegistryHive hive, RegistryView view, string key, string valueName)
		{
			using (var baseKey = RegistryKey.OpenBaseKey(hive, view))
			using (var subKey = baseKey.OpenSubKey(key, true))
			{
				// false: a missing value is not an error.
				subKey?.DeleteValue(valueName ?? string.Empty, false);
			}
		}

		static void DeleteRegistryKey(RegistryHive hive, RegistryView view, string key)
		{
			using (var baseKey = RegistryKey.OpenBaseKey(hive, view))
			{
				// Removes every subkey too. false: a missing key is not an error.
				baseKey.DeleteSubKeyTree(key, false);
			}
		}
	}
}
