/*
 * Opens the JustMock start page with the "-analytics" argument. No tracking event is sent, because
 * OnExecute does not call the base.
 */
using System.ComponentModel.Design;
using EnvDTE80;
using Telerik.JustMock.AddIn;

namespace Telerik.JustMock.VS.Commands
{
    public class ShowAnalyticsCommand : JustMockCommand
    {
        public ShowAnalyticsCommand(IStateAddIn stateAddIn, DTE2 application, CommandID commandId)
            : base(stateAddIn, application, commandId)
        {
        }

        protected override void OnExecute()
        {
            VSCommandsService.StartJustMockStartPage("-analytics");
        }

        /// <summary>
        /// This method hides the base CanExecute rather than overriding it. Calls made through
        /// JustMockCommand, such as from UpdateCommand, use the base version, which also returns
        /// true.
        /// </summary>
        public virtual bool CanExecute()
        {
            return true;
        }
    }
}
