using System;
using System.Windows;
using System.Windows.Interop;

namespace Telerik.JustMock.AddIn.Dialogs
{
    /// <summary>
    /// A control that is shown in a window and closes it.
    /// </summary>
    public interface IHostedControl
    {
        Window Window { get; set; }
    }

    /// <summary>
    /// A window owned by the IDE's main window that shows a new T.
    /// </summary>
    public class WpfHostWindow<T> : Window where T : UIElement, IHostedControl, new()
    {
        public WpfHostWindow(IntPtr ownerHandle)
        {
            new WindowInteropHelper(this).Owner = ownerHandle;
            this.SizeToContent = SizeToContent.WidthAndHeight;
            this.View = new T();
            this.View.Window = this;
            this.Content = this.View;
        }

        public T View { get; private set; }
    }
}
