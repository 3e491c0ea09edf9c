/*
 * Numeric IDs for the package's menu commands.
 */
namespace Telerik.JustMock.VS
{
    internal static class PkgCmdIDList
    {
        /// <summary>
        /// Values are hexadecimal: AddJustMockReferences at 0x0310 is 784 decimal, seven above
        /// ShowAnalytics at 0x0309 (777).
        /// </summary>
        public const int EnableProfiler = 0x0301;
        public const int DisableProfiler = 0x0302;
        public const int ShowOptions = 0x0303;
        public const int ShowDocumentation = 0x0304;
        public const int ShowAbout = 0x0305;
        public const int SuggestAFeature = 0x0306;
        public const int CheckForUpdates = 0x0307;
        public const int ReportIssue = 0x0308;
        public const int ShowAnalytics = 0x0309;
        public const int AddJustMockReferences = 0x0310;
        public const int UpdateReferences = 0x0311;
    }
}
