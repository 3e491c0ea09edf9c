using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telerik.JustMock.AddIn.Dialogs
{
    /// <summary>
    /// The product's name and version. The host window has no frame, so this draws its own.
    /// </summary>
    public class AboutWindow : UserControl, IHostedControl
    {
        public AboutWindow()
        {
            var closeButton = new Button { Content = "Close", HorizontalAlignment = HorizontalAlignment.Right, Padding = new Thickness(16, 2, 16, 2) };
            closeButton.Click += (sender, e) => this.Window.Close();

            var panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(new TextBlock { Text = "Telerik JustMock", FontSize = 18, FontWeight = FontWeights.Bold });
            panel.Children.Add(new TextBlock { Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version, Margin = new Thickness(0, 4, 0, 12) });
            panel.Children.Add(closeButton);

            this.Content = new Border { Background = Brushes.White, BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Child = panel };
        }

        public Window Window { get; set; }
    }
}
