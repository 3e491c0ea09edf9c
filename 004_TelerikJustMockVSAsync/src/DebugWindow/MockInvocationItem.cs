/*
 * Wraps an Invocation as a details item kept in the inherited Value, and raises PropertyChanged
 * when its pristine flag changes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Telerik.JustMock.DebugWindow.Service.Model;

namespace Telerik.JustMock.VS.Async.DebugWindow
{
    public class MockInvocationItem : DetailsItem, INotifyPropertyChanged
    {
        private bool isPristine;
        public event PropertyChangedEventHandler PropertyChanged;

        public Invocation Invocation
        {
            get { return this.GetValueAs<Invocation>(); }
            set { this.Value = value; }
        }

        public bool IsPristine
        {
            get { return this.isPristine; }
            set
            {
                // Notifies only on a real change, so assigning the current value again raises
                // nothing.
                if (this.isPristine != value)
                {
                    this.isPristine = value;
                    // A null name tells listeners that every property may have changed, not just
                    // IsPristine.
                    this.OnPropertyChanged(null);
                }
            }
        }

        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
