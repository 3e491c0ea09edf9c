/*
 * Presenter for the modeless update window. AddItem sorts each project's JustMock reference by
 * comparing its version with the installed one: differing references are grouped with their
 * projects in items, and matching ones are only counted. The window binds to this object.
 * UpdateCommand copies the installed file over each checked reference's path and re-adds the
 * reference, while UpdateAllReferences and RefreshUpdateAll keep the "update all" box in step with
 * the individual checks.
 */
using EnvDTE80;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Telerik.JustMock.AddIn;
using Telerik.JustMock.VS.Core;
using VSLangProj;
using MessageBox = System.Windows.Forms.MessageBox;

namespace Telerik.JustMock.VS.Dialogs
{
    public class UpdateReferencePresenter : IDisposable , INotifyPropertyChanged
    {
        private readonly DTE2 application;
        private Window window;

        /// <summary>
        /// Projects whose reference info compares equal as a key share one entry. Checking that key
        /// updates all of its projects.
        /// </summary>
        private Dictionary<JustMockReferenceInfo, List<ProjectDescription>> items = new Dictionary<JustMockReferenceInfo, List<ProjectDescription>>();
        /// <summary>
        /// This list only feeds the empty-message logic; these references are never updated.
        /// </summary>
        private List<JustMockReferenceInfo> referencesWithSameVersionAsInstalled = new List<JustMockReferenceInfo>();

        private IStateAddIn pkg;
        private bool updateAllReferences = true;

        internal UpdateReferencePresenter(DTE2 application, IStateAddIn pkg)
        {
            this.application = application;
            this.pkg = pkg;

            this.UpdateCommand = new MyCommand(x => true, x => this.OnUpdateCommand());
            this.CancelCommand = new MyCommand(x => true, x => this.OnCancelCommand());

        }

        public Dictionary<JustMockReferenceInfo, List<ProjectDescription>> Items { get { return this.items; } }
        public ICommand UpdateCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        public event PropertyChangedEventHandler PropertyChanged;

        public bool DontShowAgainInSolution
        {
            get
            {
                // Only an explicit true counts as opted out.
                return this.pkg.SolutionConfiguration.DontShowAgainInSolution == true;
            }
            set
            {
                this.pkg.SolutionConfiguration.DontShowAgainInSolution = value;
                this.OnPropertyChanged(); 
            }
        }

        public bool UpdateAllReferences
        {
            get
            {
                return this.updateAllReferences;
            }
            set
            {
                // Setting the same value does nothing. So RefreshUpdateAll can assign the master
                // flag without resetting the individual checks, which happens only on a real
                // change.
                if (this.updateAllReferences != value)
                {
                    this.updateAllReferences = value;
                    this.OnPropertyChanged();
                    this.ProcessUpdateAllReferences();
                }
            }
        }

        public bool ShowEmptyMessage
        {
            get
            {
                // The empty message shows when nothing was added, or when every reference already
                // matches. For example, 0 items and 2 matching references gives true.
                return (this.items.Count == 0 && this.referencesWithSameVersionAsInstalled.Count == 0) || this.AreAllReferencesUpdated;
            }
        }

        public bool AreAllReferencesUpdated
        {
            get
            {
                return this.items.Count == 0 && this.referencesWithSameVersionAsInstalled.Count > 0;
            }
        }

        public ImageSource EmptyPresenterIconPath
        {
            get
            {
                const string UriString =
                    "pack://application:,,,/Telerik.JustMock.VS.Implementation;component/Images/information.png";

                return (ImageSource)new ImageSourceConverter().ConvertFrom(UriString);
            }
        }

        /// <summary>
        /// Differing references are pre-checked only if the reference is a commercial build and the
        /// installed version is newer. An older reference that is not commercial is added
        /// unchecked.
        /// </summary>
        internal void AddItem(ProjectDescription projectDescription)
        {
            var justMockReference = new JustMockReferenceInfo(projectDescription, this);

            if (justMockReference.CompareInstalledVersionAndReferenceVersion != 0)
            {
                justMockReference.IsChecked = justMockReference.IsReferenceCommercialVersion && justMockReference.CompareInstalledVersionAndReferenceVersion >= 1;

                if (!this.items.ContainsKey(justMockReference))
                    this.items[justMockReference] = new List<ProjectDescription>();

                this.items[justMockReference].Add(projectDescription);
            }
            else
            {
                this.referencesWithSameVersionAsInstalled.Add(justMockReference);
            }
        }

