using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Win32;

namespace Telerik.JustMock.AddIn.VSIntegration
{
    /// <summary>
    /// The settings under HKCU\Software\Telerik\JustMock: common values on that key, values of one
    /// IDE instance on its key Instances\&lt;process id&gt;.
    /// </summary>
    public static class RegistryHelper
    {
        private const string BaseKey = @"Software\Telerik\JustMock";
        private const string InstancesKey = BaseKey + @"\Instances";
        private const string DebugWindowServicesValueName = "DebugWindowServices";

        private static string CurrentInstanceKey
        {
            // For example, pid 1234 gives Software\Telerik\JustMock\Instances\1234.
            get { return InstancesKey + @"\" + JustMockConstants.CurrentProcessId; }
        }

        public static void CreateCurrentInstanceKey()
        {
            // Only the key's existence matters, so the opened key is disposed at once.
            Registry.CurrentUser.CreateSubKey(CurrentInstanceKey).Dispose();
        }

        public static void DeleteAllRegistryLeftoversIfAny()
        {
            // Opened writable for the deletes below. Without an Instances key there is nothing to
            // do.
            using (var instances = Registry.CurrentUser.OpenSubKey(InstancesKey, true))
            {
                if (instances == null)
                    return;

                // GetSubKeyNames returns a copy, so deleting inside the loop is allowed.
                foreach (var name in instances.GetSubKeyNames())
                {
                    int pid;
                    // Removes keys whose name is not a number or whose process is no longer
                    // running.
                    if (!int.TryParse(name, out pid) || !IsProcessRunning(pid))
                        instances.DeleteSubKeyTree(name, false);
                }
            }
        }

        public static bool GetPerProcessRegistryBoolValue(string name, bool defaultValue)
        {
            // Per-process values vanish once DeleteAllRegistryLeftoversIfAny finds their process
            // gone.
            return GetBoolValue(CurrentInstanceKey, name, defaultValue);
        }

        public static void SetPerProcessRegistryBoolValue(string name, bool value)
        {
            SetBoolValue(CurrentInstanceKey, name, value);
        }

        public static bool GetCommonRegistryBoolValue(string name, bool defaultValue)
        {
            return GetBoolValue(BaseKey, name, defaultValue);
        }

        public static void SetCommonRegistryBoolValue(string name, bool value)
        {
            SetBoolValue(BaseKey, name, value);
        }

        /// <summary>
        /// ProfilerEnabled is shared by every IDE instance.
        /// </summary>
        public static void SetEnableValue(bool value)
        {
            // Stored on the common key, so every IDE instance sees the change.
            SetBoolValue(BaseKey, "ProfilerEnabled", value);
        }

        public static IEnumerable<string> AllDebugWindowServicesStrings
        {
            get
            {
                // Empty when there is no Instances key. Leftovers from exited processes count
                // until they are deleted.
                var result = new List<string>();
                using (var instances = Registry.CurrentUser.OpenSubKey(InstancesKey))
                {
                    if (instances == null)
                        return result;

                    foreach (var name in instances.GetSubKeyNames())
                    {
                        using (var instance = instances.OpenSubKey(name))
                        {
                            // An instance key removed after listing opens as null and is skipped.
                            var value = instance?.GetValue(DebugWindowServicesValueName) as string;
                            if (value != null)
                                result.Add(value);
                        }
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// This instance's debug window services, "name:port;name:port".
        /// </summary>
        public static string DebugWindowServices
        {
            set
            {
                // Creates the instance key if needed and overwrites any earlier value.
                using (var key = Registry.CurrentUser.CreateSubKey(CurrentInstanceKey))
                {
                    key.SetValue(DebugWindowServicesValueName, value);
                }
            }
        }

        private static bool IsProcessRunning(int pid)
        {
            try
            {
                // The process is only looked up. GetProcessById throws ArgumentException when it
                // is gone.
                using (Process.GetProcessById(pid))
                    return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        private static bool GetBoolValue(string keyName, string name, bool defaultValue)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(keyName))
            {
                var value = key?.GetValue(name);
                // Missing key or value gives the default; nonzero means true. A value that is not
                // a DWORD makes the cast throw.
                return value == null ? defaultValue : (int)value != 0;
            }
        }

        private static void SetBoolValue(string keyName, string name, bool value)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(keyName))
            {
                // Written as a DWORD 1 or 0, the form GetBoolValue reads back.
                key.SetValue(name, value ? 1 : 0, RegistryValueKind.DWord);
            }
        }
    }
}
