/*
 * Groups a named set of chained profiler entries and exposes their combined link state as a
 * tri-state value for binding. Reading ProductLinked aggregates each profiler's IsLinked and
 * IsInstalled flags, while writing it pushes one value down to them, sets ProductLinkModified when
 * any flag changed, and raises PropertyChanged.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;

namespace Telerik.JustMock.Configuration
{
    class Product : INotifyPropertyChanged
    {
        bool productLinkModified = false;

        internal Product(string name, IEnumerable<ChainedProfilerElement> profilers)
        {
            Name = name;
            Profilers = profilers;
        }

        public string Name { get; private set; }

        public IEnumerable<ChainedProfilerElement> Profilers { get; private set; }

        public bool? ProductLinked
        {
            get
            {
                // Profilers that are not installed count as checked, so they never prevent a true
                // result.
                var allChecked = Profilers.All(p => p.IsLinked || !p.IsInstalled);
                var noneChecked = !Profilers.Any(p => p.IsLinked);

                // Tested before allChecked, so an empty list or one with nothing linked yields
                // false, not true.
                if (noneChecked) return false;
                if (allChecked) return true;
                // Null means only some installed profilers are linked.
                return null;
            }

            set
            {
                var modified = false;
                foreach (var p in this.Profilers)
                {
                    // Linking skips uninstalled profilers, while assigning false unlinks every
                    // one.
                    if (!p.IsInstalled && value != false)
                        continue;

                    if (p.IsLinked != value)
                        modified = true;

                    p.IsLinked = value.Value;
                }

                // The flag is only ever raised here, never cleared.
                if (modified)
                    ProductLinkModified = true;

                RaisePropertyChanged();
            }
        }

        public bool ProductLinkModified
        {
            get { return productLinkModified; }
            set {
                productLinkModified = value;

                RaisePropertyChanged();
            }
        }

        public bool ProductInstalled
        {
            get
            {
                return Profilers.Any(p => p.IsInstalled);
            }
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// CallerMemberName supplies the calling property's name, such as "ProductLinked".
        /// </summary>
        protected void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            // Copying to a local keeps the null check and the call on the same delegate.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
