using System;
using System.Configuration;
using System.IO;
using Microsoft.Win32;
using Telerik.JustMock.AddIn;

namespace Telerik.JustMock.Configuration {
	internal class ComServerRegistrationHijacker : ChainedProfilerElement {
		const string HijackeeValueName = "JustMockHijackee";

		[ConfigurationProperty("profilerGuid", IsRequired = true)]
		public Guid ProfilerGuid {
			get { return (Guid)base["profilerGuid"]; }
			set { base["profilerGuid"] = value; }
		}

		private string ClsidKey {
			get { return String.Format(@"CLSID\{0}\InprocServer32", this.ProfilerGuid.ToString("B")); }
		}

		public override bool IsInstalled {
			get {
				string profilerDll = ReadRegistryString(RegistryHive.ClassesRoot, ClsidKey, null);
				return !String.IsNullOrEmpty(profilerDll);
			}
		}

		public override bool IsLinked {
			get {
				string redirectedProfilerDll = ReadRegistryString(RegistryHive.ClassesRoot, ClsidKey, HijackeeValueName);
				return !String.IsNullOrEmpty(redirectedProfilerDll);
			}
			set {
				if (value) {
					this.HijackRegistration();
					return;
				}
				this.RestoreRegistration();
			}
		}

		public override bool IsSupported {
			get { return !Is64Bit || JustMockOptionsHelper.IsWoW64; }
		}

		internal string OriginalServerDll {
			get {
				string origServerDll = ReadRegistryString(RegistryHive.ClassesRoot, ClsidKey, HijackeeValueName);
				if (!String.IsNullOrEmpty(origServerDll))
					return origServerDll;

				return ReadRegistryString(RegistryHive.ClassesRoot, ClsidKey, null);
			}
		}

		private void HijackRegistration() {
			this.RestoreRegistration();
			string key = this.ClsidKey;
			string weaverDll = Is64Bit ? GetWeaverDll64Path() : GetWeaverDll32Path();
			string profilerDll = ReadRegistryString(RegistryHive.ClassesRoot, key, null);
			if (!String.IsNullOrEmpty(profilerDll)) {
				WriteRegistryString(RegistryHive.ClassesRoot, key, HijackeeValueName, profilerDll);
				WriteRegistryString(RegistryHive.ClassesRoot, key, null, weaverDll);
			}
		}

		private void RestoreRegistration() {
			string key = this.ClsidKey;
			string originalDll = ReadRegistryString(RegistryHive.ClassesRoot, key, HijackeeValueName);
			if (!String.IsNullOrEmpty(originalDll)) {
				WriteRegistryString(RegistryHive.ClassesRoot, key, null, originalDll);
				DeleteRegistryValue(RegistryHive.ClassesRoot, key, HijackeeValueName);
			}
		}

		static string GetWeaverDll32Path() {
			string weaverDll = RegistryHelper.ReadRegistryString32(RegistryHive.ClassesRoot, string.Format(@"CLSID\{0}\InprocServer32", JustMockConstants.ProfilerGuid.ToString("B")), null);
			if (String.IsNullOrEmpty(weaverDll)) {
				string directory = Path.GetDirectoryName(typeof(RegistryHelper).Assembly.Location);
				weaverDll = Path.Combine(directory, @"32\Telerik.CodeWeaver.Profiler.dll");
			}

			return weaverDll;
		}

		static string GetWeaverDll64Path() {
			string weaverDll = RegistryHelper.ReadRegistryString64(RegistryHive.ClassesRoot, string.Format(@"CLSID\{0}\InprocServer32", JustMockConstants.ProfilerGuid.ToString("B")), null);
			if (String.IsNullOrEmpty(weaverDll)) {
				string directory = Path.GetDirectoryName(typeof(RegistryHelper).Assembly.Location);
				weaverDll = Path.Combine(directory, @"64\Telerik.CodeWeaver.Profiler.dll");
			}

			return weaverDll;
		}
	}
}
