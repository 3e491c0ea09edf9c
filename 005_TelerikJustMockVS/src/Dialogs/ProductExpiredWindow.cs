namespace Telerik.JustMock.AddIn.Dialogs
{
    /// <summary>
    /// The notice that the trial has expired.
    /// </summary>
    public class ProductExpiredWindow : FramedHostedControl
    {
        public ProductExpiredWindow()
            : base("Your JustMock trial has expired.", 16, "The mocking engine stays disabled until the product is licensed.")
        {
        }
    }
}
