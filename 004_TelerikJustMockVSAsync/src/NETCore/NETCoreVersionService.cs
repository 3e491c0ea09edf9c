namespace Telerik.NETCore.VersionService
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    /// <summary>
    /// The .NET SDKs installed on the machine, as 'dotnet --list-sdks' names them.
    /// </summary>
    public class NETCoreVersionService
    {
        /// <summary>
        /// Every IDE version sees the same installed SDKs.
        /// </summary>
        public NETCoreVersionService(string ideVersion)
        {
        }

        /// <summary>
        /// The versions, ascending; a preview counts as its release.
        /// </summary>
        public IEnumerable<Version> GetSupportedVersions()
        {
            var info = new ProcessStartInfo("dotnet", "--list-sdks") { UseShellExecute = false, RedirectStandardOutput = true, CreateNoWindow = true };
            using (var process = Process.Start(info))
            {
                var lines = process.StandardOutput.ReadToEnd().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                process.WaitForExit();
                return lines.Select(line => new Version(line.Split(' ', '-')[0])).OrderBy(v => v).ToList();
            }
        }
    }
}
