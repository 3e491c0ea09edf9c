using System.Windows;

namespace Telerik.JustMock.VS.Dialogs
{
    /// <summary>
    /// Interaction logic for UpdateReferenceView.xaml
    /// </summary>
    public partial class UpdateReferenceView : Window
	{
        /// <summary>
        /// This view has no logic of its own. UpdateReferencePresenter sets its DataContext and
        /// owner.
        /// </summary>
        public UpdateReferenceView()
        {
            this.InitializeComponent();
        }
	}
}
