/*
 * Redirects the profiler registration kept under NCoverKey and undoes that redirection, with all
 * registry access going through the CustomChainedProfiler passed in. Linking copies the
 * ProfilerCLSID and ProfilerProgID values to backup value names, registers the COM class and
 * ProgID under HKLM, hands the CLSID to a ComServerRegistrationHijacker, then deletes the original
 * values. Unlinking writes the backups back and removes the class and ProgID keys in both hives. A
 * non-empty backup CLSID value is the only marker of the linked state.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace Telerik.JustMock.Configuration
{
	class TestDrivenNCoverHijacker : IChainedProfiler
	{
		/// <summary>
		/// Path sits under Wow6432Node, the node that holds 32-bit registry entries on 64-bit
		/// Windows.
		/// </summary>
		const string NCoverKey = @"SOFTWARE\Wow6432Node\MutantDesign\TestDriven.NET\NCover\1.5";

		const string ProfilerProgIDKey = "ProfilerProgID";
		const string ProfilerCLSIDKey = "ProfilerCLSID";
		/// <summary>
		/// Backup value names hold the original CLSID and ProgID while linked, and IsLinked reads
		/// the CLSID backup.
		/// </summary>
		const string HijackedCLSIDKey = "JustMockHijacked_ProfilerCLSID";
		const string HijackedProgIDKey = "JustMockHijacked_ProfilerProgID";

		readonly CustomChainedProfiler config;

		public TestDrivenNCoverHijacker(CustomChainedProfiler config)
		{
			this.config = config;

			// An existing link is rebuilt: restoring puts the originals back, then hijacking backs
			// them up again and rewrites the class registrations.
			if (this.IsLinked)
			{
				RestoreTestDrivenNCover();
				HijackTestDrivenNCover();
			}
		}

		/// <summary>
		/// Null or empty when the InstallDir value is absent, which IsInstalled treats as not
		/// installed.
		/// </summary>
		string InstallDir => this.config.ReadRegistryString(RegistryHive.LocalMachine, NCoverKey, "InstallDir");

		public bool IsInstalled => !string.IsNullOrEmpty(this.InstallDir);

		/// <summary>
		/// Setting true relinks from scratch through HijackTestDrivenNCover; setting false restores
		/// the originals.
		/// </summary>
		public bool IsLinked
		{
			get
			{
				var oldProfilerCLSID = this.config.ReadRegistryString(RegistryHive.LocalMachine, NCoverKey, HijackedCLSIDKey);
				return !string.IsNullOrEmpty(oldProfilerCLSID);
			}

			set
			{
				if (value)
				{
					HijackTestDrivenNCover();
				}
				else
				{
					RestoreTestDrivenNCover();
				}
			}
		}

		/// <summary>
		/// The CLSID string must parse as a Guid, and Name and Product are fixed labels.
		/// </summary>
		ComServerRegistrationHijacker CreateNCover1Hijacker(string guid)
		{
			return new ComServerRegistrationHijacker()
			{
				Name = "NCover 1.x",
				Product = "NCover 1.x",
				ProfilerGuid = new Guid(guid),
			};
		}

		void HijackTestDrivenNCover()
		{
			// Restoring first means a repeated call re-reads the originals instead of finding
			// ProfilerCLSID already deleted and doing nothing.
			RestoreTestDrivenNCover();

			var ncover1ProfilerCLSID = this.config.ReadRegistryString(RegistryHive.LocalMachine, NCoverKey, ProfilerCLSIDKey);
			var oldNCover1ProfilerProgID = this.config.ReadRegistryString(RegistryHive.LocalMachine, NCoverKey, ProfilerProgIDKey);

			// Because && short-circuits, the CLSID backup is written before the ProgID backup, and
			// registration runs only when both originals are non-empty and both writes report
			// success.
			if (!string.IsNullOrEmpty(ncover1ProfilerCLSID)
				&& !string.IsNullOrEmpty(oldNCover1ProfilerProgID)
				&& this.config.WriteRegistryString(RegistryHive.LocalMachine, NCoverKey, HijackedCLSIDKey, ncover1ProfilerCLSID)
				&& this.config.WriteRegistryString(RegistryHive.LocalMachine, NCoverKey, HijackedProgIDKey, oldNCover1ProfilerProgID))
			{
				// Normalizes to braced form, so a stored value without braces becomes
				// {xxxxxxxx-xxxx-...}; new Guid throws FormatException on a malformed value.
				ncover1ProfilerCLSID = new Guid(ncover1ProfilerCLSID).ToString("B");
				var ncover1ProfilerCLSIDRegPath = @"Software\Classes\CLSID\" + ncover1ProfilerCLSID;
				// Class points at CoverLib.dll in the install directory; the HKCU copy is deleted
				// because per-user class entries take precedence over HKLM ones.
				this.config.WriteRegistryString(RegistryHive.LocalMachine, ncover1ProfilerCLSIDRegPath + @"\InprocServer32", null, Path.Combine(this.InstallDir, "CoverLib.dll"));
				this.config.WriteRegistryString(RegistryHive.LocalMachine, ncover1ProfilerCLSIDRegPath + @"\InprocServer32", "ThreadingModel", "Both");
				this.config.DeleteRegistryKey(RegistryHive.CurrentUser, ncover1ProfilerCLSIDRegPath);

				var ncover1ProfilerProgIDRegPath = @"Software\Classes\" + oldNCover1ProfilerProgID;
				this.config.WriteRegistryString(RegistryHive.LocalMachine, ncover1ProfilerProgIDRegPath, null, "NCover Profiler");
				this.config.WriteRegistryString(RegistryHive.LocalMachine, ncover1ProfilerProgIDRegPath + @"\CLSID", null, ncover1ProfilerCLSID);
				this.config.DeleteRegistryKey(RegistryHive.CurrentUser, ncover1ProfilerProgIDRegPath);

				var th = this.CreateNCover1Hijacker(ncover1ProfilerCLSID);
				th.IsLinked = true;

				// The originals are removed last, only after their backups and the new
				// registrations are in place.
				this.config.DeleteRegistryValue(RegistryHive.LocalMachine, NCoverKey, ProfilerCLSIDKey);
				this.config.DeleteRegistryValue(RegistryHive.LocalMachine, NCoverKey, ProfilerProgIDKey);
			}
		}

		/// <summary>
		/// The CLSID and ProgID halves are handled independently, so a state with only one backup
		/// is still undone.
		/// </summary>
		void RestoreTestDrivenNCover()
		{
			var oldProfilerCLSID = this.config.ReadRegistryString(RegistryHive.LocalMachine, NCoverKey, HijackedCLSIDKey);
			if (!string.IsNullOrEmpty(oldProfilerCLSID))
			{
				this.config.WriteRegistryString(RegistryHive.LocalMachine, NCoverKey, ProfilerCLSIDKey, oldProfilerCLSID);
				this.config.DeleteRegistryValue(RegistryHive.LocalMachine, NCoverKey, HijackedCLSIDKey);

				var regPath = @"Software\Classes\CLSID\" + oldProfilerCLSID;
				this.config.DeleteRegistryKey(RegistryHive.CurrentUser, regPath);
				this.config.DeleteRegistryKey(RegistryHive.LocalMachine, regPath);
			}

			var oldProfilerProgID = this.config.ReadRegistryString(RegistryHive.LocalMachine, NCoverKey, HijackedProgIDKey);
			if (!string.IsNullOrEmpty(oldProfilerProgID))
			{
				this.config.WriteRegistryString(RegistryHive.LocalMachine, NCoverKey, ProfilerProgIDKey, oldProfilerProgID);
				this.config.DeleteRegistryValue(RegistryHive.LocalMachine, NCoverKey, HijackedProgIDKey);

				var regPath = @"Software\Classes\" + oldProfilerProgID;
				this.config.DeleteRegistryKey(RegistryHive.LocalMachine, regPath);
				this.config.DeleteRegistryKey(RegistryHive.CurrentUser, regPath);
			}
		}
	}
}
