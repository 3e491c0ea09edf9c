using System.Diagnostics;
using System.IO;
using System.ComponentModel.Design;

using EnvDTE80;

using Telerik.JustMock.AddIn;

namespace Telerik.JustMock.VS.Commands
{
    /// <summary>
    /// Starts the external configuration tool located beside this assembly, without waiting for it
    /// to exit.
    /// </summary>
    public class ShowOptionDialogCommand : JustMockCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ShowOptionDialogCommand"/> class.
        /// </summary>
        /// <param name="stateAddIn">An instance of <see cref="IStateAddIn"/>.</param>
        /// <param name="application">The application.</param>
        /// <param name="commandId">The command id.</param>
        public ShowOptionDialogCommand(IStateAddIn stateAddIn, DTE2 application, CommandID commandId)
            : base(stateAddIn, application, commandId)
        {
        }

        /// <summary>
        /// Called when this command is executed. By default this method invokes the Execute method.
        /// </summary>
        protected override void OnExecute()
        {
            // The Process handle is disposed at once, which releases only the handle and leaves
            // the tool running.
            using (Process.Start(Path.Combine(Path.GetDirectoryName(this.GetType().Assembly.Location), "Telerik.JustMock.Configuration.exe")))
            {
            }
        }
    }
}
