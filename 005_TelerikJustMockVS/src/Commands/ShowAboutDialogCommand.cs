/*
 * Shows the About window as a modal dialog owned by the Visual Studio main window. The window is
 * borderless and transparent so that its content draws its own shape.
 */
using System;
using System.ComponentModel.Design;
using System.Windows.Media;
using EnvDTE80;
using Telerik.JustMock.AddIn;
using Telerik.JustMock.AddIn.Dialogs;

namespace Telerik.JustMock.VS.Commands
{
    public class ShowAboutDialogCommand : JustMockCommand
    {
        public ShowAboutDialogCommand(IStateAddIn stateAddIn, DTE2 application, CommandID commandId)
            : base(stateAddIn , application , commandId)
        {
        }

        protected override void OnExecute()
        {
            // In WPF, AllowsTransparency requires WindowStyle.None. The transparent background
            // then lets the hosted control define the visible area.
            var window = new WpfHostWindow<AboutWindow>((IntPtr)Application.MainWindow.HWnd)
            {
                WindowStyle = System.Windows.WindowStyle.None,
                AllowsTransparency = true
            };
            window.Background = System.Windows.Media.Brushes.Transparent;

            window.ShowDialog();
        }
    }
}
