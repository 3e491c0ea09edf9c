using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace Telerik.JustMock.Configuration {
	class JustMockConfiguration : ConfigurationSection {
		Product[] products;

		internal static JustMockConfiguration GetConfiguration() {
			var section = ConfigurationManager.GetSection("JustMock") as JustMockConfiguration;
			return section ?? new JustMockConfiguration();
		}

		[ConfigurationProperty("ComRegistrationHijackedProfilers")]
		[ConfigurationCollection(typeof(ConfigurationElementCollection<ComServerRegistrationHijacker>))]
		internal ConfigurationElementCollection<ComServerRegistrationHijacker> ComRegistrationHijackedProfilers {
			get {
				return (ConfigurationElementCollection<ComServerRegistrationHijacker>)this["ComRegistrationHijackedProfilers"];
			}
		}

		[ConfigurationProperty("TransparentIntegrationProfilers")]
		[ConfigurationCollection(typeof(ConfigurationElementCollection<TransparentIntegrator>))]
		internal ConfigurationElementCollection<TransparentIntegrator> TransparentIntegrationProfilers {
			get {
				return (ConfigurationElementCollection<TransparentIntegrator>)this["TransparentIntegrationProfilers"];
			}
		}

		[ConfigurationProperty("MiscellaneousProfilers")]
		[ConfigurationCollection(typeof(ConfigurationElementCollection<CustomChainedProfiler>))]
		internal ConfigurationElementCollection<CustomChainedProfiler> MiscellaneousProfilers {
			get {
				return (ConfigurationElementCollection<CustomChainedProfiler>)this["MiscellaneousProfilers"];
			}
		}

		public IList<Product> Products {
			get {
				if (this.products == null) {
					var chainedProfilers = 
						ComRegistrationHijackedProfilers.Cast<ChainedProfilerElement>()
						.Concat(TransparentIntegrationProfilers.Cast<ChainedProfilerElement>())
						.Concat(MiscellaneousProfilers.Cast<ChainedProfilerElement>())
						.Where(p => p.IsSupported)
						.GroupBy(p => p.Product);

					this.products = chainedProfilers.Select(g => new Product(g.Key, g.ToArray())).ToArray();
				}
				return this.products;
			}
		}

		public void UnlinkAll() {
			foreach (var product in this.Products) {
				product.ProductLinked = false;
			}
		}
	}
}
