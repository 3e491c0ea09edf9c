/*
 * Builds named-pipe endpoint addresses keyed by a process id, and opens a WCF host for a single
 * service instance using BindingFactory's binding.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;

namespace Telerik.JustMock.Configuration
{
	static class WcfServiceHelper
	{
		internal static Uri GetEndpointUriForMasterPid(string masterPid)
		{
			// The pid becomes the final path segment under JustMockElevatedChannel, so each master
			// process gets its own pipe address.
			var result = new Uri(string.Format("net.pipe://localhost/JustMockElevatedChannel/{0}", masterPid), UriKind.Absolute);
			return result;
		}

		internal static ServiceHost StartService<T>(T singletonInstance, Uri serviceUri)
			where T : class
		{
			Exception ex = null;
			ServiceHost svcHost = null;
			// The host is opened on a background thread that is joined at once, so the call still
			// blocks, and any exception from construction or Open is captured and rethrown on the
			// caller's thread.
			var th = new Thread(() =>
			{
				try
				{
					svcHost = new ServiceHost((object)singletonInstance);
					var binding = BindingFactory.CreateBinding();
					svcHost.AddServiceEndpoint(typeof(T), binding, serviceUri);
					svcHost.Open();
				}
				catch (Exception exc)
				{
					ex = exc;
				}
			});
			th.Name = "WCF service startup thread";
			th.IsBackground = true;
			th.Start();
			th.Join();

			if (ex != null)
				throw ex;

			return svcHost;
		}
	}
}
