/*
 * Picks a block of consecutive ports for the debug window's services and formats it as a
 * "name:port;name:port" string. The static constructor reads the port range from the current
 * user's registry, falling back to 10000–10100, and rejects a range narrower than the service
 * count. GetNextServicesString holds a named mutex shared across processes while it does three
 * things: it gathers every port in the services strings that RegistryHelper returns, scans the
 * range in whole blocks of four for one with no used port, and passes that block's start to
 * MakeServicesString.
 */
namespace Telerik.JustMock.VS.Async.Helpers
{
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using Telerik.JustMock.AddIn.VSIntegration;
    using Telerik.JustMock.DebugWindow.Service.Model;

    internal static class DebugWindowServicesHelper
    {
        /// <summary>
        /// The mutex is named, so every process that opens it under the same name waits on the same
        /// lock during the port scan.
        /// </summary>
        private static readonly Mutex debugWindowServicesMutex;

        /// <summary>
        /// The range check at the end of the static constructor forces both lazy values at once. A
        /// registry value that is not an int therefore fails type initialization.
        /// </summary>
        internal static readonly Lazy<int> PortRangeStart;

        internal static readonly Lazy<int> PortRangeEnd;

        static DebugWindowServicesHelper()
        {
            debugWindowServicesMutex = new Mutex(false, @"Telerik.JustMock.DebugWindowServicesMutex");

            PortRangeStart = new Lazy<int>(() =>
            {
                var resultValue = PortRangeDefault.Start;
                using (var registryKey = Registry.CurrentUser.OpenSubKey(@"Software\Telerik\JustMock"))
                {
                    if (registryKey != null)
                    {
                        // GetValue returns the passed default when the value name is absent. A
                        // value stored as anything but a DWORD makes the unboxing cast throw.
                        resultValue = (int)registryKey.GetValue("DebugWindowPortRangeStart", resultValue);
                    }
                }

                return resultValue;
            }, isThreadSafe: true);

            PortRangeEnd = new Lazy<int>(() =>
            {
                var resultValue = PortRangeDefault.End;
                using (var registryKey = Registry.CurrentUser.OpenSubKey(@"Software\Telerik\JustMock"))
                {
                    if (registryKey != null)
                    {
                        resultValue = (int)registryKey.GetValue("DebugWindowPortRangeEnd", resultValue);
                    }
                }

                return resultValue;
            }, isThreadSafe: true);

            // This requires End minus Start to be at least 4, the number of service names. For
            // example, the defaults give 10100 - 10000 = 100.
            if (PortRangeEnd.Value - PortRangeStart.Value < ServiceNames.Defaults.Count())
            {
                throw new InvalidOperationException("Wrong port range configuration occured");
            }
        }

        public static string GetNextServicesString()
        {
            var lockTaken = false;
            try
            {
                // Without a timeout this blocks until the mutex is free. If the previous owner
                // exited while holding it, WaitOne throws, but this thread owns it all the same.
                try
                {
                    lockTaken = debugWindowServicesMutex.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                    lockTaken = true;
                }

                if (lockTaken)
                {
                    // The ports of all those services strings are flattened into one list of used
                    // ports.
                    var usedPorts = RegistryHelper.AllDebugWindowServicesStrings.Select(serviceString =>
                        AddressHelper.ServicesFromString(serviceString)).SelectMany(services => services.Values).ToList();

                    var resultPortStart = PortRangeStart.Value;
                    // Candidate blocks start at PortRangeStart and advance by 4, giving 10000,
                    // 10004, 10008 and so on. The condition keeps each block's last port, start +
                    // 3, within PortRangeEnd.
                    while (resultPortStart + ServiceNames.Defaults.Count() - 1 <= PortRangeEnd.Value)
                    {
                        bool isSetOk = true;
                        for (int j = resultPortStart; j < resultPortStart + ServiceNames.Defaults.Count(); j++)
                        {
                            // One taken port rules out the whole block, and the scan jumps to the
                            // next aligned block rather than sliding by one. For example, with
                            // 10002 in use, 10000–10003 is skipped and 10004–10007 is tried.
                            if (usedPorts.Contains(j))
                            {
                                resultPortStart += ServiceNames.Defaults.Count();
                                isSetOk = false;
                                break;
                            }
                        }

                        if (isSetOk)
                        {
                            break;
                        }
                    }

                    // A block past the end means every block within the range overlapped a port
                    // already in use.
                    if (resultPortStart + ServiceNames.Defaults.Count() - 1 > PortRangeEnd.Value)
                    {
                        throw new IndexOutOfRangeException("Port range not available");
                    }

                    // For example, start 10004 yields
                    // "TraceEventsPublishingService:10004;TraceEventsSubscriptionService:10005;MockRepositoryPublishingService:10006;MockRepositorySubscriptionService:10007".
                    return MakeServicesString(ServiceNames.Defaults, resultPortStart);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    debugWindowServicesMutex.ReleaseMutex();
                }
            }

            // This is reached only when the lock was not taken.
            return string.Empty;
        }

        /// <summary>
        /// Assigns ports in the order of services, starting at portStart and counting up by one.
        /// Entries are separated by ";" with no trailing separator, and an empty sequence gives an
        /// empty string.
        /// </summary>
        private static string MakeServicesString(IEnumerable<string> services, int portStart)
        {
            var stringBuilder = new StringBuilder();
            for (var i = 0; i < services.Count(); i++)
            {
                stringBuilder.Append($"{services.ElementAt(i)}:{portStart + i}");

                if (i < services.Count() - 1)
                {
                    stringBuilder.Append(";");
                }
            }

            return stringBuilder.ToString();
        }

        internal static class ServiceNames
        {
            public const string TraceEventsPublishingService = "TraceEventsPublishingService";
            public const string TraceEventsSubscriptionService = "TraceEventsSubscriptionService";

            public const string MockRepositoryPublishingService = "MockRepositoryPublishingService";
            public const string MockRepositorySubscriptionService = "MockRepositorySubscriptionService";

            /// <summary>
            /// The order fixes each service's offset within a block. The count, 4, sets the block
            /// size used by the range check and the scan.
            /// </summary>
            public static readonly string[] Defaults = new[]
            {
                TraceEventsPublishingService,
                TraceEventsSubscriptionService,
                MockRepositoryPublishingService,
                MockRepositorySubscriptionService
            };
        }

        internal static class PortRangeDefault
        {
            public const int Start = 10000;
            public const int End = 10100;
        }
    }
}
