using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.Win32;
using Telerik.JustMock.Analytics;
using Telerik.JustMock.VS;
using Telerik.JustMock.VS.Commands;
using Telerik.JustMock.VS.Core;
using VisualStudio.StandIn;
using VsHost;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The package implementation as the example starts it. Mono has no WPF, so each test stops
    /// before a WPF step.
    /// </summary>
    [Collection("Registry")]
    public class PackageImplementationTests : IDisposable
    {
        private readonly Ide ide = new Ide("16.0");

        public void Dispose()
        {
            // This removes this process's instance key and the analytics setting, so the next test
            // starts from the defaults.
            Registry.CurrentUser.DeleteSubKeyTree(RegistryHelperTests.InstanceKey, false);
            using (var key = Registry.CurrentUser.CreateSubKey(RegistryHelperTests.BaseKey))
            {
                key.DeleteValue("EnableAnalytics", false);
            }
        }

        private JustMockPackageImplementation Start()
        {
            this.ide.Start();
            return (JustMockPackageImplementation)this.ide.Implementation;
        }

        [Fact]
        public void StartMakesThisInstanceKeyEnablesAndListens()
        {
            var implementation = this.Start();

            Assert.NotNull(Registry.CurrentUser.OpenSubKey(RegistryHelperTests.InstanceKey));
            Assert.Equal(Telerik.JustMock.AddIn.JustMockConstants.CurrentProcessId.ToString(), Environment.GetEnvironmentVariable("JUSTMOCK_INSTANCE"));
            Assert.True(implementation.Enabled);
            Assert.Equal(1, Registry.CurrentUser.OpenSubKey(RegistryHelperTests.BaseKey).GetValue("ProfilerEnabled"));
            Assert.Same(implementation, this.ide.ShellPropertyEvents);
            // Begin-shutdown handling is wired through the DTE event add accessor, which the host
            // records by name.
            Assert.True(this.ide.DteEvents.ContainsKey("add_OnBeginShutdown"));
        }

        [Fact]
        public void EnableAndDisableAreBothDisabledAsTheTrialHasExpired()
        {
            this.Start();

            // After Start, commands 0x0301 and 0x0302 stay disabled while 0x0307 stays enabled.
            Assert.False(this.ide.Command(0x0301).Enabled);
            Assert.False(this.ide.Command(0x0302).Enabled);
            Assert.True(this.ide.Command(0x0307).Enabled);
        }

        [Fact]
        public void ShutdownSavesTheEnabledPreferenceBeforeTurningItOff()
        {
            var implementation = this.Start();
            try
            {
                this.ide.Shutdown();

                Assert.False(implementation.Enabled);
                // The user's preference of 1 is stored before the add-in turns off, and only
                // ProfilerEnabled drops to 0.
                Assert.Equal(1, Registry.CurrentUser.OpenSubKey(RegistryHelperTests.BaseKey).GetValue("Enabled"));
                Assert.Equal(0, Registry.CurrentUser.OpenSubKey(RegistryHelperTests.BaseKey).GetValue("ProfilerEnabled"));
            }
            finally
            {
                // Dispose does not clear Enabled, so it is removed here.
                Registry.CurrentUser.OpenSubKey(RegistryHelperTests.BaseKey, true).DeleteValue("Enabled", false);
            }
        }

        [Fact]
        public void ReportIssueDumpsTheAddInsForTheFeedbackPage()
        {
            var addIn = StandIn.Create<EnvDTE.AddIn>(new Dictionary<string, object> { { "Name", "Some add-in" }, { "Connected", true } });
            this.ide.Dte["AddIns"] = StandIn.Create<EnvDTE.AddIns>(new Dictionary<string, object>
                { { "GetEnumerator", Ide.Call(a => new[] { addIn }.GetEnumerator()) } });
            var file = Path.Combine(Path.GetTempPath(), "JustMockVisualStudioInformation.xml");
            // Deleting the file first means the assertion can only see text written by this run.
            File.Delete(file);
            this.Start();

            this.ide.Command(0x0308).Invoke();

            Assert.Contains("Some add-in", File.ReadAllText(file));
        }

        [Fact]
        public void AnalyticsPageThenTheTrackerFollowsTheSetting()
        {
            this.Start();
            AnalyticsTracker.Current.IsEnabled = false;
            // The tracker is forced off and the setting is set to 1, so the page command must
            // re-read the setting to pass.
            Registry.CurrentUser.CreateSubKey(RegistryHelperTests.BaseKey).SetValue("EnableAnalytics", 1);

            this.ide.Command(0x0309).Invoke();

            Assert.True(AnalyticsTracker.Current.IsEnabled);
        }

        [Fact]
        public void SolutionOptionsAreWrittenToAndReadBackFromTheIdeStream()
        {
            var implementation = this.Start();
            implementation.SolutionConfiguration.DontShowAgainInSolution = true;
            var stored = new MemoryStream();
            // This IStream is backed by a MemoryStream. Write and Read report byte counts through
            // their out arguments, and Seek always goes to offset 0 of the given origin, which is
            // enough to rewind.
            var stream = StandIn.Create<IStream>(new Dictionary<string, object>
            {
                { "Write", Ide.Call(a => { stored.Write((byte[])a[0], 0, (int)(uint)a[1]); a[2] = a[1]; return null; }) },
                { "Seek", Ide.Call(a => { stored.Seek(0, (SeekOrigin)(uint)a[1]); ((ULARGE_INTEGER[])a[2])[0].QuadPart = (ulong)stored.Position; return null; }) },
                { "Read", Ide.Call(a => { a[2] = (uint)stored.Read((byte[])a[0], 0, (int)(uint)a[1]); return null; }) },
            });

            implementation.WriteUserOptions(stream, JustMockSolutionConfiguration.SettingsKey);
            // Opening another solution resets the option to null, so the final true can only come
            // from the stream.
            implementation.OnBeforeOpenSolution("other.sln");
            Assert.Null(implementation.SolutionConfiguration.DontShowAgainInSolution);
            implementation.ReadUserOptions(stream, JustMockSolutionConfiguration.SettingsKey);

            Assert.True(implementation.SolutionConfiguration.DontShowAgainInSolution);
        }

        [Fact]
        public void SolutionConfigurationKeepsANullValue()
        {
            var stream = new MemoryStream();
            // A fresh configuration holds null, and the round trip must not turn it into false.
            new JustMockSolutionConfiguration().Save(stream);
            stream.Position = 0;

            Assert.Null(JustMockSolutionConfiguration.Load(stream).DontShowAgainInSolution);
        }

        [Fact]
        public void AnEmptySettingsFileBesideTheSolutionStartsAfreshAndIsWritten()
        {
            var solution = Path.Combine(Path.GetTempPath(), "JustMockEmpty.sln");
            var settings = Path.ChangeExtension(solution, SolutionConfiguration.SettingsFileExtension);
            // An empty settings file is read as no settings: the default false is used and the
            // file is rewritten with it.
            File.WriteAllText(settings, "");
            try
            {
                Assert.False(new SolutionConfiguration(solution).DontShowAgainInSolution);
                Assert.Contains("<DontShowAgainInSolution>false</DontShowAgainInSolution>", File.ReadAllText(settings));
            }
            finally
            {
                File.Delete(settings);
            }
        }
    }
}
