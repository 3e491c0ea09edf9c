using System;
using System.Diagnostics;

namespace Telerik.JustMock.AddIn
{
    public static class JustMockConstants
    {
        /// <summary>
        /// Read once. It names this IDE's per-instance registry key.
        /// </summary>
        public static readonly int CurrentProcessId = Process.GetCurrentProcess().Id;

        /// <summary>
        /// The profiler's COM class id.
        /// </summary>
        public static readonly Guid ProfilerGuid = new Guid("B7ABE522-A68F-44F2-925B-81E7488E9EC0");
    }
}
