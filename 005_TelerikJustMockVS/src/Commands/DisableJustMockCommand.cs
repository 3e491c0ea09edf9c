/*
 * A command that turns the add-in off by setting stateAddIn.Enabled to false, recording an
 * analytics event first.
 */
using System.ComponentModel.Design;
using EnvDTE80;
using Telerik.JustMock.AddIn;
using Telerik.JustMock.Analytics;

namespace Telerik.JustMock.VS.Commands
{
    using TrialVersionManager = JustMock.TrialVersionManager;

    public class DisableJustMockCommand : JustMockCommand
    {
        public DisableJustMockCommand(IStateAddIn stateAddIn, DTE2 application, CommandID commandId)
            : base(stateAddIn , application , commandId)
        {
            this.stateAddIn = stateAddIn;
        }

        public override string Identifier
        {
            get { return "DisableJustMockCommand"; }
        }

        public override bool ShouldTrackExecute
        {
            get { return true; }
        }

        public override bool CanExecute()
        {
            // Available only while the trial has not expired and the add-in is enabled. This is
            // the reverse of EnableJustMockCommand, so while the trial is valid exactly one of the
            // two can be used, and after expiry neither can.
            return TrialVersionManager.IsExpired() == false ? this.stateAddIn.Enabled : false;
        }

        protected override void OnExecute()
        {
            base.OnExecute();

            this.stateAddIn.Enabled = false;
        }
    }
}
