/*
 * Builds all of the package's menu commands in one place, keeps them in a list and forwards
 * state-change refreshes to each of them. CreateCommands must run before UpdateCommands does
 * anything, because the list stays null until then. The enable, disable and update-references
 * commands are also kept in fields, and one property exposes the update-references command. A
 * static helper starts the start-page executable that sits next to this assembly. For analytics
 * runs it then resyncs the analytics tracker with the configured setting once that process has
 * finished.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics;

using EnvDTE80;
using Microsoft.VisualStudio.Shell;
using Telerik.JustMock.AddIn;
using System.IO;

namespace Telerik.JustMock.VS.Commands
{
    public class VSCommandsService
    {
        /// <summary>
        /// Stays null until CreateCommands runs; the list order is the order in which commands are
        /// attached and refreshed.
        /// </summary>
        private List<JustMockCommand> justMockCommands;

        private readonly IStateAddIn stateAddIn;
        private readonly DTE2 applicationObject;

        private EnableJustMockCommand enableJustMockCommand;
        private DisableJustMockCommand disableJustMockCommand;
        private UpdateReferencesCommand updateReferencesCommand;

        /// <summary>
        /// Returns null if CreateCommands has not been called yet.
        /// </summary>
        public UpdateReferencesCommand UpdateReferencesCommand
        {
            get { return this.updateReferencesCommand; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VSCommandsService"/> class.
        /// </summary>
        public VSCommandsService(IStateAddIn stateAddIn, DTE2 applicationObject)
        {
            this.applicationObject = applicationObject;
            this.stateAddIn = stateAddIn;
        }

        /// <summary>
        /// Updates the commands.
        /// </summary>
        public void UpdateCommands()
        {
            // Before CreateCommands has run there is nothing to refresh, so the call does nothing.
            if (this.justMockCommands != null)
            {
                foreach (JustMockCommand command in this.justMockCommands)
                {
                    command.UpdateCommand();
                }
            }
        }

        /// <summary>
        /// Creates the commands.
        /// </summary>
        /// <param name="mcs">Command Service.</param>
        public void CreateCommands(OleMenuCommandService mcs)
        {
            // Each command is identified by the package's command-set GUID plus a numeric ID;
            // every call builds a fresh set of objects that replaces the previous one.
            this.enableJustMockCommand = new EnableJustMockCommand(this.stateAddIn, this.applicationObject, new CommandID(GuidList.guidTelerik_JustMock_VSCmdSet, 769));
            this.disableJustMockCommand = new DisableJustMockCommand(this.stateAddIn, this.applicationObject, new CommandID(GuidList.guidTelerik_JustMock_VSCmdSet, 770));
            this.updateReferencesCommand = new UpdateReferencesCommand(this.stateAddIn, this.applicationObject, new CommandID(GuidList.guidTelerik_JustMock_VSCmdSet, 785));

            this.justMockCommands = new List<JustMockCommand>
                                        {
                                            this.enableJustMockCommand,
                                            this.disableJustMockCommand,
                                            new ShowOptionDialogCommand(this.stateAddIn, this.applicationObject, new CommandID(GuidList.guidTelerik_JustMock_VSCmdSet, 771)),
                                            new ShowDocumentationCommand(this.stateAddIn, this.applicationObject, new CommandID(GuidList.guidTelerik_JustMock_VSCmdSet, 772)),
                                            new ShowAboutDialogCommand(this.stateAddIn, this.applicationObject, new CommandID(GuidList.guidTelerik_JustMock_VSCmdSet, 773)),
                                            new ShowSuggestAFeatureCommand(this.stateAddIn, this.applicationObject, new CommandID(GuidList.guidTelerik_JustMock_VSCmdSet, 774)),
                                            new CheckForUpdatesCommand(this.stateAddIn, this.applicationObject, new CommandID(GuidList.guidTelerik_JustMock_VSCmdSet, 775)),
                                            new ReportIssueCommand(this.stateAddIn, this.applicationObject, new CommandID(GuidList.guidTelerik_JustMock_VSCmdSet, 776)),
                                            new ShowAnalyticsCommand(this.stateAddIn, this.applicationObject, new CommandID(GuidList.guidTelerik_JustMock_VSCmdSet, 777)),
                                            new AddJustMockReferencesCommand(this.stateAddIn, this.applicationObject, new CommandID(GuidList.guidTelerik_JustMock_VSCmdSet, 784)),
                                            this.updateReferencesCommand
                                        };

            // With no command service the commands are still created and refreshed by
            // UpdateCommands, but they are never bound to menu items.
            if (mcs != null)
            {
                foreach (JustMockCommand command in this.justMockCommands)
                {
                    command.AttachCommand(mcs);
                }
            }
        }

        /// <summary>
        /// Starts the start-page executable from this assembly's folder with the given arguments.
        /// Every exception, including one from a null argument, is swallowed, so a missing
        /// executable does not disrupt the IDE.
        /// </summary>
        internal static void StartJustMockStartPage(string parameters)
        {
            try
            {
                using (var process = Process.Start(Path.Combine(Path.GetDirectoryName(typeof(VSCommandsService).Assembly.Location), "JustMockStartPage.exe"), parameters))
                {
                    // For analytics runs the calling thread blocks until the process exits. The
                    // Disposed handler is added just before the using block ends, so it runs when
                    // the process is disposed there, after the exit.
                    if (parameters.Contains("analytics"))
                    {
                        process.WaitForExit();
                        process.Disposed += new EventHandler(AnalyticsProcessDisposed);
                    }
                }
            }
            catch
            {
            }
        }

        private static void AnalyticsProcessDisposed(object sender, EventArgs e)
        {
            // Writes to the tracker only when the configured value differs from its current state.
            if (Telerik.JustMock.Analytics.AnalyticsConfiguration.EnableAnalytics != Telerik.JustMock.Analytics.AnalyticsTracker.Current.IsEnabled)
            {
                Telerik.JustMock.Analytics.AnalyticsTracker.Current.IsEnabled = Telerik.JustMock.Analytics.AnalyticsConfiguration.EnableAnalytics;
            }
        }
    }
}