        internal void ShowUpdateWindowUsingSolutionSettings()
        {
            // Skipped when the solution has opted out or nothing differs. ShowUpdateWindow called
            // directly has neither check and can show the empty message.
            if (this.pkg.SolutionConfiguration.DontShowAgainInSolution != true)
            {
                if (this.items.Count > 0)
                {
                    this.ShowUpdateWindow();
                }
            }
        }

        internal void ShowUpdateWindow()
        {
            this.window = new UpdateReferenceView();
            this.window.DataContext = this;

            // The owner is set before Show so the window stays above Visual Studio. Show is
            // modeless, so the window field is kept for the commands to close it later.
            new WindowInteropHelper(window).Owner = (IntPtr)this.application.MainWindow.HWnd;

            this.window.Show();
        }

        internal void ProcessReferenceUpdate(ProjectDescription projectDescription)
        {
            var project = projectDescription.Project.Object as VSProject;

            try
            {
                this.UpdateReferenceFile(project, projectDescription.JmReference, projectDescription.JustMockLibFileName);
            }
            catch (Exception exception)
            {
                // A failure is reported per project, so the update loop goes on to the next
                // project.
                MessageBox.Show(exception.Message);
            }            
        }

        /// <summary>
        /// Checks the file out if it is under source control, clears ReadOnly, and overwrites it
        /// with the installed file. The path is read before Remove, and the reference is then
        /// re-added from the same path with a relative HintPath.
        /// </summary>
        private void UpdateReferenceFile(VSProject project, Reference reference, string referenceLibFileName)
        {
            var path = reference.Path;

            var sourceControl = this.application.SourceControl;

            if (sourceControl != null)
            {
                if (sourceControl.IsItemUnderSCC(path) && !sourceControl.IsItemCheckedOut(path))
                    sourceControl.CheckOutItem(path);
            }

            var fo = new FileInfo(path);

            if (fo.IsReadOnly)
            {
                var attributes = File.GetAttributes(path);
                File.SetAttributes(path, attributes & ~(FileAttributes.ReadOnly));
            }

            File.Copy(Path.Combine(JustMockPackageImplementation.JustMockInstallPath.Value , referenceLibFileName), path, true);

            reference.Remove();

            AddUpdateReferenceHelper.AddReference(project, path, true);
        }

        private void OnUpdateCommand()
        {
            // Only checked keys are processed, each for all its projects. The window closes
            // afterwards even if some updates failed.
            foreach (var item in this.items)
            {
                if (item.Key.IsChecked)
                {
                    item.Value.ForEach(projectDescription => { this.ProcessReferenceUpdate(projectDescription); });
                }
            }

            this.window.Close();
        }

        private void OnCancelCommand()
        {
            this.window.Close();
        }

        private void ProcessUpdateAllReferences()
        {
            if (this.updateAllReferences)
                this.items.Keys.ToList().ForEach(key => { key.IsChecked = true; });
            else
                this.items.Keys.ToList().ForEach(key => { key.IsChecked = false; });
        }

        internal void RefreshUpdateAll()
        {
            // All unchecked sets the master flag to false, and all checked sets it to true. A mix
            // leaves it as it was; for example, 1 of 3 checked keeps the current value.
            var checkedReferencesCount = this.items.Keys.Where(referenceInfo => referenceInfo.IsChecked).Count();

            if (checkedReferencesCount == 0)
            {
                this.UpdateAllReferences = false;
            }
            else if (checkedReferencesCount == this.items.Count)
            {
                this.UpdateAllReferences = true;
            }
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters call this with no
        /// argument.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var eh = PropertyChanged;
            if (eh != null)
            {
                eh(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Disposable Members

        public void Dispose()
        {
            // Clears the references and closes the window if one was shown.
            this.items.Clear();
            this.items = null;

            if (this.window != null)
                this.window.Close();

            this.pkg = null;
        }

        #endregion
    }
}
