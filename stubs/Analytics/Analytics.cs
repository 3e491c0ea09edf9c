// Stand-in for the maker's telemetry service and its consent prompt. It sends nothing; the
// user's choice is kept as EnableAnalytics under HKCU\Software\Telerik\JustMock.
using Microsoft.Win32;

namespace Telerik.JustMock.Analytics
{
    public enum AnalyticsAccountType
    {
        Trial,
        Commercial
    }

    public class AnalyticsData
    {
        public string Id { get; set; }
    }

    public static class AnalyticsConfiguration
    {
        internal const string SettingsKey = @"Software\Telerik\JustMock";
        internal const string EnableAnalyticsValueName = "EnableAnalytics";

        /// <summary>
        /// The user's choice; false until the user has made one.
        /// </summary>
        public static bool EnableAnalytics
        {
            get
            {
                using (var key = Registry.CurrentUser.OpenSubKey(SettingsKey))
                {
                    return key?.GetValue(EnableAnalyticsValueName) is int value && value != 0;
                }
            }
        }
    }

    public static class AnalyticsConsentPromptPresenter
    {
        /// <summary>
        /// The prompt is offered while the user has not yet chosen.
        /// </summary>
        public static bool CanShowAnalyticsConsentPrompt
        {
            get
            {
                using (var key = Registry.CurrentUser.OpenSubKey(AnalyticsConfiguration.SettingsKey))
                {
                    return key?.GetValue(AnalyticsConfiguration.EnableAnalyticsValueName) == null;
                }
            }
        }
    }

    public class AnalyticsTracker
    {
        public static readonly AnalyticsTracker Instance = new AnalyticsTracker();

        public static AnalyticsTracker Current
        {
            get { return Instance; }
        }

        public bool IsEnabled { get; set; }

        public AnalyticsAccountType AccountType { get; private set; }

        public void CreateDefaultTracker(bool isEnabled, AnalyticsAccountType accountType)
        {
            this.IsEnabled = isEnabled;
            this.AccountType = accountType;
        }

        public void TrackEvent(AnalyticsData data)
        {
        }

        public void TrackStop()
        {
        }
    }
}
