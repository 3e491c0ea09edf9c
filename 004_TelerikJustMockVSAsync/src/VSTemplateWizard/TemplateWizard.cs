/*
 * Wizard whose only work is to store the project a template run generates in a static field, from
 * which GetProject hands it out once. Its other IWizard members do nothing and allow every item to
 * be added.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.VisualStudio.TemplateWizard;

namespace Telerik.JustMock.VS.Async.VSTemplateWizard
{
    using EnvDTE;

    public class TemplateWizard : IWizard
    {
        /// <summary>
        /// The field is static, so all instances share one slot, and a newly finished project
        /// overwrites any that has not been collected.
        /// </summary>
        static Project project = null;

        /// <summary>
        /// Gets the just created project.
        /// </summary>
        /// <returns>Poject</returns>
        public static Project GetProject()
        {
            // This is a read-and-clear, so a second call returns null until another project
            // finishes generating.
            Project p = project;
            project = null;
            
            return p;
        }

        void IWizard.RunFinished()
        {
            
        }

        void IWizard.RunStarted(
            object automationObject,
            Dictionary<string, string> replacementsDictionary,
            WizardRunKind runKind,
            object[] customParams)
        {
            
        }

        public void BeforeOpeningFile(EnvDTE.ProjectItem projectItem)
        {

        }

        void IWizard.ProjectFinishedGenerating(EnvDTE.Project project)
        {
            TemplateWizard.project = project;
        }

        void IWizard.ProjectItemFinishedGenerating(EnvDTE.ProjectItem projectItem)
        {
            
        }

        bool IWizard.ShouldAddProjectItem(string filePath)
        {
            return true;
        }
    }
}
