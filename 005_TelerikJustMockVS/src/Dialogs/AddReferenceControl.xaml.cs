using System;
using System.ComponentModel;
using System.Windows;
using Telerik.JustMock.AddIn.Dialogs;

namespace Telerik.JustMock.VS.Dialogs
{
    using System.Windows.Forms;

    /// <summary>
    /// Interaction logic for AddReferenceControl.xaml
    /// </summary>
    public partial class AddReferenceControl : System.Windows.Controls.UserControl, IHostedControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Host-side operations for the dialog. The control never edits the project itself; adding
        /// the reference and checking the destination folder both go through this callback.
        /// </summary>
        public interface IAddReferenceControlCallback
        {
            /// <summary>
            /// Adds a reference to the given project
            /// </summary>
            /// <param name="projectDescription">The project model.</param>
            /// <param name="destinationDir">The destination directory. If <c>null</c> the reference points to the JustMock installation path.</param>
            /// <param name="copyFile">True to copy the file to the destination if the file doesn't exist or the file is older.</param>
            bool AddJustMockReferences(ProjectDescription projectDescription, string destinationDir, bool copyFile);

            /// <summary>
            /// Validates the destination directory.
            /// </summary>
            /// <param name="projectDescription">The project description.</param>
            /// <param name="destinationDir">The destination directory.</param>
            /// <param name="copyFile">True to copy the file or false to use the existing file.</param>
            /// <returns>The status description if there are destination file with conflicting versions or empty string otherwise</returns>
            string Validate(ProjectDescription projectDescription,string destinationDir , out bool copyFile);
        }

        /// <summary>
        /// Written by Validate every time SpecificPath changes. It is false only when the
        /// destination already holds a file of the installed version, so Finish reuses that file
        /// instead of copying.
        /// </summary>
        private bool copyFile;

        public System.Windows.Window Window { get; set; }
        public IAddReferenceControlCallback AddReferenceControlCallback { get; set; }

        public ProjectDescription ProjectDescription { get; set; }

        public string SpecificPath
        {
            get
            {
                return this.specificPath;
            }
            // AddReferenceControlCallback and ProjectDescription must be assigned before this
            // setter first runs, because it calls Validate. The text box binding updates on every
            // keystroke, so validation runs per keystroke.
            set
            {
                this.specificPath = value;
                this.OnPropertyChanged("SpecificPath");

                this.SpecificPathStatus = this.AddReferenceControlCallback.Validate(this.ProjectDescription, value, out this.copyFile);
            }
        }

        public string SpecificPathStatus
        {
            get
            {
                return this.specificPathStatus;
            }
            set
            {
                this.specificPathStatus = value;
                this.OnPropertyChanged("SpecificPathStatus");
            }
        }

        private string specificPath = "";

        private string specificPathStatus = "";

        public AddReferenceControl()
        {
            this.InitializeComponent();

            // The control is its own DataContext, so the XAML bindings to SpecificPath and
            // SpecificPathStatus resolve here.
            this.DataContext = this;
        }

        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            // The browser opens at the current path, and a chosen folder goes through the setter
            // so it is validated too.
            var folderBrowserDialog = new FolderBrowserDialog{RootFolder = Environment.SpecialFolder.MyComputer , SelectedPath = this.SpecificPath, ShowNewFolderButton = true};

            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                this.SpecificPath = folderBrowserDialog.SelectedPath;
        }

        private void FinishButton_Click(object sender, RoutedEventArgs e)
        {
            // Null selects the installation path, and copyFile is then not used. The window closes
            // only when the callback returns true.
            if (this.AddReferenceControlCallback.AddJustMockReferences(this.ProjectDescription , this.radioUseInstallation.IsChecked.GetValueOrDefault() ? null : this.specificPath , this.copyFile))
                this.Window.Close();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            var eh = this.PropertyChanged;
            if (eh != null)
            {
                eh(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
