using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace Telerik.JustMock.Configuration
{
	static class Program
	{
		/// <summary>
		/// No argument: the window. /elevated &lt;pid&gt;: serves the elevated operations for that
		/// process while it runs. /unlink: unlinks every product.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			switch (GetStartupMode(args))
			{
				case StartupMode.ElevatedServer:
					var masterPid = args[1];
					using (WcfServiceHelper.StartService<IJustMockElevatedService>(new JustMockElevatedService(), WcfServiceHelper.GetEndpointUriForMasterPid(masterPid)))
					using (var ready = JustMockElevatedServiceLocator.GetEventForMasterPid(masterPid))
					{
						ready.Set();
						WaitForExit(int.Parse(masterPid));
					}
					break;
				case StartupMode.Unlink:
					JustMockConfiguration.GetConfiguration().UnlinkAll();
					break;
				default:
					Application.EnableVisualStyles();
					Application.Run(new ConfigurationForm(JustMockConfiguration.GetConfiguration()));
					break;
			}
		}

		static StartupMode GetStartupMode(string[] args)
		{
			switch (args.FirstOrDefault())
			{
				case "/elevated": return StartupMode.ElevatedServer;
				case "/unlink": return StartupMode.Unlink;
				default: return StartupMode.UI;
			}
		}

		/// <summary>
		/// Polls: Mono can't wait for a process that is not its child.
		/// </summary>
		static void WaitForExit(int pid)
		{
			while (IsRunning(pid))
				Thread.Sleep(500);
		}

		static bool IsRunning(int pid)
		{
			try
			{
				using (var process = Process.GetProcessById(pid))
				{
					return !process.HasExited;
				}
			}
			catch (ArgumentException)
			{
				return false;
			}
		}
	}
}
