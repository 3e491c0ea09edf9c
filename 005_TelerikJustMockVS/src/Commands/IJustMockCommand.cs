using System.ComponentModel.Design;
using Microsoft.VisualStudio.Shell;
using EnvDTE;
using EnvDTE80;
using Telerik.JustMock.AddIn;

namespace Telerik.JustMock.VS.Commands
{
    /// <summary>
    /// Interface for JustMock Visual Studio commands.
    /// </summary>
    public interface IJustMockCommand
    {
        /// <summary>
        /// Updates the command. This method will be called after changes in the state occured.
        /// </summary>
        void UpdateCommand();

        /// <summary>
        /// Attaches the command to specified <see cref="OleMenuCommandService"/>.
        /// </summary>
        /// <param name="mcs">The <see cref="OleMenuCommandService"/>.</param>
        void AttachCommand(OleMenuCommandService mcs);
    }
}
