using System;
using System.Diagnostics;
using Microsoft.Win32;
using Telerik.JustMock.AddIn;
using Telerik.JustMock.AddIn.VSIntegration;
using Xunit;

namespace Tests
{
    /// <summary>
    /// These write the keys of this process and of a process id that does not run, and remove them.
    /// </summary>
    [Collection("Registry")]
    public class RegistryHelperTests : IDisposable
    {
        internal const string BaseKey = @"Software\Telerik\JustMock";
        /// <summary>
        /// Each process has its own key under Instances, named by its process id.
        /// </summary>
        internal static readonly string InstanceKey = BaseKey + @"\Instances\" + JustMockConstants.CurrentProcessId;

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(InstanceKey, false);
            using (var key = Registry.CurrentUser.CreateSubKey(BaseKey))
            {
                key.DeleteValue("TestsCommonValue", false);
            }
        }

        [Fact]
        public void LeftoversOfEndedProcessesGoAndTheLiveInstanceStays()
        {
            // Once it has been waited for, this process's id names a process that has ended, so
            // its Instances key is a leftover.
            var ended = Process.Start(new ProcessStartInfo("true") { UseShellExecute = false });
            ended.WaitForExit();
            var endedKey = BaseKey + @"\Instances\" + ended.Id;
            // This only creates the key; the returned handle is closed at once.
            Registry.CurrentUser.CreateSubKey(endedKey).Dispose();

            // The live instance key is created before the cleanup, so the cleanup must tell it
            // apart from the leftover.
            RegistryHelper.CreateCurrentInstanceKey();
            RegistryHelper.DeleteAllRegistryLeftoversIfAny();

            Assert.Null(Registry.CurrentUser.OpenSubKey(endedKey));
            Assert.NotNull(Registry.CurrentUser.OpenSubKey(InstanceKey));
        }

        [Fact]
        public void PerProcessAndCommonValuesLandUnderTheirKeysWithDefaultsWhenAbsent()
        {
            RegistryHelper.CreateCurrentInstanceKey();
            // Absent values return the default that is passed in.
            Assert.True(RegistryHelper.GetPerProcessRegistryBoolValue("TestsValue", true));
            Assert.False(RegistryHelper.GetCommonRegistryBoolValue("TestsCommonValue", false));

            RegistryHelper.SetPerProcessRegistryBoolValue("TestsValue", false);
            RegistryHelper.SetCommonRegistryBoolValue("TestsCommonValue", true);

            Assert.False(RegistryHelper.GetPerProcessRegistryBoolValue("TestsValue", true));
            Assert.True(RegistryHelper.GetCommonRegistryBoolValue("TestsCommonValue", false));
            // Bool values are stored as DWORDs, 0 or 1.
            Assert.Equal(0, Registry.CurrentUser.OpenSubKey(InstanceKey).GetValue("TestsValue"));
            Assert.Equal(1, Registry.CurrentUser.OpenSubKey(BaseKey).GetValue("TestsCommonValue"));
        }

        [Fact]
        public void EachInstanceDebugWindowServicesStringIsListed()
        {
            RegistryHelper.CreateCurrentInstanceKey();
            using (var key = Registry.CurrentUser.CreateSubKey(InstanceKey))
            {
                // The services string is stored under the instance key and listed exactly as
                // written.
                key.SetValue("DebugWindowServices", "A:10000;B:10001");
            }

            Assert.Contains("A:10000;B:10001", RegistryHelper.AllDebugWindowServicesStrings);
        }
    }
}
