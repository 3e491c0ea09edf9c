// Stand-in for the IDE's template-wizard contract (Microsoft.VisualStudio.TemplateWizard),
// which no package registry serves. It holds only what the project's wizards use. Each part
// that has wizards compiles this file, so its Project and ProjectItem are the EnvDTE types of
// that part (003 has its own embedded interop copies).
using System;
using System.Collections.Generic;
using EnvDTE;

namespace Microsoft.VisualStudio.TemplateWizard
{
    public enum WizardRunKind
    {
        AsNewItem = 1,
        AsNewProject = 2,
        AsMultiProject = 3
    }

    public interface IWizard
    {
        void RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams);
        void ProjectFinishedGenerating(Project project);
        void ProjectItemFinishedGenerating(ProjectItem projectItem);
        bool ShouldAddProjectItem(string filePath);
        void BeforeOpeningFile(ProjectItem projectItem);
        void RunFinished();
    }

    /// <summary>Thrown by a wizard to cancel the template run.</summary>
    public class WizardCancelledException : Exception
    {
    }
}
