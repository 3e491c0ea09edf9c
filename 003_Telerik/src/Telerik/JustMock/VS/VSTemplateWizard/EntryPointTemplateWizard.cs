/*
 * Template wizard that redirects a project template to a version-specific one. RunStarted picks
 * the nested template name for the running Visual Studio version and stores the project details.
 * RunFinished then resolves that template and adds it to the solution. Both steps share state
 * through instance fields, so RunFinished relies on RunStarted having completed first.
 */
using System.Collections.Generic;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.TemplateWizard;

namespace Telerik.JustMock.VS.VSTemplateWizard
{
    public class EntryPointTemplateWizard : IWizard
    {
        public void RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams)
        {
            dte = (DTE)automationObject;

            // Maps versions "10.0" through "14.0" to a replacement key; any other version, such as
            // "15.0", cancels the wizard by throwing.
            switch(dte.Version)
            {
                case "10.0": projectTemplateName = replacementsDictionary["$VS2010Template$"]; break;
                case "11.0": projectTemplateName = replacementsDictionary["$VS2012Template$"]; break;
                case "12.0": projectTemplateName = replacementsDictionary["$VS2013Template$"]; break;
                case "14.0": projectTemplateName = replacementsDictionary["$VS2015Template$"]; break;
                default: throw new WizardCancelledException();
            }

            // A missing key throws KeyNotFoundException before the flag below is changed.
            language = replacementsDictionary["$Language$"];
            projectName = replacementsDictionary["$safeprojectname$"];
            destination = replacementsDictionary["$destinationdirectory$"];

            // This stays off for the rest of the wizard run, and only once nothing above has
            // cancelled it. RunFinished turns it back on, whether or not the nested project is added.
            SolutionEventsSynchronizer.Instance.ShouldHandleSoulutionOpenedEvent = false;
        }

        private string projectTemplateName;
        private string projectName;
        private string language;
        private string destination;
        private DTE dte;

        public void BeforeOpeningFile(ProjectItem projectItem)
        {
            
        }

        public virtual void ProjectFinishedGenerating(Project project)
        {
            
        }

        public void ProjectItemFinishedGenerating(ProjectItem projectItem)
        {
            
        }

        /// <summary>
        /// Returning true keeps every file of the outer template.
        /// </summary>
        public bool ShouldAddProjectItem(string filePath)
        {
            return true;
        }

        public void RunFinished()
        {
            try
            {
                Solution2 solution2 = (Solution2) dte.Solution;

                // The returned path is passed as the template file name to AddFromTemplate.
                var template = solution2.GetProjectTemplate(projectTemplateName, language.ToString());

                solution2.AddFromTemplate(template, destination, projectName, false);
            }
            finally
            {
                SolutionEventsSynchronizer.Instance.ShouldHandleSoulutionOpenedEvent = true;
            }
        }
    }
}
