/*
 * Helpers shared by the add and update flows. One compares an installed JustMock file's version
 * with a referenced file's version. The other adds an assembly reference through the Visual Studio
 * project model and then edits the matching MSBuild Reference item to set its HintPath, as either
 * a relative or an absolute path.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Build.Evaluation;
using VSLangProj;

namespace Telerik.JustMock.VS.Core
{
    public static class AddUpdateReferenceHelper
    {
        /// <summary>
        /// Returns installed.CompareTo(reference): positive means the installed file is newer,
        /// negative means it is older. Identical path strings return 0 without reading either file.
        /// For example, installed 2014.1.1 against a reference of 2013.3.1105 gives a positive
        /// result.
        /// </summary>
        public static int GetReferenceInstalledVersionComparison(string referencePath, string installedAssemblyPath)
        {
            int comparison = 0;

            if (referencePath != installedAssemblyPath)
            {
                var installedProductVersionInfo = FileVersionInfo.GetVersionInfo(installedAssemblyPath);
                var referenceVersionInfo = FileVersionInfo.GetVersionInfo(referencePath);

                // FileVersion must parse as two to four numeric parts, or the Version constructor
                // throws to the caller.
                var installedVersion = new System.Version(installedProductVersionInfo.FileVersion);
                var referenceVersion = new System.Version(referenceVersionInfo.FileVersion);

                comparison = installedVersion.CompareTo(referenceVersion);
            }

            return comparison;
        }

        public static void AddReference(VSProject project, string destinationReferencePath, bool useRelativePath)
        {
            // The reference is added through the automation model first. Only afterwards is the
            // loaded MSBuild project searched for the item that call produced.
            project.References.Add(destinationReferencePath);

            // First() throws if the project file is not loaded in the global project collection.
            Project evaluatedProject = ProjectCollection.GlobalProjectCollection.GetLoadedProjects(project.Project.FullName).First();
            ProjectItem referenceItem = null;

            AssemblyName destinationAsemblyName = AssemblyName.GetAssemblyName(destinationReferencePath);

            foreach (var item in evaluatedProject.GetItems("Reference"))
            {
                string evaluatedReference = null;

                // Items whose include cannot be evaluated or read as an assembly name stay null and
                // never match.
                try
                {
                    evaluatedReference = new AssemblyName(item.EvaluatedInclude).Name;
                }
                catch
                {
                }

                // An include matches by its simple name, bare or with the full strong name. If none
                // matches, HintPath is left unset.
                if (destinationAsemblyName.Name.Equals(evaluatedReference, System.StringComparison.OrdinalIgnoreCase))
                {
                    referenceItem = item;
                    break;
                }
            }

            if (referenceItem != null)
            {
                string hintPath = null;

                if (useRelativePath)
                {
                    string absolutePath = destinationReferencePath;

                    // The trailing separator is added back on purpose. Without it, MakeRelativeUri
                    // would treat the project folder's last segment as a file name and build the
                    // path from its parent.
                    var projectPath = Path.GetDirectoryName(project.Project.FullName).TrimEnd(Path.DirectorySeparatorChar);

                    var uri1 = new System.Uri(absolutePath);

                    var uri2 = new System.Uri(projectPath + Path.DirectorySeparatorChar);

                    // The relative URI uses forward slashes. For example, project folder
                    // C:\src\App and file C:\src\JustMock\Telerik.JustMock.dll give
                    // "../JustMock/Telerik.JustMock.dll".
                    hintPath = uri2.MakeRelativeUri(uri1).ToString();
                }
                else
                {
                    hintPath = destinationReferencePath;
                }

                referenceItem.SetMetadataValue("HintPath", hintPath);

                // The refresh makes the project pick up the HintPath metadata that was just set on
                // the MSBuild item.
                project.Refresh();
            }
        }
    }
}
