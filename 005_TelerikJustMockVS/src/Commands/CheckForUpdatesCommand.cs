/*
 * Tracks the execution for analytics, then opens the JustMock start page with the "-update"
 * argument.
 */
using System.ComponentModel.Design;
using EnvDTE80;
using Telerik.JustMock.AddIn;

namespace Telerik.JustMock.VS.Commands
{
    internal class CheckForUpdatesCommand : JustMockCommand
    {
        public CheckForUpdatesCommand(IStateAddIn stateAddIn, DTE2 application, CommandID commandId)
            : base(stateAddIn, application, commandId)
        {
        }

        public override string Identifier
        {
            get { return "CheckForUpdates"; }
        }

        public override bool ShouldTrackExecute
        {
            get { return true; }
        }

        protected override void OnExecute()
        {
            // Calling the base first records the analytics event, because ShouldTrackExecute
            // returns true here.
            base.OnExecute();

            VSCommandsService.StartJustMockStartPage("-update");
        }
    }
}
