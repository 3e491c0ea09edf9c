/*
 * Base class for the add-in's menu commands. It wraps an OleMenuCommand whose handler is Execute,
 * which calls the overridable OnExecute. It optionally sends an analytics event named by
 * Identifier. AttachCommand registers the command with the menu service, and UpdateCommand later
 * re-evaluates CanExecute to set the command's enabled state.
 */
using System;
using System.ComponentModel.Design;
using EnvDTE80;
using Microsoft.VisualStudio.Shell;
using Telerik.JustMock.AddIn;
using Telerik.JustMock.Analytics;

namespace Telerik.JustMock.VS.Commands
{
    public abstract class JustMockCommand : IJustMockCommand
    {
        private readonly DTE2 application;
        protected OleMenuCommand mainCommand;
        protected IStateAddIn stateAddIn;

        public JustMockCommand(IStateAddIn stateAddIn, DTE2 application, CommandID commandId)
        {
            this.stateAddIn = stateAddIn;
            this.application = application;
            // Execute is the menu handler, so every invocation goes through its exception
            // swallowing.
            this.mainCommand = new OleMenuCommand(Execute, commandId);
        }

        public DTE2 Application
        {
            get { return this.application; }
        }

        public virtual string Identifier
        {
            get { return "Not set"; }
        }

        public virtual bool ShouldTrackExecute
        {
            get { return false; }
        }

        public virtual bool CanExecute()
        {
            return true;
        }

        /// <summary>
        /// Any exception escaping OnExecute is discarded, so a failing command shows nothing unless
        /// the subclass reports the error itself.
        /// </summary>
        public void Execute(object sender, EventArgs e)
        {
            try
            {
                this.OnExecute();
            }
            catch (Exception)
            {
            }
        }

        protected virtual void OnExecute()
        {
            // Subclasses get tracking only if they call base.OnExecute and return true from
            // ShouldTrackExecute.
            if (this.ShouldTrackExecute)
                this.TrackExecute();
        }

        private void TrackExecute()
        {
            var data = new AnalyticsData()
            {
                Id = this.Identifier
            };

            AnalyticsTracker.Current.TrackEvent(data);
        }

        /// <summary>
        /// Hidden commands keep their last enabled state; only visible ones are refreshed.
        /// </summary>
        public virtual void UpdateCommand()
        {
            if (this.mainCommand.Visible)
            {
                this.mainCommand.Enabled = this.CanExecute();
            }
        }

        /// <summary>
        /// The enabled state is computed before registration, so the menu shows the correct state
        /// from the start.
        /// </summary>
        public virtual void AttachCommand(OleMenuCommandService mcs)
        {
            this.mainCommand.Enabled = this.CanExecute();
            this.mainCommand.Visible = true;
            mcs.AddCommand(mainCommand);
        }
    }
}
