namespace Telerik.JustMock.DebugWindow.Service.Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// A mock invocation reported by the debug window's services.
    /// </summary>
    public class Invocation
    {
    }

    /// <summary>
    /// An argument matcher reported by the debug window's services.
    /// </summary>
    public class Matcher
    {
    }

    public static class AddressHelper
    {
        /// <summary>
        /// "name:port;name:port" to name -> port.
        /// </summary>
        public static Dictionary<string, int> ServicesFromString(string services)
        {
            return services.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(service => service.Split(':'))
                .ToDictionary(pair => pair[0], pair => int.Parse(pair[1]));
        }
    }
}
