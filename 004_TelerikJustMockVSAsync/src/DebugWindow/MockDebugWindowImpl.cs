namespace Telerik.JustMock.VS.Async.DebugWindow
{
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Telerik.JustMock.AddIn.VSIntegration;
    using Telerik.JustMock.VS.Async.Helpers;

    /// <summary>
    /// The debug window's content: the mock invocations, the details of the selected one, and a
    /// wait pane over both. On creation it reserves this instance's block of service ports.
    /// </summary>
    public class MockDebugWindowImpl : IMockDebugWindow
    {
        private readonly Grid content = new Grid();
        private readonly Border waitPane;
        private readonly TextBlock waitMessage = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };

        public MockDebugWindowImpl()
        {
            // Runs before the UI is built. Writing this instance's ports into its own registry key
            // lets other instances see them as taken.
            RegistryHelper.DebugWindowServices = DebugWindowServicesHelper.GetNextServicesString();

            // Invocations is set by its initializer, which runs before this constructor body, so
            // it is never null here.
            var invocations = new ListBox { ItemsSource = this.Invocations, DisplayMemberPath = nameof(DetailsItem.Title) };
            var details = new ContentControl();
            // Shows the selected invocation. With no selection, the area is empty.
            details.SetBinding(ContentControl.ContentProperty, new System.Windows.Data.Binding(nameof(ListBox.SelectedItem)) { Source = invocations });
            this.content.RowDefinitions.Add(new RowDefinition());
            // Row 0 takes the remaining height; row 1 sizes to the details.
            this.content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Grid.SetRow(details, 1);
            this.content.Children.Add(invocations);
            this.content.Children.Add(details);

            // Added last so it draws above both rows. The white background hides them while the
            // pane is shown.
            this.waitPane = new Border { Background = Brushes.White, Child = this.waitMessage, Visibility = Visibility.Collapsed };
            Grid.SetRowSpan(this.waitPane, 2);
            this.content.Children.Add(this.waitPane);
        }

        public ObservableCollection<MockInvocationItem> Invocations { get; } = new ObservableCollection<MockInvocationItem>();

        public object Content => this.content;

        public void ShowWaitPane(bool show, string message)
        {
            // The message is set even when hiding, so it is current on the next show.
            this.waitMessage.Text = message;
            this.waitPane.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
