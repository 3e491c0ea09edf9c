using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telerik.JustMock.AddIn.Dialogs
{
    /// <summary>
    /// A title, a line of text and a Close button in a frame of its own, for a host window that
    /// has none.
    /// </summary>
    public abstract class FramedHostedControl : UserControl, IHostedControl
    {
        protected FramedHostedControl(string title, double titleSize, string text)
        {
            var closeButton = new Button { Content = "Close", HorizontalAlignment = HorizontalAlignment.Right, Padding = new Thickness(16, 2, 16, 2) };
            closeButton.Click += (sender, e) => this.Window.Close();

            var panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(new TextBlock { Text = title, FontSize = titleSize, FontWeight = FontWeights.Bold });
            panel.Children.Add(new TextBlock { Text = text, Margin = new Thickness(0, 4, 0, 12) });
            panel.Children.Add(closeButton);

            this.Content = new Border { Background = Brushes.White, BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Child = panel };
        }

        public Window Window { get; set; }
    }
}
