namespace Telerik.JustMock.VS.Async
{
    using System;
    using System.Runtime.InteropServices;
    using Microsoft.VisualStudio.Shell;
    using Telerik.JustMock.VS.Async.DebugWindow;

    /// <summary>
    /// This class implements the tool window exposed by this package and hosts a user control.
    ///
    /// In Visual Studio tool windows are composed of a frame (implemented by the shell) and a pane, 
    /// usually implemented by the package implementer.
    ///
    /// This class derives from the ToolWindowPane class provided from the MPF in order to use its
    /// implementation of the IVsWindowPane interface.
    /// </summary>
    [Guid("1464bd7b-0a78-4199-951d-f78768b21fda")]
    public class MockDebugWindow : ToolWindowPane, IMockDebugWindowContainer
    {
        /// <summary>
        /// Gives callers access to the hosted implementation through IMockDebugWindowContainer.
        /// </summary>
        public IMockDebugWindow Impl => mockDebugWindow;

        private readonly IMockDebugWindow mockDebugWindow = new MockDebugWindowImpl();

        /// <summary>
        /// Initializes a new instance of the <see cref="MockDebugWindow"/> class.
        /// </summary>
        public MockDebugWindow() : base(null)
        {
            this.Caption = "JustMock Debug Window";
            // Field initializers run before the constructor body, so the implementation already
            // exists when its content is taken here.
            this.Content = mockDebugWindow.Content;

            // The wait pane is shown from construction, and nothing in this class hides it.
            this.ShowWaitPane(true, "Connecting to service, please wait...");
        }
    }
}
