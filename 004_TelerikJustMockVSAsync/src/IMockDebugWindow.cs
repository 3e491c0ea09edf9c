namespace Telerik.JustMock.VS.Async
{
    /// <summary>
    /// The debug window's content and its wait pane.
    /// </summary>
    public interface IMockDebugWindow
    {
        object Content { get; }

        void ShowWaitPane(bool show, string message);
    }

    /// <summary>
    /// A tool window that shows an IMockDebugWindow.
    /// </summary>
    public interface IMockDebugWindowContainer
    {
        IMockDebugWindow Impl { get; }
    }

    public static class MockDebugWindowContainerExtensions
    {
        public static void ShowWaitPane(this IMockDebugWindowContainer container, bool show, string message)
        {
            container.Impl.ShowWaitPane(show, message);
        }
    }
}
