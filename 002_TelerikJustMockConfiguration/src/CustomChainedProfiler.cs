using System;
using System.Configuration;

namespace Telerik.JustMock.Configuration {
	internal class CustomChainedProfiler : ChainedProfilerElement {
		IChainedProfiler implementation;

		private IChainedProfiler Implementation {
			get {
				if (implementation == null) {
					var type = typeof(CustomChainedProfiler).Assembly.GetType("Telerik.JustMock.Configuration."+ImplementationName);
					implementation = (IChainedProfiler)Activator.CreateInstance(type, this);
				}
				return implementation;
			}
		}

		public override bool IsLinked {
			get { return Implementation.IsLinked; }
			set { Implementation.IsLinked = value; }
		}

		public override bool IsInstalled {
			get { return Implementation.IsInstalled; }
		}

		[ConfigurationProperty("implementation", IsRequired = true)]
		public string ImplementationName {
			get { return (string)base["implementation"]; }
			set { base["implementation"] = value; }
		}

		[ConfigurationProperty("parameter", IsRequired = false)]
		public string Parameter {
			get { return (string)base["parameter"]; }
			set { base["parameter"] = value; }
		}
	}
}
