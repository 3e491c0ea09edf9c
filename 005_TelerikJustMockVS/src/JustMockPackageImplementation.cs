/*
 * Visual Studio package logic that switches the mocking profiler on or off for this IDE process,
 * reacts to shell and solution events, and stores per-solution settings in the solution's user
 * options. The constructor prepares the registry instance key, the environment variable, the
 * shared mutex and the commands, then enables itself. Initialize must be called next to subscribe
 * to shell property changes, IDE shutdown and solution events, and to create the menu commands.
 * Solution events drive an UpdateReferencePresenter that is created lazily per solution, fed the
 * projects that reference the library, and disposed when the solution closes. LoadUserOptions and
 * SaveUserOptions ask the persistence service to call back ReadUserOptions and WriteUserOptions
 * under one settings key.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using EnvDTE;
using EnvDTE80;
using JustMockStartPage;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;
using Telerik.JustMock.AddIn;
using Telerik.JustMock.AddIn.Dialogs;
using Telerik.JustMock.AddIn.VSIntegration;
using Telerik.JustMock.Analytics;
using Telerik.JustMock.VS.Commands;
using Telerik.JustMock.VS.Core;
using Telerik.JustMock.VS.Dialogs;
using Environment = System.Environment;
using MessageBox = System.Windows.MessageBox;
using Process = System.Diagnostics.Process;
using Task = System.Threading.Tasks.Task;
using Thread = System.Threading.Thread;
using ThreadState = System.Threading.ThreadState;

namespace Telerik.JustMock.VS
{
    public class JustMockPackageImplementation : IJustMockPackageImplementation, IDisposable, IVsPersistSolutionOpts, IVsShellPropertyEvents, IStateAddIn, IVsSolutionEvents, IVsSolutionLoadEvents
    {
        /// <summary>
        /// The BinaryPath value is read once, on the first access to Value, and cached for the
        /// process; the true argument makes that first read thread-safe, so concurrent callers get
        /// the same string. JustMockReferenceInfo combines it with the library file name to locate
        /// the installed assembly.
        /// </summary>
        public static readonly Lazy<string> JustMockInstallPath = 
            new Lazy<string>(() =>
                                 {
                                     using (RegistryKey subKey = Registry.LocalMachine.OpenSubKey(@"Software\Telerik\JustMock"))
                                         return ((string) subKey.GetValue("BinaryPath"));
                                 }, true);

        private readonly Package package;
        private readonly DTE2 applicationObject;
        private readonly VSCommandsService commandsService;
        /// <summary>
        /// The name is system-wide, so every IDE process running this package contends for the same
        /// mutex; it is held only briefly around the shared registry enable write in
        /// SetEnabledInternal.
        /// </summary>
        private readonly Mutex refCountMutex;
        /// <summary>
        /// Starts false, so the constructor's Enabled = true passes the no-change check and
        /// performs the full enable path.
        /// </summary>
        private bool enabled;
        /// <summary>
        /// Created only when the consent prompt is shown; Dispose releases it if it exists.
        /// </summary>
        private NotifyIcon notifyIcon;
        /// <summary>
        /// Initial TargetFrameworkMoniker; nothing in this class changes it afterwards.
        /// </summary>
        private const string DefaultTargetFrameworkMoniker = "net45";

        /// <summary>
        /// Held in a field rather than a local, which keeps the event source carrying the
        /// OnBeginShutdown handler referenced for the life of this object.
        /// </summary>
        EnvDTE.DTEEvents dteEvents;

        /// <summary>
        /// Cache for JustMockEnabled: null until the first registry read, then the last value read
        /// or written.
        /// </summary>
        static bool? justMockEnabled;

        public JustMockPackageImplementation(DTE2 appObject, Package package)
        {
            this.package = package;
            this.applicationObject = appObject;

            RegistryHelper.DeleteAllRegistryLeftoversIfAny();

            // The mutex must exist before Enabled = true below, because SetEnabledInternal waits
            // on it.
            this.refCountMutex = new Mutex(false, "Telerik.JustMock.RefCount");

            RegistryHelper.CreateCurrentInstanceKey();
            // Child processes started from this IDE inherit the environment, so they can see which
            // IDE process id started them.
            Environment.SetEnvironmentVariable("JUSTMOCK_INSTANCE", JustMockConstants.CurrentProcessId.ToString());

            // Must be created before Enabled is set, since SetEnabledInternal finishes by calling
            // UpdateCommands on it.
            this.commandsService = new VSCommandsService(this, this.applicationObject);
            this.Enabled = true;

            // Placeholder settings until OnBeforeOpenSolution or ReadUserOptions replaces them.
            this.SolutionConfiguration = new JustMockSolutionConfiguration();

            this.TargetFrameworkMoniker = DefaultTargetFrameworkMoniker;

            // Shutdown later stops tracking through AnalyticsTracker.Current.TrackStop.
            AnalyticsTracker.Instance.CreateDefaultTracker(AnalyticsConfiguration.EnableAnalytics, AnalyticsAccountType.Trial);
        }

        /// <summary>
        /// Creates the commands and starts listening to the shell, the solution and the IDE's
        /// shutdown.
        /// </summary>
        public void Initialize(IVsShell shellService, System.ComponentModel.Design.IMenuCommandService menuCommandService)
        {
            uint shellCookie;
            // The cookie is not kept, so this subscription stays in place for the life of the
            // shell.
            shellService.AdviseShellPropertyChanges(this, out shellCookie);

            this.dteEvents = this.applicationObject.Events.DTEEvents;
            this.dteEvents.OnBeginShutdown += DTEEvents_OnBeginShutdown;

            InitializeSolutionEventHandling(this.applicationObject);

            // Because of the as cast, CreateCommands receives null when the service is not an
            // OleMenuCommandService.
            this.commandsService.CreateCommands(menuCommandService as OleMenuCommandService);
        }

        void InitializeSolutionEventHandling(DTE2 applicationObject)
        {
            uint cookie;
            // The service is fetched through the DTE's COM IServiceProvider; because this object
            // implements both IVsSolutionEvents and IVsSolutionLoadEvents, advising it delivers
            // both kinds of callback.
            IVsSolution solution =
                new ServiceProvider(((Microsoft.VisualStudio.OLE.Interop.IServiceProvider) applicationObject)).
                     GetService(typeof (SVsSolution)) as IVsSolution;

            solution.AdviseSolutionEvents(this, out cookie);
        }

        private void DTEEvents_OnBeginShutdown()
        {
            // The current Enabled value is written to the per-user registry before it is switched
            // off, so the stored choice is not overwritten by the shutdown's own disable.
            JustMockEnabled = Enabled;
            // Turning off releases the shared registry enable and ends the listed child processes
            // through SetEnabledInternal.
            Enabled = false;
            AnalyticsTracker.Current.TrackStop();
        }

        /// <summary>
        /// Per-user flag read lazily from the Enabled DWORD and cached in justMockEnabled; the
        /// setter writes 1 or 0 and updates the cache.
        /// </summary>
        static bool JustMockEnabled
        {
            get
            {
                if (justMockEnabled == null)
                {
                    using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Telerik\JustMock"))
                    {
                        // Set to false before the read, so a missing value or a failed cast leaves
                        // it false; for example, a stored 0 gives false and a stored 2 gives true.
                        justMockEnabled = false;
                        try
                        {
                            var val = key.GetValue("Enabled");

                            if (val != null)
                            {
                                justMockEnabled = ((int) val != 0);
                            }
                        }
                        catch
                        {

                        }
                    }
                }
                return justMockEnabled.Value;
            }
            set
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Telerik\JustMock", true))
                {
                    // The flag is written as a DWORD 1 or 0, which is the form the getter's int
                    // cast expects.
                    key.SetValue("Enabled", value ? 1 : 0, RegistryValueKind.DWord);
                    justMockEnabled = value;
                }
            }
        }

        private UpdateReferencePresenter updateReferencePresenter;
        /// <summary>
        /// Created on first use; OnBeforeCloseSolution disposes it and clears the field, so each
        /// solution gets a fresh presenter.
        /// </summary>
        public UpdateReferencePresenter UpdateReferencePresenter
        {
            get
            {
                if (updateReferencePresenter == null)
                {
                    updateReferencePresenter = new UpdateReferencePresenter(applicationObject, this);
                }
                return updateReferencePresenter;
            }
        }

        int IVsShellPropertyEvents.OnShellPropertyChange(int propid, object var)
        {
                // Checking if visual studio is loaded
            if (propid == -9053)
            {
                try
                {
                    // The startup work below runs only when the property turns true; any exception
                    // is swallowed, so the method still returns S_OK.
                    if ((bool)var)
                    {
                        if (TrialVersionManager.ShouldShowTrialDialog())
                        {
                            try
                            {
                                // Owned by the IDE main window through its handle and centred over
                                // it, shown modeless, borderless and transparent; a failure here
                                // is ignored so that the consent prompt and the updater still run.
                                var productExpiredWindow = new WpfHostWindow<ProductExpiredWindow>((IntPtr)applicationObject.MainWindow.HWnd) { WindowStyle = WindowStyle.None, AllowsTransparency = true , Background = Brushes.Transparent , WindowStartupLocation =  WindowStartupLocation.CenterOwner };
                                productExpiredWindow.Show();
                            }
                            catch { }
                            
                        }
                        if (AnalyticsConsentPromptPresenter.CanShowAnalyticsConsentPrompt)
                        {
                            ShowAnalyticsConsentPrompt();
                        }

                        RunAutoUpdater();
                    }
                }
                catch (Exception)
                {

                }
            }
            
            return VSConstants.S_OK;
        }

        private void RunAutoUpdater()
        {
            // Runs on a pool thread after a 5-second sleep, so the shell callback returns at once;
            // the auto-update setting is checked only after the delay.
            ThreadPool.QueueUserWorkItem(
                _ =>
                {
                    Thread.Sleep(5000);
                    if (App.IsAutoUpdateEnabled)
                    {
                        VSCommandsService.StartJustMockStartPage("-auto -update");
                    }
                });
        }

        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                // All changes go through SetEnabledInternal, which ignores a value equal to the
                // current one.
                SetEnabledInternal(value);
            }
        }

        private void SetEnabledInternal(bool value)
        {
            // An unchanged value returns early, so repeated sets do not touch the registry, kill
            // processes or refresh commands.
            if (value == enabled)
                return;

            bool success = false;

            try
            {
                // If another process died holding the mutex, WaitOne throws, but this thread owns
                // it all the same.
                try
                {
                    // Waits at most 500 ms for the mutex. On a timeout, success stays false and
                    // the shared registry write is skipped, but the local flag is still set.
                    success = this.refCountMutex.WaitOne(500);
                }
                catch (AbandonedMutexException)
                {
                    success = true;
                }
                if (success) // only call reg/unreg once (it's the same in all VS instances)
                    RegistryHelper.SetEnableValue(value);
                
                // Set whether or not the mutex was acquired; for example, if another IDE holds it
                // for longer than 500 ms, only this instance's own flag changes.
                this.enabled = value;
            }
            finally
            {
                // ReleaseMutex may be called only by the owning thread, which is why it is guarded
                // by success.
                if (success)
                    this.refCountMutex.ReleaseMutex();
            }

            // These calls run outside the lock. Only children of this IDE process whose names
            // start with one of these prefixes are ended, matched case-insensitively.
            KillChildProcessesByNamePrefix("QTAgent");
            KillChildProcessesByNamePrefix("vstest.executionengine");
            KillChildProcessesByNamePrefix("ProcessInvocation");

            // Refreshes the command states so they reflect the new Enabled value.
            this.commandsService.UpdateCommands();

        }

        public bool IsVisualStudio2010
        {
            // Checks the version string prefix: "10.0" matches here, while "11.0" matches neither
            // this nor IsVisualStudio2008.
            get { return VisualStudioVersion.StartsWith("10."); }
        }

        public bool IsVisualStudio2008
        {
            get { return VisualStudioVersion.StartsWith("9."); }
        }

        public string VisualStudioVersion
        {
            get { return this.applicationObject.Version; }
        }

        /// <summary>
        /// Replaced on each OnBeforeOpenSolution and whenever ReadUserOptions loads stored options.
        /// </summary>
        public JustMockSolutionConfiguration SolutionConfiguration { get; private set; }

        public string TargetFrameworkMoniker { get; private set; }

        #region IVsSolutionEvents Members

        public int OnAfterCloseSolution(object pUnkReserved)
        {
            return VSConstants.S_OK;
        }

        public int OnAfterLoadProject(IVsHierarchy pStubHierarchy, IVsHierarchy pRealHierarchy)
        {
            return VSConstants.S_OK;
        }

        public int OnAfterOpenProject(IVsHierarchy pHierarchy, int fAdded)
        {
            // Once the user has chosen not to be asked again for this solution, opened projects
            // are not collected. Reading the property also creates the presenter on first use.
            if (!UpdateReferencePresenter.DontShowAgainInSolution)
            {
                var projectDescription = new ProjectDescription(pHierarchy);
                // Only projects that reference the library are added to the presenter.
                if (projectDescription.JmReference != null)
                {
                    UpdateReferencePresenter.AddItem(projectDescription);
                }
            }
            return VSConstants.S_OK;
        }

        public int OnAfterOpenSolution(object pUnkReserved, int fNewSolution)
        {
            // Enables the update-references command for the open solution; OnBeforeCloseSolution
            // disables it again.
            commandsService.UpdateReferencesCommand.CanExecuteUpdateReferencesCommand = true;
            commandsService.UpdateCommands();

            // On 2010 the update window is shown here. For other versions, the path shown in this
            // code is OnAfterBackgroundSolutionLoadComplete.
            if (IsVisualStudio2010)
            {
                UpdateReferencePresenter.ShowUpdateWindowUsingSolutionSettings();
            }

            return VSConstants.S_OK;
        }

        public int OnBeforeCloseProject(IVsHierarchy pHierarchy, int fRemoved)
        {
            return VSConstants.S_OK;
        }

        public int OnBeforeCloseSolution(object pUnkReserved)
        {
            // The presenter is disposed and the field cleared, so the lazy getter builds a new one
            // for the next solution.
            if (updateReferencePresenter != null)
            {
                updateReferencePresenter.Dispose();
                updateReferencePresenter = null;
            }
            commandsService.UpdateReferencesCommand.CanExecuteUpdateReferencesCommand = false;
            commandsService.UpdateCommands();

            return VSConstants.S_OK;
        }

        public int OnBeforeUnloadProject(IVsHierarchy pRealHierarchy, IVsHierarchy pStubHierarchy)
        {
            return VSConstants.S_OK;
        }

        public int OnQueryCloseProject(IVsHierarchy pHierarchy, int fRemoving, ref int pfCancel)
        {
            return VSConstants.S_OK;
        }

        public int OnQueryCloseSolution(object pUnkReserved, ref int pfCancel)
        {
            return VSConstants.S_OK;
        }

        public int OnQueryUnloadProject(IVsHierarchy pRealHierarchy, ref int pfCancel)
        {
            return VSConstants.S_OK;
        }

        #endregion

        #region IVsSolutionLoadEvents Members

        public int OnAfterBackgroundSolutionLoadComplete()
        {
            // Shown after background loading completes, by which point OnAfterOpenProject has run
            // for the loaded projects.
            UpdateReferencePresenter.ShowUpdateWindowUsingSolutionSettings();
            return VSConstants.S_OK;
        }

        public int OnAfterLoadProjectBatch(bool fIsBackgroundIdleBatch)
        {
            return VSConstants.S_OK;
        }

        public int OnBeforeBackgroundSolutionLoadBegins()
        {
            return VSConstants.S_OK;
        }

        public int OnBeforeLoadProjectBatch(bool fIsBackgroundIdleBatch)
        {
            return VSConstants.S_OK;
        }

        public int OnBeforeOpenSolution(string pszSolutionFilename)
        {
            // Fresh settings for the new solution, so values from a previous solution do not carry
            // over if it has no stored options.
            SolutionConfiguration = new JustMockSolutionConfiguration();
            return VSConstants.S_OK;
        }

        public int OnQueryBackgroundLoadProjectBatch(out bool pfShouldDelayLoadToNextIdle)
        {
            // False lets project batches load without being deferred to idle time.
            pfShouldDelayLoadToNextIdle = false;
            return VSConstants.S_OK;
        }

        #endregion

        private static void KillChildProcessesByNamePrefix(string processNamePrefix)
        {
            try
            {
                // Each child is checked and killed in its own try, so one failure does not stop
                // the rest; every Process is disposed in the finally, even after an error.
                using (var parent = Process.GetCurrentProcess())
                    foreach (var p in GetChildProcesses(parent.Id))
                        try
                        {
                            // HasExited is checked first so processes that have already ended are
                            // skipped.
                            if (!p.HasExited && p.ProcessName
                                .StartsWith(processNamePrefix, StringComparison.OrdinalIgnoreCase))
                                p.Kill();
                        }
                        catch { }
                        finally
                        {
                            p.Dispose();
                        }
            }
            catch { }
        }

        /// <summary>
        /// Uses WMI to list the processes whose ParentProcessId is the given id, then opens each
        /// one as a Process that the caller must dispose.
        /// </summary>
        private static IEnumerable<Process> GetChildProcesses(int processId)
        {
            var children = new List<Process>();

            using (var searcher = new ManagementObjectSearcher(
              string.Format("SELECT * FROM Win32_Process Where ParentProcessId = {0}", processId)))
            using (var moc = searcher.Get())
                foreach (var item in moc)
                    try
                    {
                        // WMI returns ProcessId boxed as a uint, so it is unboxed as uint before
                        // the cast to int. A process that exits between the query and this lookup
                        // throws and is skipped.
                        var childProcess = Process.GetProcessById((int)(uint)item["ProcessId"]);
                        children.Add(childProcess);
                    }
                    catch { }

            return children;
        }

        /// <summary>
        /// 3 seconds, passed to ShowBalloonTip as 3000 ms.
        /// </summary>
        private static readonly TimeSpan balloonVisibleDuration = TimeSpan.FromSeconds(3);

        private void ShowAnalyticsConsentPrompt()
        {
            notifyIcon = new NotifyIcon();

            try
            {
                // Uses the icon of the assembly that contains the consent presenter; if extraction
                // fails with ArgumentException, the icon is left unset.
                notifyIcon.Icon = System.Drawing.Icon.ExtractAssociatedIcon( Assembly.GetAssembly(typeof(AnalyticsConsentPromptPresenter)).ManifestModule.FullyQualifiedName);
            }
            catch (ArgumentException)
            {
            }

            notifyIcon.BalloonTipTitle = "Help us improve JustMock!";
            notifyIcon.BalloonTipText = "Set up JustMock Customer Experience Improvement Program";
            notifyIcon.BalloonTipIcon = ToolTipIcon.Info;

            notifyIcon.BalloonTipClicked += NotifyIcon_Clicked;
            // Both a balloon click and an icon click lead to the same handler.
            notifyIcon.Click += NotifyIcon_Clicked;

            if (!notifyIcon.Visible)
            {
                notifyIcon.Visible = true;
                // The balloon is shown only when the icon was not already visible.
                notifyIcon.ShowBalloonTip((int)balloonVisibleDuration.TotalMilliseconds);
            }
        }

        private void NotifyIcon_Clicked(object sender, EventArgs e)
        {
            // Both handlers are removed first, so the start page opens only once, even if the
            // balloon and the icon are both clicked.
            notifyIcon.BalloonTipClicked -= NotifyIcon_Clicked;
            notifyIcon.Click -= NotifyIcon_Clicked;
            notifyIcon.Visible = false;
            VSCommandsService.StartJustMockStartPage("-analytics");
        }
        public void Dispose()
        {
            if (null != notifyIcon)
                notifyIcon.Dispose();
        }

        public int LoadUserOptions(IVsSolutionPersistence pPersistence, uint grfLoadOpts)
        {
            // Asks the persistence service to call ReadUserOptions back with the stream stored
            // under SettingsKey.
            pPersistence.LoadPackageUserOpts(this, JustMockSolutionConfiguration.SettingsKey);
            return VSConstants.S_OK;
        }

        public int ReadUserOptions(IStream pOptionsStream, string pszKey)
        {
            var realPos = new ULARGE_INTEGER[1];
            // Seeking to the end reports the stream length in realPos; for example, a 120-byte
            // stream gives length 120 and a 120-byte buffer.
            pOptionsStream.Seek(new LARGE_INTEGER(), (uint)STREAM_SEEK.STREAM_SEEK_END, realPos);
            var length = (uint)realPos[0].QuadPart;
            var data = new byte[length];
            // Rewinds to the start so the Read below fills the buffer from the first byte.
            pOptionsStream.Seek(new LARGE_INTEGER(), (uint) STREAM_SEEK.STREAM_SEEK_SET, realPos);
            uint size;
            pOptionsStream.Read(data, length, out size);
            var stream = new MemoryStream(data);

            SolutionConfiguration = JustMockSolutionConfiguration.Load(stream);

            return VSConstants.S_OK;
        }

        public int SaveUserOptions(IVsSolutionPersistence pPersistence)
        {
            // Asks the persistence service to call WriteUserOptions back with a stream stored
            // under SettingsKey.
            pPersistence.SavePackageUserOpts(this, JustMockSolutionConfiguration.SettingsKey);
            return VSConstants.S_OK;
        }

        public int WriteUserOptions(IStream pOptionsStream, string pszKey)
        {
            var ms = new MemoryStream();
            SolutionConfiguration.Save(ms);

            // ToArray returns exactly the bytes Save wrote, so the full settings are written to
            // the options stream in one call.
            var data = ms.ToArray();
            var length = (uint) data.Length;

            uint written;
            pOptionsStream.Write(data, length, out written);

            return VSConstants.S_OK;
        }
    }
}
