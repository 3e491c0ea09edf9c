/*
 * Runs the Solution Explorer command for a project's "References" node and does nothing unless
 * exactly one node of that name is selected. If the project already references JustMock, it
 * gathers every project in the solution whose JustMock reference points at the same file and shows
 * the update window for them. Otherwise it opens the add-reference dialog and acts as that
 * dialog's callback. In that role, Validate compares a file in the chosen folder with the
 * installed copy to decide whether to copy, and AddJustMockReferences copies the file if needed
 * and adds the reference. Exceptions in either path are shown in an error message box.
 */
using System;
using System.ComponentModel.Design;
using System.IO;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;
using Telerik.JustMock.AddIn;
using Telerik.JustMock.AddIn.Dialogs;
using Telerik.JustMock.VS.Core;
using Telerik.JustMock.VS.Dialogs;
using VSLangProj;

namespace Telerik.JustMock.VS.Commands
{
    public class AddJustMockReferencesCommand : JustMockCommand, AddReferenceControl.IAddReferenceControlCallback
    {
        private readonly DTE2 application;

        public AddJustMockReferencesCommand(IStateAddIn stateAddIn, DTE2 application, CommandID commandId)
            : base(stateAddIn , application, commandId)
        {
            this.application = application;
        }

        protected override void OnExecute()
        {
            try
            {
                // SelectedItems comes back as an untyped COM array. Any selection other than a
                // single item ends the command without doing anything.
                var selectedItems = (Array)application.ToolWindows.SolutionExplorer.SelectedItems;

                if (selectedItems.Length == 1)
                {
                    var selectedItem = selectedItems.GetValue(0) as UIHierarchyItem;

                    if (selectedItem.Name == "References")
                    {
                        var projectDescription = new ProjectDescription(selectedItem);

                        if (projectDescription.JmReference != null)
                        {
                            var updateReferencePresenter = new UpdateReferencePresenter(this.application , this.stateAddIn);

                            updateReferencePresenter.AddItem(projectDescription);

                            // Projects are matched to the selected one by name and skipped. Any
                            // other project is added only when its JustMock reference resolves to
                            // the same path, so one shared file is offered for update for all its
                            // users at once.
                            foreach (Project evaluatedProject in this.application.Solution.Projects)
                            {
                                var descriptor = new ProjectDescription(evaluatedProject);

                                if (projectDescription.ProjectName != descriptor.ProjectName)
                                {
                                    if (descriptor.JmReference != null && descriptor.JmReference.Path == projectDescription.JmReference.Path)
                                    {
                                        updateReferencePresenter.AddItem(descriptor);
                                    }
                                }
                            }

                            updateReferencePresenter.ShowUpdateWindow();
                        }
                        else
                        {
                            // The initializer sets the callback and ProjectDescription before
                            // SpecificPath. This order matters because the SpecificPath setter
                            // immediately calls Validate with both. The default folder is a
                            // "JustMock" folder beside the solution, e.g. C:\src\App.sln gives
                            // C:\src\JustMock.
                            var window = new WpfHostWindow<AddReferenceControl>((IntPtr)this.application.MainWindow.HWnd)
                            {
                                Title = "Add JustMock Reference",
                                View =
                                    {
                                        AddReferenceControlCallback = this,
                                        ProjectDescription = projectDescription,
                                        SpecificPath = Path.Combine(Path.GetDirectoryName(this.application.Solution.FullName), "JustMock")
                                    },
                                WindowStyle = System.Windows.WindowStyle.ToolWindow,
                                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
                                MinHeight = 280
                            };

                            // The window height is locked to 280 by making the maximum equal the
                            // minimum. Only the width, from 570 to 800, can be resized.
                            window.MaxHeight = window.MinHeight;
                            window.MinWidth = 570;
                            window.MaxWidth = 800;

                            window.ShowDialog();
                        }
                    }
                }
            }
            catch (Exception e)
            {   
                MessageBox.Show("Error: " + e.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public override bool CanExecute()
        {
            return true;
        }

        /// <summary>
        /// A null destinationDir means the reference points straight at the installed file with an
        /// absolute hint path. Otherwise the folder is created if missing, the installed file is
        /// copied and overwritten when copyFile is set, and the hint path is relative. The method
        /// returns true even after an error, and the dialog closes on true.
        /// </summary>
        bool AddReferenceControl.IAddReferenceControlCallback.AddJustMockReferences(ProjectDescription projectDescription, string destinationDir, bool copyFile)
        {
            const string Caption = "Add JustMock Reference";

            try
            {
                var useDefaultPath = destinationDir == null;

                string destinationReferencePath;

                if (!useDefaultPath)
                {
                    if (!Directory.Exists(destinationDir))
                    {
                        Directory.CreateDirectory(destinationDir);
                    }


                    var sourceReferencePath = Path.Combine(JustMockPackageImplementation.JustMockInstallPath.Value, projectDescription.JustMockLibFileName);

                    destinationReferencePath = Path.Combine(destinationDir, projectDescription.JustMockLibFileName);
                    if (copyFile)
                    {
                        File.Copy(sourceReferencePath, destinationReferencePath, true);
                    }
                }
                else
                {
                    destinationReferencePath = Path.Combine(JustMockPackageImplementation.JustMockInstallPath.Value, projectDescription.JustMockLibFileName);
                }

                // The third argument, useRelativePath, is true only when a destination folder was
                // given.
                AddUpdateReferenceHelper.AddReference(projectDescription.Project.Object as VSProject, destinationReferencePath, !useDefaultPath);
            }
            catch (Exception e)
            {
                MessageBox.Show("Error: " + e.Message, Caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return true;
        }

        /// <summary>
        /// Validates the version of the file in the specified destination if any.
        /// </summary>
        /// <param name="projectDescription">The project description.</param>
        /// <param name="destinationDir">The destination directory.</param>
        /// <param name="copyFile">True if there are conflicting versions or the file doesn't exist, false otherwise.</param>
        /// <returns>An empty string if there are no conflicting versions, otherwise a description.</returns>
        public string Validate(ProjectDescription projectDescription, string destinationDir, out bool copyFile)
        {
            // copyFile starts as true, so a missing file is copied. When a file exists, equal
            // versions clear copyFile and leave the status empty. A newer or older file produces a
            // message but keeps copyFile true, so it will be overwritten. A positive comparison
            // means the installed version is newer.
            var destinationReferencePath = Path.Combine(destinationDir, projectDescription.JustMockLibFileName);

            var status = string.Empty;

            copyFile = true;

            if (File.Exists(destinationReferencePath))
            {
                var comparison = AddUpdateReferenceHelper.GetReferenceInstalledVersionComparison(destinationReferencePath, Path.Combine(JustMockPackageImplementation.JustMockInstallPath.Value, projectDescription.JustMockLibFileName));
              
                if (comparison > 0)
                {
                    status = string.Format("The installed version of JustMock is newer than the version of the file {0}.", destinationReferencePath);
                }
                else if (comparison < 0)
                {
                    status = string.Format("The installed version of JustMock is older than the version of the file {0}.", destinationReferencePath);
                }
                else
                {
                    copyFile = false;
                }
            }

            return status;
        }
    }
}
