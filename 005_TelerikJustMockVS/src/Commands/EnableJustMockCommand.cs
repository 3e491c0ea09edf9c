/*
 * A command that turns the add-in on by setting stateAddIn.Enabled to true, recording an analytics
 * event first.
 */
using System.ComponentModel.Design;
using EnvDTE80;
using Telerik.JustMock.AddIn;
using TrialVersionManager = Telerik.JustMock.TrialVersionManager;

namespace Telerik.JustMock.VS.Commands
{
    public class EnableJustMockCommand : JustMockCommand
    {
        public EnableJustMockCommand(IStateAddIn stateAddIn, DTE2 application, CommandID commandId)
            : base(stateAddIn , application , commandId)
        {
            this.stateAddIn = stateAddIn;
        }

        public override string Identifier
        {
            get { return "EnableJustMockCommand"; }
        }

        public override bool ShouldTrackExecute
        {
            get { return true; }
        }

        public override bool CanExecute()
        {
            // Available only while the trial has not expired and the add-in is currently disabled.
            // After expiry it stays unavailable.
            return TrialVersionManager.IsExpired() == false ? !this.stateAddIn.Enabled : false;
        }

        protected override void OnExecute()
        {
            base.OnExecute();

            this.stateAddIn.Enabled = true;
        }
    }
}
