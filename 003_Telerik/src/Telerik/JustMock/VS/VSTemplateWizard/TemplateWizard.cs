/*
 * Template wizard that only remembers the generated project in a static field, so other code can
 * collect it later through GetProject.
 */
using System.Collections.Generic;
using EnvDTE;
using Microsoft.VisualStudio.TemplateWizard;

namespace Telerik.JustMock.VS.VSTemplateWizard
{
    public class TemplateWizard : IWizard
    {
        private static Project project;

        /// <summary>
        /// Returns and clears the stored project, so a second call yields null until another
        /// project is generated.
        /// </summary>
        public static Project GetProject()
        {
            var p = project;
            project = null;
            return p;
        }

        #region IWizard Members

        void IWizard.RunFinished()
        {

        }

        void IWizard.RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams)
        {

        }

        public void BeforeOpeningFile(ProjectItem projectItem)
        {

        }

        void IWizard.ProjectFinishedGenerating(Project project)
        {
            // The field is static, so a later run overwrites any project not yet collected.
            TemplateWizard.project = project;
        }

        void IWizard.ProjectItemFinishedGenerating(ProjectItem projectItem)
        {

        }

        bool IWizard.ShouldAddProjectItem(string filePath)
        {
            return true;
        }

        #endregion
    }
}
