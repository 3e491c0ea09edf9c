using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Telerik.JustMock.AddIn;
using Telerik.JustMock.Configuration;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The configuration tool (002), on a configuration of its own that names the test's keys.
    /// </summary>
    [Collection("Registry")]
    public class ConfigurationToolTests : IDisposable
    {
        /// <summary>
        /// Writing a default value under this CLSID key is what makes the COM profiler count as
        /// installed. Dispose removes the key, so each test starts with it uninstalled.
        /// </summary>
        private const string ComClsidKey = @"CLSID\{5b1c9f4e-7a43-4e0b-9c1d-2f6a8e3b4d71}\InprocServer32";
        private const string TransparentKey = @"Software\JustMockTests\Transparent";
        private const string NCoverKey = @"SOFTWARE\Wow6432Node\MutantDesign\TestDriven.NET\NCover\1.5";
        /// <summary>
        /// The mapped configs and the tool executable are resolved from the folder of the test
        /// assembly.
        /// </summary>
        private static readonly string Folder = Path.GetDirectoryName(typeof(ConfigurationToolTests).Assembly.Location);
        private static readonly string ProfilerGuid = JustMockConstants.ProfilerGuid.ToString("B");

        public ConfigurationToolTests()
        {
            // Cleaning up first means keys left behind by an earlier run cannot decide the outcome
            // of this test.
            this.Dispose();
        }

        public void Dispose()
        {
            // Passing false means a missing key is not an error, so this also runs before anything
            // was written.
            Registry.ClassesRoot.DeleteSubKeyTree(@"CLSID\{5b1c9f4e-7a43-4e0b-9c1d-2f6a8e3b4d71}", false);
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\JustMockTests", false);
            Registry.LocalMachine.DeleteSubKeyTree(@"Software\JustMockTests", false);
            // This removes the whole parent of NCoverKey, including the saved copies the tool
            // writes beside the original values.
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Wow6432Node\MutantDesign", false);
        }

        private static JustMockConfiguration Load(string file)
        {
            var map = new ExeConfigurationFileMap { ExeConfigFilename = Path.Combine(Folder, file) };
            // Mapping the file makes the test read the "JustMock" section from its own config
            // instead of the host's app config.
            return (JustMockConfiguration)ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None).GetSection("JustMock");
        }

        private static string Read(RegistryKey hive, string key, string valueName)
        {
            using (var subKey = hive.OpenSubKey(key))
            {
                // This returns null when the key is absent or the value is not a string.
                return subKey?.GetValue(valueName) as string;
            }
        }

        private static void Write(RegistryKey hive, string key, string valueName, string value)
        {
            using (var subKey = hive.CreateSubKey(key))
            {
                // A null name means the key's default value, which SetValue addresses as "".
                subKey.SetValue(valueName ?? "", value);
            }
        }

        private static string RunTool(string arguments)
        {
            var info = new ProcessStartInfo("mono", Path.Combine(Folder, "Telerik.JustMock.Configuration.exe") + " " + arguments) { UseShellExecute = false };
            using (var process = Process.Start(info))
            {
                // The bounded wait makes a hung tool fail the test instead of blocking the run.
                // The exit code is returned as text so tests can compare it with "0".
                Assert.True(process.WaitForExit(30000));
                return process.ExitCode.ToString();
            }
        }

        [Fact]
        public void WindowListsTheProductsAndLinkingOneWritesItsRegistry()
        {
            // With the COM profiler installed, linking the product also hijacks its CLSID, not
            // just the transparent value.
            Write(Registry.ClassesRoot, ComClsidKey, null, "/orig/profiler.dll");
            using (var form = new ConfigurationForm(Load("data/profilers.config")))
            {
                var checkBox = form.Controls[0].Controls.OfType<CheckBox>().Single();
                Assert.Equal("Test Product", checkBox.Text);
                Assert.Equal(CheckState.Unchecked, checkBox.CheckState);

                // OnClick is protected, so reflection is used to run the click handling without a
                // message loop.
                typeof(CheckBox).GetMethod("OnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(checkBox, new object[] { EventArgs.Empty });

                Assert.Equal(CheckState.Checked, checkBox.CheckState);
                Assert.Equal(ProfilerGuid, Read(Registry.LocalMachine, TransparentKey, "Profiler"));
                // Before the weaving profiler replaces the server path, the old path is moved to
                // JustMockHijackee.
                Assert.Equal("/orig/profiler.dll", Read(Registry.ClassesRoot, ComClsidKey, "JustMockHijackee"));
            }
        }

        [Fact]
        public void UnlinkRestoresTheHijackedTestDrivenNCover()
        {
            // The JustMockHijacked_ values stand for what linking replaced. /unlink must move them
            // back to their plain names and delete the copies.
            Write(Registry.LocalMachine, NCoverKey, "InstallDir", "/opt/ncover");
            Write(Registry.LocalMachine, NCoverKey, "JustMockHijacked_ProfilerCLSID", "{6287b5f9-08a1-45e7-9498-b5b2e7b02995}");
            Write(Registry.LocalMachine, NCoverKey, "JustMockHijacked_ProfilerProgID", "NCover.Profiler");

            Assert.Equal("0", RunTool("/unlink"));

            Assert.Equal("{6287b5f9-08a1-45e7-9498-b5b2e7b02995}", Read(Registry.LocalMachine, NCoverKey, "ProfilerCLSID"));
            Assert.Equal("NCover.Profiler", Read(Registry.LocalMachine, NCoverKey, "ProfilerProgID"));
            Assert.Null(Read(Registry.LocalMachine, NCoverKey, "JustMockHijacked_ProfilerCLSID"));
        }

        [Fact]
        public void ElevatedServerStaysWhileItsMasterRuns()
        {
            // The server is given the id of a 3 s sleep. It must still be alive at 1.5 s and must
            // exit once that process ends.
            using (var master = Process.Start(new ProcessStartInfo("sleep", "3") { UseShellExecute = false }))
            using (var server = Process.Start(new ProcessStartInfo("mono", Path.Combine(Folder, "Telerik.JustMock.Configuration.exe") + " /elevated " + master.Id) { UseShellExecute = false }))
            {
                Assert.False(server.WaitForExit(1500));
                Assert.True(server.WaitForExit(30000));
                Assert.True(master.HasExited);
            }
        }

        [Fact]
        public void ComServerHijackKeepsTheOriginalAndRestoresIt()
        {
            // Until the CLSID key exists, IsInstalled is false.
            var profiler = Load("data/profilers.config").ComRegistrationHijackedProfilers["Test COM profiler"];
            Assert.False(profiler.IsInstalled);
            Write(Registry.ClassesRoot, ComClsidKey, null, "/orig/profiler.dll");
            Assert.True(profiler.IsInstalled);

            profiler.IsLinked = true;
            Assert.True(profiler.IsLinked);
            // Linking points the default value at the weaving profiler and keeps the former path
            // in OriginalServerDll, so unlinking can restore it.
            Assert.EndsWith("Telerik.CodeWeaver.Profiler.dll", Read(Registry.ClassesRoot, ComClsidKey, ""));
            Assert.Equal("/orig/profiler.dll", profiler.OriginalServerDll);

            profiler.IsLinked = false;
            Assert.False(profiler.IsLinked);
            Assert.Equal("/orig/profiler.dll", Read(Registry.ClassesRoot, ComClsidKey, ""));
        }

        [Fact]
        public void TransparentIntegrationMovesAPerUserValueToTheMachineAndUnlinksThere()
        {
            Write(Registry.CurrentUser, TransparentKey, "Profiler", ProfilerGuid);

            // Loading the configuration moves the per-user value to the machine hive before
            // IsLinked is ever read.
            var profiler = Load("data/profilers.config").TransparentIntegrationProfilers["Test transparent profiler"];

            Assert.Null(Read(Registry.CurrentUser, TransparentKey, "Profiler"));
            Assert.True(profiler.IsLinked);
            profiler.IsLinked = false;
            Assert.Null(Read(Registry.LocalMachine, TransparentKey, "Profiler"));
        }

        [Fact]
        public void ProductStateIsMixedWhenSomeInstalledProfilersAreLinked()
        {
            Write(Registry.ClassesRoot, ComClsidKey, null, "/orig/profiler.dll");
            var product = Load("data/profilers.config").Products.Single();
            Assert.False(product.ProductLinked);

            product.Profilers.OfType<TransparentIntegrator>().Single().IsLinked = true;
            // Null means mixed: some installed profilers are linked and others are not.
            Assert.Null(product.ProductLinked);

            product.ProductLinked = true;
            Assert.True(product.ProductLinked);
            Assert.True(product.ProductLinkModified);
        }

        [Fact]
        public void LinkingSkipsUninstalledProfilersThatCountAsLinked()
        {
            var product = Load("data/profilers.config").Products.Single();
            Assert.False(product.Profilers.OfType<ComServerRegistrationHijacker>().Single().IsInstalled);

            // The COM profiler is not installed, so linking skips it and writes no
            // JustMockHijackee. It still counts as linked, which makes the product read true.
            product.ProductLinked = true;

            Assert.True(product.ProductLinked);
            Assert.Null(Read(Registry.ClassesRoot, ComClsidKey, "JustMockHijackee"));
        }

        [Fact]
        public void CollectionAddsRemovesAndIndexesByName()
        {
            var collection = new ConfigurationElementCollection<TransparentIntegrator>();
            var first = new TransparentIntegrator { Name = "a", Product = "P" };
            var second = new TransparentIntegrator { Name = "b", Product = "P" };
            collection.Add(first);
            collection.Add(second);

            Assert.Same(second, collection["b"]);
            Assert.Equal(1, collection.IndexOf(second));

            collection.Remove(first);
            // A second Remove of the same element does not throw and leaves the indexes as they
            // were.
            collection.Remove(first);

            Assert.Equal(0, collection.IndexOf(second));
            Assert.Same(second, collection[0]);
            // An unknown name gives null rather than throwing.
            Assert.Null(collection["a"]);
        }
    }
}
