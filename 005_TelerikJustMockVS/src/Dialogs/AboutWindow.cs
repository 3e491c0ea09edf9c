using System.Reflection;

namespace Telerik.JustMock.AddIn.Dialogs
{
    /// <summary>
    /// The product's name and version.
    /// </summary>
    public class AboutWindow : FramedHostedControl
    {
        public AboutWindow()
            : base("Telerik JustMock", 18, "Version " + Assembly.GetExecutingAssembly().GetName().Version)
        {
        }
    }
}
