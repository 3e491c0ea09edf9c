/*
 * Template wizard that picks a project template name from its replacement parameters and adds that
 * template to the open solution. RunStarted does three things: it chooses the .NET Core template
 * when $FrameworkType$ is NetCore, or otherwise one by Visual Studio version; it records language,
 * project name and destination; and it clears the shared solution-opened flag. RunFinished appends
 * a target framework parameter to the template path, adds the project through
 * Solution2.AddFromTemplate, and sets the flag again. For .NET Core, the framework is the last
 * version the version service reports at or below 7.0.
 */
using System.Collections.Generic;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.TemplateWizard;
using System.Linq;
using System.Windows.Forms;
using Telerik.NETCore.VersionService;
using System;

namespace Telerik.JustMock.VS.Async.VSTemplateWizard
{
    public class EntryPointTemplateWizard : IWizard
    {
        const string FrameworkTypeKey = "$FrameworkType$";

        private string projectTemplateName;
        private string projectName;
        private string language;
        private string destination;
        private IDictionary<string, string> replacementsDictionary;
        private DTE dte;
        /// <summary>
        /// This is the upper bound for .NET Core targets: versions up to 7.0 pass, and 7.1 and
        /// later are dropped.
        /// </summary>
        private readonly Version MaxSupportedNETCoreTargetVersion = new Version("7.0.65535");

        public void BeforeOpeningFile(ProjectItem projectItem)
        {

        }

        public virtual void ProjectFinishedGenerating(Project project)
        {

        }

        public void ProjectItemFinishedGenerating(ProjectItem projectItem)
        {
        }

        public void RunFinished()
        {
            try
            {
                var solution = (Solution2)dte.Solution;
                // The template is looked up by the name chosen in RunStarted, in the language
                // taken from $Language$.
                string templatePath = solution.GetProjectTemplate(projectTemplateName, this.language.ToString());
                templatePath = UpdateTargetFrameworkToken(templatePath);
                // The last argument, false, adds the project without closing the current solution.
                solution.AddFromTemplate(templatePath, destination, projectName, false);
            }
            finally
            {
                // Turns back on the solution-opened handling that RunStarted switched off, also
                // when the run is cancelled here.
                SolutionEventsSynchronizer.Instance.ShouldHandleSoulutionOpenedEvent = true;
            }
        }

        public void RunStarted(
            object automationObject,
            Dictionary<string, string> replacementsDictionary,
            WizardRunKind runKind,
            object[] customParams)
        {
            this.replacementsDictionary = replacementsDictionary;

            dte = (DTE)automationObject;

            if (IsNetCoreProjectTemplateSelected(replacementsDictionary))
            {
                projectTemplateName = replacementsDictionary["$VSNetCoreTemplate$"];
            }
            else
            {
                // dte.Version is compared as a string. "15.0" uses the VS2017 template, "16.0" and
                // "17.0" share the VS2019 one, and any other version cancels the wizard before the
                // flag below is cleared.
                switch (dte.Version)
                {
                    case "15.0":
                        projectTemplateName = replacementsDictionary["$VS2017Template$"];
                        break;
                    case "16.0":
                    case "17.0":
                        projectTemplateName = replacementsDictionary["$VS2019Template$"];
                        break;
                    default:
                        throw new WizardCancelledException();
                }
            }

            // These keys must be present. A missing one throws KeyNotFoundException, again before
            // the flag is cleared.
            language = replacementsDictionary["$Language$"];
            projectName = replacementsDictionary["$safeprojectname$"];
            destination = replacementsDictionary["$destinationdirectory$"];

            // Stays off until RunFinished, and only once nothing above has cancelled the wizard.
            SolutionEventsSynchronizer.Instance.ShouldHandleSoulutionOpenedEvent = false;
        }

        /// <summary>
        /// Matches "NetCore" exactly, case included. A missing key means the non-.NET Core path.
        /// </summary>
        private bool IsNetCoreProjectTemplateSelected(IDictionary<string, string> replacementsDictionary)
        {
            if (replacementsDictionary.ContainsKey(FrameworkTypeKey) &&
                replacementsDictionary[FrameworkTypeKey] == "NetCore")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The framework travels as a "|name=value" suffix on the template path. For example, a
        /// non-.NET Core run with $targetframeworkversion$ 4.7.2 gives
        /// "path|$targetframeworkversion$=4.7.2", and a .NET Core run gives
        /// "path|$netcoreframework$=net6.0".
        /// </summary>
        private string UpdateTargetFrameworkToken(string templatePath)
        {
            string finalPath = templatePath;
            if (!IsNetCoreProjectTemplateSelected(replacementsDictionary))
            {
                string targetFrameworkVersion = replacementsDictionary["$targetframeworkversion$"];
                finalPath = string.Format("{0}|$targetframeworkversion$={1}", templatePath, targetFrameworkVersion);
            }
            else
            {
                string targetFramework = PrepareTargetNetCoreArgument();
                finalPath = string.Format("{0}|$netcoreframework$={1}", templatePath, targetFramework);
            }
            return finalPath;
        }

        public bool ShouldAddProjectItem(string filePath)
        {
            return true;
        }

        private string GetLatestInstalledNetCoreVersion()
        {
            var resultVersion = string.Empty;
            try
            {
                // Any failure here shows the SDK message box and cancels the wizard; this includes
                // an empty filtered list, which makes Last throw. RunFinished's finally block
                // still sets the flag again.
                var netCoreVersionService = new NETCoreVersionService(dte.Version);
                // Versions are cut to major.minor and de-duplicated. Last then takes the final one
                // in the order the service returned them.
                resultVersion = netCoreVersionService.GetSupportedVersions()
                    .Where(v => v <= MaxSupportedNETCoreTargetVersion)
                    .Select(v => GetFormatedVersionString(v))
                    .Distinct()
                    .Last();
            }
            catch
            {
                MessageBox.Show(
                    ".NET Core SDK was not detected on the machine.",
                    ".NET Core SDK required",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);

                throw new WizardCancelledException();
            }

            return resultVersion;
        }

        private string GetFormatedVersionString(Version version)
        {
            // Drops build and revision, so for example 6.0.400 becomes "6.0".
            return string.Format("{0}.{1}", version.Major, version.Minor);
        }

        private string PrepareTargetNetCoreArgument()
        {
            var latestInstalledVersion = GetLatestInstalledNetCoreVersion();
            return GetTargetFrameworkPrefix(latestInstalledVersion) + latestInstalledVersion;
        }

        private string GetTargetFrameworkPrefix(string version)
        {
            // For example, "3.1" is not greater than 3.1 and gives "netcoreapp3.1", while "5.0"
            // gives "net5.0".
            if (new Version(version) > new Version("3.1"))
            {
                return "net";
            }
            return "netcoreapp";
        }
    }
}
