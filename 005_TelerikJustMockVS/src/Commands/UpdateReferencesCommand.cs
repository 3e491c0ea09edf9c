using Telerik.JustMock.AddIn;
using Telerik.JustMock.VS.Dialogs;
using System.ComponentModel.Design;
using EnvDTE80;
using EnvDTE;
using System.Collections;

namespace Telerik.JustMock.VS.Commands
{
    /// <summary>
    /// Gathers every top-level solution project that references the tool and hands them to the
    /// update dialog.
    /// </summary>
    public class UpdateReferencesCommand : JustMockCommand
    {
        private DTE2 application;

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateReferencesCommand"/> class.
        /// </summary>
        /// <param name="stateAddIn">An instance of <see cref="IStateAddIn"/>.</param>
        /// <param name="application">The application.</param>
        /// <param name="commandId">The command id.</param>
        public UpdateReferencesCommand(IStateAddIn stateAddIn, DTE2 application, CommandID commandId)
            : base(stateAddIn, application, commandId)
        {
            this.application = application;
        }

        /// <summary>
        /// Set from outside; the command stays disabled until this is true, even with projects
        /// open.
        /// </summary>
        public bool CanExecuteUpdateReferencesCommand { get; set; }

        public override bool CanExecute()
        {
            // Both conditions are needed, so an empty solution keeps the command off whatever the
            // flag says.
            return this.application.Solution.Projects.Count > 0 && this.CanExecuteUpdateReferencesCommand;
        }

        /// <summary>
        /// Called when this command is executed. By default this method invokes the Execute method.
        /// </summary>
        protected override void OnExecute()
        {
            var presenter = new UpdateReferencePresenter(application, this.stateAddIn);

            // Only top-level entries of Solution.Projects are visited; projects inside solution
            // folders are not descended into.
            IEnumerator enumerator = this.application.Solution.Projects.GetEnumerator(); 
            while (enumerator.MoveNext())
            {
                // The "as" cast yields null for non-Project items, so ProjectDescription receives
                // whatever the enumerator produced.
                ProjectDescription projectDescription = new ProjectDescription(enumerator.Current as EnvDTE.Project);

                if (projectDescription.JmReference != null)
                {
                    presenter.AddItem(projectDescription);
                }
            }
            // The window is shown even when no project qualified and the list is empty.
            presenter.ShowUpdateWindow();    
        }
    }
}
