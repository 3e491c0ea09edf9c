using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Telerik.JustMock.Configuration {
	class DiscoveryEngineMassager : IChainedProfiler {
		readonly CustomChainedProfiler config;
		public DiscoveryEngineMassager(CustomChainedProfiler config) {
			this.config = config;
		}

		public bool IsLinked {
			get {
				return !Links.Any() ? false : Links.All(kvp => File.Exists(kvp.Key));
			}
			set {
				if (value)
					Link();
				else
					Unlink();
			}
		}

		public bool IsInstalled {
			get {
				return this.IntelliTrace32.IsInstalled;
			}
		}

		Dictionary<string, string> links;
		private Dictionary<string, string> Links {
			get {
				if (links == null) {
					var links = new Dictionary<string, string>();
					var devenvdir = this.DevEnvDirectory;
					if (devenvdir != null) {
						links.Add(devenvdir, IntelliTrace32.OriginalServerDll);
						string testwindoow = Path.Combine(devenvdir, @"CommonExtensions\Microsoft\TestWindow");
						links.Add(testwindoow, IntelliTrace32.OriginalServerDll);
						if (this.IntelliTrace64.IsInstalled) {
							links.Add(Path.Combine(testwindoow, "x64"), IntelliTrace64.OriginalServerDll);
						}
					}

					this.links = links.ToDictionary(kvp => Path.Combine(kvp.Key, Path.GetFileName(kvp.Value)), kvp => kvp.Value);
				}

				return links;
			}
		}

		private void Unlink() {
			foreach (var link in Links.Keys) {
				try {
					JustMockElevatedServiceLocator.Instance.DeleteFile(link);
				} catch {
					// Can't do much about it...
				}
			} 
		}

		private void Link() {
			this.Unlink();

			foreach (var link in Links) {
				JustMockElevatedServiceLocator.Instance.CreateDirectory(Path.GetDirectoryName(link.Key));
				JustMockElevatedServiceLocator.Instance.CreateSymbolicLink(link.Key, link.Value);
			}
		}

		private Dictionary<string, string> Params {
			get {
				var ps = config.Parameter.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
				return ps
					.Select(s => s.Split('='))
					.ToDictionary(ss => ss[0].Trim(), ss => ss.Length > 1 ? ss[1].Trim() : "");
			}
		}

		private ComServerRegistrationHijacker IntelliTrace32 {
			get {
				var cfg = JustMockConfiguration.GetConfiguration();
				return cfg.ComRegistrationHijackedProfilers[Params["32"]];
			}
		}

		private ComServerRegistrationHijacker IntelliTrace64 {
			get {
				var cfg = JustMockConfiguration.GetConfiguration();
				return cfg.ComRegistrationHijackedProfilers[Params["64"]];
			}
		}

		string DevEnvDirectory {
			get {
				var cfg = JustMockConfiguration.GetConfiguration();
				var origDevEnvWoW64 = IntelliTrace32.OriginalServerDll;
				if (String.IsNullOrEmpty(origDevEnvWoW64))
					return null;

				// dig up to the nearest "IDE" folder from the original server's path
				string lastDir = null;
				for (string currDir = origDevEnvWoW64; currDir != null; currDir = Path.GetDirectoryName(currDir)) {
					if (Path.GetFileName(currDir) == "IDE") {
						lastDir = currDir;
						break;
					}
				}
				return lastDir;
			}
		}
	}
}
