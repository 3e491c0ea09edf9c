using System;
using System.ServiceModel;

namespace Telerik.JustMock.Configuration {
	static class BindingFactory {
		internal static NetNamedPipeBinding CreateBinding() {
			return new NetNamedPipeBinding() {
				Security = {
					Mode = NetNamedPipeSecurityMode.None,
					Transport = {
						ProtectionLevel = System.Net.Security.ProtectionLevel.None
					},
				},
				SendTimeout = TimeSpan.FromMilliseconds(Int32.MaxValue),
				ReceiveTimeout = TimeSpan.FromMilliseconds(Int32.MaxValue),
			};
		}
	}
}
