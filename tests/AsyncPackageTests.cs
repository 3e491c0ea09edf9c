extern alias async;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using async::Telerik.JustMock.DebugWindow.Service.Model;
using async::Telerik.JustMock.VS.Async.Helpers;
using async::Telerik.JustMock.VS.Async.Settings;
using async::Telerik.JustMock.VS.Async.VSTemplateWizard;
using async::Telerik.JustMock.VS.Tracking;
using Microsoft.Win32;
using Telerik.JustMock.AddIn.VSIntegration;
using Xunit;
using WizardRunKind = async::Microsoft.VisualStudio.TemplateWizard.WizardRunKind;

namespace Tests
{
    /// <summary>
    /// The async package (004), stopping before its WPF window and dialog page.
    /// </summary>
    [Collection("Registry")]
    public class AsyncPackageTests : IDisposable, IOptionsTracker
    {
        /// <summary>
        /// Options reported through IOptionsTracker, in the order they were reported.
        /// </summary>
        private readonly List<string> tracked = new List<string>();

        /// <summary>
        /// Each test starts with the current instance key. Dispose removes that key and the common
        /// MockGenerationRulesEnabled value, so no test sees another's settings. The Registry
        /// collection keeps these tests from running in parallel.
        /// </summary>
        public AsyncPackageTests()
        {
            RegistryHelper.CreateCurrentInstanceKey();
        }

        public void Dispose()
        {
            // Cleared so that a later test does not report into this disposed instance.
            JustMockSettingsModel.OptionsTracker = null;
            Registry.CurrentUser.DeleteSubKeyTree(RegistryHelperTests.InstanceKey, false);
            Registry.CurrentUser.CreateSubKey(RegistryHelperTests.BaseKey).DeleteValue("MockGenerationRulesEnabled", false);
        }

        void IOptionsTracker.TrackOption(string optionName, string value)
        {
            this.tracked.Add(optionName + "=" + value);
        }

        [Fact]
        public void OptionsLoadTheirDefaultsAndSavePerInstanceOrCommonToAll()
        {
            var model = JustMockSettingsModel.Create();
            Assert.True(model.AsyncContextResolutionEnabled);
            Assert.False(model.OnDemandInstrumenationEnabled);
            Assert.True(model.MockGenerationRulesEnabled);

            // Set after Create. The assertion below expects exactly the two changed options; the
            // unchanged AsyncContextResolutionEnabled is not reported.
            JustMockSettingsModel.OptionsTracker = this;
            model.OnDemandInstrumenationEnabled = true;
            model.MockGenerationRulesEnabled = false;
            model.Save();

            Assert.Equal(new[] { "OnDemandInstrumenationEnabled=True", "MockGenerationRulesEnabled=False" }, this.tracked);
            // OnDemandInstrumenationEnabled is stored per instance and MockGenerationRulesEnabled
            // under the common key, both as 1/0 ints.
            Assert.Equal(1, Registry.CurrentUser.OpenSubKey(RegistryHelperTests.InstanceKey).GetValue("OnDemandInstrumenationEnabled"));
            Assert.Equal(0, Registry.CurrentUser.OpenSubKey(RegistryHelperTests.BaseKey).GetValue("MockGenerationRulesEnabled"));
            var loaded = JustMockSettingsModel.Create();
            Assert.True(loaded.OnDemandInstrumenationEnabled);
            Assert.False(loaded.MockGenerationRulesEnabled);
        }

        /// <summary>
        /// Second's category is the unsupported one, so First lies before it and Third after it.
        /// </summary>
        private class UnsupportedModel : BaseSettingsModel<UnsupportedModel>
        {
            [System.ComponentModel.Category("Profiler Runtime Options")]
            [DefaultValue(true)]
            public bool First { get; set; }

            [System.ComponentModel.Category("Other Options")]
            [DefaultValue(true)]
            public bool Second { get; set; }

            [System.ComponentModel.Category("Profiler Runtime Options")]
            [DefaultValue(true)]
            public bool Third { get; set; }
        }

        [Fact]
        public void LoadAndSaveStopAtAnUnsupportedCategory()
        {
            RegistryHelper.SetPerProcessRegistryBoolValue("Third", true);
            // Third is true in the registry and has DefaultValue true, yet reads false: loading
            // stops at Second's category, so Third keeps bool's default.
            var model = UnsupportedModel.Create();
            Assert.True(model.First);
            Assert.False(model.Third);

            model.First = false;
            model.Third = false;
            model.Save();

            Assert.False(RegistryHelper.GetPerProcessRegistryBoolValue("First", true));
            // Saving stops at the same place, so Third's stored true is left as it was.
            Assert.True(RegistryHelper.GetPerProcessRegistryBoolValue("Third", false));
        }

        [Fact]
        public void EachDebugWindowReservesTheNextFreePortBlock()
        {
            // As MockDebugWindowImpl does on creation.
            var first = DebugWindowServicesHelper.GetNextServicesString();
            // Once the first block is stored, the next call skips it. Blocks are four ports, so
            // the first block is 10000-10003 and the second 10004-10007.
            RegistryHelper.DebugWindowServices = first;
            var second = DebugWindowServicesHelper.GetNextServicesString();

            Assert.Equal(
                "TraceEventsPublishingService:10000;TraceEventsSubscriptionService:10001;MockRepositoryPublishingService:10002;MockRepositorySubscriptionService:10003",
                first);
            Assert.Equal(10004, AddressHelper.ServicesFromString(second)["TraceEventsPublishingService"]);
            Assert.Equal(10007, AddressHelper.ServicesFromString(second)["MockRepositorySubscriptionService"]);
        }

