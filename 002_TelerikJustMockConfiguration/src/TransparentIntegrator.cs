/*
 * Configuration element that integrates the profiler by writing the braced
 * JustMockConstants.ProfilerGuid to the registry value named by its key and valueName attributes.
 * The linked state means the HKLM value equals that GUID string. Enabling deletes any HKCU copy
 * and then writes to HKLM, while disabling deletes the HKLM value. After deserialization, an
 * existing HKCU registration is moved to HKLM.
 */
using C = System.Configuration;
using Microsoft.Win32;
using Telerik.JustMock.AddIn;

namespace Telerik.JustMock.Configuration
{
	class TransparentIntegrator : ChainedProfilerElement
	{
		[C::ConfigurationProperty("key")]
		public string TransparentIntegrationKey
		{
			get { return (string)this["key"]; }
			set { this["key"] = value; }
		}

		[C::ConfigurationProperty("valueName")]
		public string TransparentIntegrationValueName
		{
			get { return (string)this["valueName"]; }
			set { this["valueName"] = value; }
		}

		/// <summary>
		/// Always reported as installed.
		/// </summary>
		public override bool IsInstalled
		{
			get
			{
				return true;
			}
		}

		protected override void PostDeserialize()
		{
			this.CleanUpHkcuRegistration();
			base.PostDeserialize();
		}

		public override bool IsLinked
		{
			get { return this.IsIntegrated(RegistryHive.LocalMachine); }
			set
			{
				if (value)
				{
					this.EnableIntegration();
				}
				else
				{
					this.DisableIntegration(RegistryHive.LocalMachine);
				}
			}
		}

		private void EnableIntegration()
		{
			this.DisableIntegration(RegistryHive.CurrentUser);

			this.WriteRegistryString(RegistryHive.LocalMachine, this.TransparentIntegrationKey, this.TransparentIntegrationValueName, JustMockConstants.ProfilerGuid.ToString("B"));
		}

		private void DisableIntegration(RegistryHive hive)
		{
			this.DeleteRegistryValue(hive, this.TransparentIntegrationKey, this.TransparentIntegrationValueName);
		}

		private bool IsIntegrated(RegistryHive hive)
		{
			// The comparison is an exact string match on the braced form, so a stored value
			// without braces or with different letter case reads as not integrated.
			return this.ReadRegistryString(hive, this.TransparentIntegrationKey, this.TransparentIntegrationValueName) == JustMockConstants.ProfilerGuid.ToString("B");
		}

		private void CleanUpHkcuRegistration()
		{
			if (this.IsIntegrated(RegistryHive.CurrentUser))
			{
				this.EnableIntegration();
			}
		}
	}
}
