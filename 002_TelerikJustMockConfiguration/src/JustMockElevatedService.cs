using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceModel;
using Microsoft.Win32;

namespace Telerik.JustMock.Configuration {
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single,
					ConcurrencyMode = ConcurrencyMode.Single,
					IncludeExceptionDetailInFaults = true)]
	class JustMockElevatedService : IJustMockElevatedService {
		static readonly string AllApplicationPackagesSid = "S-1-15-2-1"; 

		void IJustMockElevatedService.CleanOldConfiguration() {
			try {
				JustMockOptionsHelper.CleanOldConfiguration();
			} catch {
				// Let things fail as they will normally, instead of crashing the elevated server.
			}
		}

		bool IJustMockElevatedService.WriteRegistryString32(RegistryHive hive, string key, string valueName, string value) {
			try {
				return RegistryHelper.WriteRegistryString32(hive, key, valueName, value);
			} catch {
				return false;
			}
		}

		bool IJustMockElevatedService.WriteRegistryString64(RegistryHive hive, string key, string valueName, string value) {
			try {
				return RegistryHelper.WriteRegistryString64(hive, key, valueName, value);
			} catch {
				return false;
			}
		}

		void IJustMockElevatedService.DeleteRegistryValue32(RegistryHive hive, string key, string valueName) {
			try {
				RegistryHelper.DeleteRegistryValue32(hive, key, valueName);
			} catch {
			}
		}

		void IJustMockElevatedService.DeleteRegistryValue64(RegistryHive hive, string key, string valueName) {
			try {
				RegistryHelper.DeleteRegistryValue64(hive, key, valueName);
			} catch {
			}
		}

		void IJustMockElevatedService.DeleteRegistryKey32(RegistryHive hive, string key) {
			try {
				RegistryHelper.DeleteRegistryKey32(hive, key);
			} catch {
			}
		}

		void IJustMockElevatedService.DeleteRegistryKey64(RegistryHive hive, string key) {
			try {
				RegistryHelper.DeleteRegistryKey64(hive, key);
			} catch {
			}
		}
	
		void IJustMockElevatedService.AllowJustMockProfilerExecutionFromMetroApp() {
			// Needed for enabling running unit tests on Metro apps (which profiling support is enabled through Telerik.JustMock.Contrib.Metro.Interop).

			try {
				var principal = new SecurityIdentifier(AllApplicationPackagesSid);

				string installDir = Path.GetDirectoryName(typeof(JustMockElevatedService).Assembly.Location);

				foreach (var folder in new[] { @"CodeWeaver\32", @"CodeWeaver\64" }) {
					string actualFolder = Path.Combine(installDir, folder);
					if (Directory.Exists(actualFolder)) {
						var dirInfo = new DirectoryInfo(actualFolder);
						var security = dirInfo.GetAccessControl();
						security.AddAccessRule(new FileSystemAccessRule(principal,
							FileSystemRights.ReadAndExecute,
							AccessControlType.Allow));
						security.AddAccessRule(new FileSystemAccessRule(principal,
							FileSystemRights.ReadAndExecute,
							InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
							PropagationFlags.InheritOnly,
							AccessControlType.Allow));
						dirInfo.SetAccessControl(security);
					}
				}
			} catch {
			}
		}

		public bool CreateSymbolicLink(string symlinkFileName, string targetFileName) {
			try {
				return Win32Imports.CreateSymbolicLink(symlinkFileName, targetFileName, 0);
			} catch (EntryPointNotFoundException) {
				// No defined entry point for CreateSymbolicLink on pre-Vista platforms - so do nothing...
				return false;
			}
		}

		public void DeleteFile(string path) {
			try {
				File.Delete(path);
			} catch {
			}
		}

		public void CreateDirectory(string path) {
			try {
				Directory.CreateDirectory(path);
			} catch {
			}
		}
	}
}
