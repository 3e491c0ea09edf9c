/*
 * Opens the feedback page for suggesting improvements when the command runs; the constructor only
 * forwards to the base command.
 */
using System.ComponentModel.Design;

using EnvDTE80;

using Telerik.JustMock.AddIn;

namespace Telerik.JustMock.VS.Commands
{
    /// <summary>
    /// "Suggest an improvement" command for JustMock in Visual Studio.
    /// </summary>
    class ShowSuggestAFeatureCommand : JustMockCommand
    {
        public ShowSuggestAFeatureCommand(IStateAddIn stateAddIn, DTE2 application, CommandID commandId)
            : base(stateAddIn, application, commandId)
        {
        }

        protected override void OnExecute()
        {
            DefaultBrowserHelper.OpenUrl("http://feedback.vendor.example/Project/105");
        }
    }
}
