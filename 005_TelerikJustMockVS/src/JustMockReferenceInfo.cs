/*
 * Row model for one project's library reference, used by the update-reference presenter. It
 * exposes the reference path, the file's read-only state, a Full or Lite label, and an icon with a
 * tooltip telling whether the referenced version is older or newer than the installed one. The
 * path, the commercial check and the version comparison are computed on first access and cached,
 * while the icon is chosen once in the constructor. Changing IsChecked notifies bindings and asks
 * the presenter to refresh its update-all state.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using Microsoft.VisualStudio.OLE.Interop;
using Telerik.JustMock.VS.Core;
using Telerik.JustMock.VS.Dialogs;

namespace Telerik.JustMock.VS
{
    public class JustMockReferenceInfo:IEquatable<JustMockReferenceInfo>,INotifyPropertyChanged
    {
        /// <summary>
        /// Pack URI prefix for image resources in the Images folder of the Implementation assembly.
        /// </summary>
        private const string prefix = "pack://application:,,,/" + "Telerik.JustMock.VS.Implementation" + ";component/Images/";
        private Tuple<ImageSource, string> versionIcon;

        private ProjectDescription projectDescription;
        private UpdateReferencePresenter updateReferencePresenter;
        private string path;
        private bool isChecked;
        private bool isReferenceFileReadOnly;
        private bool? isReferenceCommercialVersion;
        private int? compareInstalledVersionAndReferenceVersion;

        public JustMockReferenceInfo(ProjectDescription projectDescription, UpdateReferencePresenter updateReferencePresenter)
        {
            this.projectDescription = projectDescription;
            this.updateReferencePresenter = updateReferencePresenter;
            
            InitializeIcons();

            // Requires a project whose JmReference is set. The read-only flag is read once here
            // and is not refreshed later.
            var file = new FileInfo(projectDescription.JmReference.Path);
            isReferenceFileReadOnly = file.IsReadOnly;
        }

        private void InitializeIcons()
        {
            // A positive result means the reference is older than the installed copy and a
            // negative one means it is newer; for example, 1 gives the old-version icon, while 0
            // leaves versionIcon null.
            if (CompareInstalledVersionAndReferenceVersion > 0)
            {
                var image = (ImageSource)new ImageSourceConverter().ConvertFrom(prefix + "old-version.png");
                versionIcon = new Tuple<ImageSource, string>(image,
                                                             "The version referenced in project is older than the installed version. The update is recommended.");
            }
            else if (CompareInstalledVersionAndReferenceVersion < 0)
            {
                var image = (ImageSource)new ImageSourceConverter().ConvertFrom(prefix + "new-version.png");
                versionIcon = new Tuple<ImageSource, string>(image, "The version referenced in project is newer than the installed version.");
            }
        }

        public Tuple<ImageSource, string> VersionIcon
        {
            get { return versionIcon; }
        }

        public string Path
        {
            get
            {
                // Cached after the first non-null read; an exception leaves it null, so the next
                // access tries again.
                if (path == null
                    && projectDescription != null
                    && projectDescription.JmReference != null)
                {
                    try
                    {
                        path = projectDescription.JmReference.Path;
                    }
                    catch (Exception)
                    {
                    }
                }
                return path;
            }
        }

        public bool IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                isChecked = value;
                OnPropertyChanged();
                // Every change, even to the same value, notifies bindings and makes the presenter
                // recompute its update-all state.
                updateReferencePresenter.RefreshUpdateAll();
            }
        }

        public bool IsReferenceFileReadOnly
        {
            get
            {
                return isReferenceFileReadOnly;
            }
        }

        public bool IsReferenceCommercialVersion
        {
            get
            {
                if (isReferenceCommercialVersion == null)
                {
                    // Loads the assembly at Path once and caches the result for VersionString.
                    isReferenceCommercialVersion = Core.AssemblyLoadHelper.LoadAssemblyAndCheckVersion(Path);
                }

                return isReferenceCommercialVersion.Value;
            }
        }

        public int CompareInstalledVersionAndReferenceVersion
        {
            get
            {
                if (compareInstalledVersionAndReferenceVersion == null)
                {
                    // Compares the referenced file with the installed library at the install path
                    // combined with the project's JustMockLibFileName; the result decides the icon
                    // chosen in InitializeIcons.
                    compareInstalledVersionAndReferenceVersion =
                        Core.AddUpdateReferenceHelper.GetReferenceInstalledVersionComparison(Path,
                                                                                        System.IO.Path.Combine(
                                                                                            JustMockPackageImplementation
                                                                                                .JustMockInstallPath.Value,
                                                                                            projectDescription.JustMockLibFileName));
                }

                return compareInstalledVersionAndReferenceVersion.Value;
            }
        }

        public string VersionString
        {
            get
            {
                return IsReferenceCommercialVersion ? "JustMock Full" : "JustMock Lite";
            }
        }

        #region Implementation of IEquatable<JustMockReferenceInfo>

        public bool Equals(JustMockReferenceInfo other)
        {
            // Two rows are equal when they point at the same reference path; a null path equals
            // only another null path.
            return object.Equals(Path, other.Path);
        }

        #endregion

        public override int GetHashCode()
        {
            // The constant keeps instances that are equal by Path hashing alike, as Equals
            // requires.
            return 0;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