        [Fact]
        public void APortBlockIsGivenAndTheLockFreedAfterItsOwnerDiedHoldingIt()
        {
            using (var mutex = new System.Threading.Mutex(false, "Telerik.JustMock.DebugWindowServicesMutex"))
            {
                // The thread takes the named mutex and ends without releasing it, which leaves the
                // mutex abandoned.
                var owner = new System.Threading.Thread(() => mutex.WaitOne());
                owner.Start();
                owner.Join();

                Assert.StartsWith("TraceEventsPublishingService:10000;", DebugWindowServicesHelper.GetNextServicesString());
                // Another process's thread can take it now.
                Assert.True(System.Threading.Tasks.Task.Run(() =>
                {
                    // This runs on a pool thread, not the test thread. A mutex still owned by the
                    // test thread would refuse it with a zero timeout.
                    var taken = mutex.WaitOne(0);
                    if (taken)
                        mutex.ReleaseMutex();
                    return taken;
                }).Result);
            }
        }

        [Fact]
        public void AFullPortRangeIsRefused()
        {
            // 101 entries, ports 10000 through 10100, leave no free block.
            RegistryHelper.DebugWindowServices = string.Join(";", Enumerable.Range(10000, 101).Select(port => "S" + port + ":" + port));

            Assert.Throws<IndexOutOfRangeException>(() => DebugWindowServicesHelper.GetNextServicesString());
        }

        private static List<string> RunWizard(string version, params string[] replacements)
        {
            var added = new List<string>();
            // Records the template argument of each AddFromTemplate call.
            var dte = VsHost.Ide.WizardDte(version, typeof(EnvDTE80.Solution2), a => added.Add((string)a[0]));
            var dictionary = new Dictionary<string, string>
            {
                { "$VS2017Template$", "T2017.vstemplate" }, { "$VS2019Template$", "T2019.vstemplate" }, { "$VSNetCoreTemplate$", "TCore.vstemplate" },
                { "$targetframeworkversion$", "4.7.2" }, { "$Language$", "CSharp" }, { "$safeprojectname$", "P" }, { "$destinationdirectory$", "D" },
            };
            // Split on every '=', so only the text up to a second '=' becomes the value.
            foreach (var pair in replacements.Select(r => r.Split('=')))
                dictionary[pair[0]] = pair[1];

            var wizard = new EntryPointTemplateWizard();
            wizard.RunStarted(dte, dictionary, WizardRunKind.AsMultiProject, new object[0]);
            wizard.RunFinished();
            return added;
        }

        [Fact]
        public void WizardAddsTheTemplateOfTheIdeWithTheTargetFramework()
        {
            // 15.0 takes the 2017 template and 17.0 the 2019 one, each with the target framework
            // appended. 14.0 is refused by cancelling.
            Assert.Equal(new[] { "CSharp/T2017.vstemplate|$targetframeworkversion$=4.7.2" }, RunWizard("15.0"));
            Assert.Equal(new[] { "CSharp/T2019.vstemplate|$targetframeworkversion$=4.7.2" }, RunWizard("17.0"));
            Assert.Throws<async::Microsoft.VisualStudio.TemplateWizard.WizardCancelledException>(() => RunWizard("14.0"));
        }

        [Theory]
        [InlineData("3.1.426 [/sdk]\n6.0.400 [/sdk]\n6.0.100 [/sdk]\n8.0.100-preview.1 [/sdk]", "net6.0")]
        [InlineData("2.1.500 [/sdk]\n3.1.426 [/sdk]", "netcoreapp3.1")]
        public void NetCoreTemplateTakesTheNewestSdkUpToSeven(string sdks, string moniker)
        {
            var folder = Path.Combine(Path.GetTempPath(), "JustMockFakeDotnet");
            Directory.CreateDirectory(folder);
            var dotnet = Path.Combine(folder, "dotnet");
            // A fake dotnet that prints the given SDK lines; newlines become \n escapes for printf
            // inside the single quotes. The shebang and chmod need a Unix shell.
            File.WriteAllText(dotnet, "#!/bin/sh\nprintf '" + sdks.Replace("\n", "\\n") + "\\n'\n");
            System.Diagnostics.Process.Start("chmod", "+x " + dotnet).WaitForExit();
            var path = Environment.GetEnvironmentVariable("PATH");
            // Put first on PATH, so it is found before any real dotnet.
            Environment.SetEnvironmentVariable("PATH", folder + Path.PathSeparator + path);
            // PATH is restored and the folder removed even when the assertion fails.
            try
            {
                Assert.Equal(new[] { "CSharp/TCore.vstemplate|$netcoreframework$=" + moniker }, RunWizard("16.0", "$FrameworkType$=NetCore"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
                Directory.Delete(folder, true);
            }
        }
    }
}
