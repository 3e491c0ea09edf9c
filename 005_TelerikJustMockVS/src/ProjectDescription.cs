/*
 * Wraps an EnvDTE project, taken from a project, a Solution Explorer item or an IVsHierarchy, and
 * finds its reference to the library in each constructor. The library file name depends on whether
 * the project lists the Silverlight extender, and the reference is the first one whose name equals
 * that file name without its extension. JmReference stays null when the project is not a
 * VSLangProj project or has no matching reference.
 */
using System;
using System.Linq;
using EnvDTE;
using UIHierarchyItem = EnvDTE.UIHierarchyItem;
using UIHierarchy = EnvDTE.UIHierarchy;
using System.IO;
using VSLangProj;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace Telerik.JustMock.VS
{
    public class ProjectDescription
    {
        private EnvDTE.Project project;
        private bool? isSilverlightProject;
        private Reference jmReference;

        public ProjectDescription(EnvDTE.Project project)
        {
            this.project = project;
            FindJustMockReferences();
        }

        public ProjectDescription(EnvDTE.UIHierarchyItem uIHierarchyItem)
        {
            // Uses the parent node of the collection that holds the item, not the item itself, and
            // casts that node's Object to a project.
            var hierarchyItem = (EnvDTE.UIHierarchyItem)uIHierarchyItem.Collection.Parent;
            project = (EnvDTE.Project)hierarchyItem.Object;
            FindJustMockReferences();
        }

        public ProjectDescription(IVsHierarchy hierarchy)
        {
            project = GetProject(hierarchy);
            FindJustMockReferences();
        }

        private bool IsSilverlightProject
        {
            get 
            {
                // If reading the extender names fails, the cache stays null, so the check is
                // retried on the next access and reads as false meanwhile.
                if (isSilverlightProject == null)
                {
                    try
                    {
                        var names = project.ExtenderNames as string[];

                        isSilverlightProject = (names != null && names.Contains("SilverlightProject"));
                    }
                    catch (Exception)
                    {
                    }
                }
                return isSilverlightProject.GetValueOrDefault(); 
            }
        }

        public string JustMockLibFileName
        {
            get
            {

                return IsSilverlightProject ? "Telerik.JustMock.Silverlight.dll" : "Telerik.JustMock.dll"; 
            }
        }

        public Reference JmReference 
        {
            get { return jmReference; } 
        }

        public Project Project
        {
            get { return project; }
        }

        public string ProjectName
        {
            get { return project.Name; }
        }

        public string JMReferencePath
        {
            get
            {
                if (jmReference == null)
                {
                    // Returns an empty string rather than null when no reference was found.
                    return "";
                }
                return jmReference.Path;
            }
        }

        private EnvDTE.Project GetProject(IVsHierarchy hierarchy)
        {
            object prj;
            // The root item's extensibility object is the automation project; this cast throws if
            // it is of another type.
            hierarchy.GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_ExtObject, out prj);
            return (EnvDTE.Project)prj;
        }

        private void FindJustMockReferences()
        {
            if (project != null)
            {
                var vsProject = project.Object as VSLangProj.VSProject;
                if (vsProject != null)
                {
                    // Reference names carry no extension, so the ".dll" is dropped before
                    // matching.
                    string justMockLibName = Path.GetFileNameWithoutExtension(JustMockLibFileName);

                    // Only the first matching reference is kept.
                    jmReference = vsProject.References.OfType<Reference>().FirstOrDefault(reference => reference.Name == justMockLibName);
                }
            }
        }


    }
}
