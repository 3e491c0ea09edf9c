namespace Telerik.JustMock.VS.Async
{
    using System;
    using System.Runtime.InteropServices;
    using System.Threading;
    using Microsoft.VisualStudio.Shell;
    using Telerik.JustMock.VS.Async.Settings;
    using Task = System.Threading.Tasks.Task;

    /// <summary>
    /// The package: registers the debug window, the options page and the project factory, and
    /// creates the debug window's command when the IDE loads it.
    /// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true, AllowsBackgroundLoading = true)]
    [InstalledProductRegistration("#110", "#112", "2020.1.113.1", IconResourceID = 400)]
    [ProvideMenuResource("Menus.ctmenu", 1)]
    [ProvideToolWindow(typeof(MockDebugWindow))]
    [ProvideOptionPage(typeof(JustMockSettingsPage), "JustMock", "General", 0, 0, true)]
    // This guid must match the guid specified to ProvideProjectFactory that hosts the vstemplate
    [Guid(PackageGuidString)]
    // !!! DO NOT set useCleanLanguage !!!
    [ProvideProjectFactory(typeof(TelerikProjectFactory), null, null, null, null, null, SortPriority = 1, LanguageVsTemplate = "Telerik")]
    public sealed class JustMockPackage : AsyncPackage
    {
        public const string PackageGuidString = "0a72e70c-4c0c-4ef0-8212-59acf681f885";

        protected override async Task InitializeAsync(CancellationToken cancellationToken, IProgress<ServiceProgressData> progress)
        {
            await MockDebugWindowCommand.InitializeAsync(this);
        }
    }
}
