using System;
using System.Diagnostics;
using System.Security.Principal;
using System.ServiceModel;
using System.Threading;

namespace Telerik.JustMock.Configuration {
	class JustMockElevatedServiceLocator {
		static readonly Lazy<string> MyPid = new Lazy<string>(() => {
			using (var p = Process.GetCurrentProcess()) {
				return p.Id.ToString();
			}
		});

		static readonly Lazy<bool> isAdmin = new Lazy<bool>(() => {
			var id = WindowsIdentity.GetCurrent();
			var principal = new WindowsPrincipal(id);
			var result = principal.IsInRole(WindowsBuiltInRole.Administrator);

			return result;
		});
		
		static IJustMockElevatedService instance = null;
		internal static IJustMockElevatedService Instance {
			get {
				if (instance == null) {
					if (IsAdmin) {
						instance = new JustMockElevatedService();
					}
					else {
						try {
							StartElevatedServer();

							var binding = BindingFactory.CreateBinding();

							var serviceUri = WcfServiceHelper.GetEndpointUriForMasterPid(MyPid.Value);

							instance = ChannelFactory<IJustMockElevatedService>.CreateChannel(binding, new EndpointAddress(serviceUri));
						} catch (System.ComponentModel.Win32Exception ex) {
							if (ex.NativeErrorCode != 1223) // ERROR_CANCELLED: the user declined elevation
								throw;
						}
					}
				}
				return instance;
			}
		}

		internal static EventWaitHandle GetEventForMasterPid(string masterPid) {
			var signalName = "JustMockElevatedServerReady-" + masterPid;
			var e = new EventWaitHandle(false, EventResetMode.ManualReset, signalName);
			return e;
		}

		private static void StartElevatedServer() {
			var jmExePath = typeof(JustMockElevatedServiceLocator).Assembly.Location;

			var psi = new ProcessStartInfo(jmExePath, "/elevated " + MyPid.Value) {
				Verb = "runas"
			};

			using (var eventHandle = GetEventForMasterPid(MyPid.Value)) {
				using (var process = Process.Start(psi)) {
					while (!eventHandle.WaitOne(100) && !process.HasExited) {
					}
				}
			}
		}

		public static bool IsAdmin {
			get {
				return isAdmin.Value;
			}
		}
	}
}
