namespace Telerik.JustMock.VS.Async
{
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;
    using System;
    using System.ComponentModel.Design;
    using System.Threading.Tasks;
    using Task = System.Threading.Tasks.Task;

    /// <summary>
    /// Command handler
    /// </summary>
    internal sealed class MockDebugWindowCommand
    {
        /// <summary>
        /// Command ID.
        /// </summary>
        public const int CommandId = 4161;

        /// <summary>
        /// Command menu group (command set GUID).
        /// </summary>
        public static readonly Guid CommandSet = new Guid("57262370-9594-49f1-9119-36c4f9984206");

        /// <summary>
        /// VS Package that provides this command, not null.
        /// </summary>
        private readonly AsyncPackage package;

        /// <summary>
        /// Initializes a new instance of the <see cref="MockDebugWindowCommand"/> class.
        /// Adds our command handlers for menu (commands must exist in the command table file)
        /// </summary>
        /// <param name="package">Owner package, not null.</param>
        /// <param name="commandService">Command service to add command to, not null.</param>
        private MockDebugWindowCommand(AsyncPackage package, OleMenuCommandService commandService)
        {
            // Both arguments are checked before anything is registered, so a failed construction
            // leaves no command behind.
            this.package = package ?? throw new ArgumentNullException(nameof(package));
            commandService = commandService ?? throw new ArgumentNullException(nameof(commandService));

            // The set and ID must match an entry in the command table, or the menu item never
            // reaches Execute.
            CommandID menuCommandID = new CommandID(CommandSet, (int)CommandId);
            MenuCommand menuItem = new MenuCommand(this.Execute, menuCommandID);
            commandService.AddCommand(menuItem);
        }

        /// <summary>
        /// Gets the instance of the command.
        /// </summary>
        public static MockDebugWindowCommand Instance
        {
            get;
            private set;
        }


        /// <summary>
        /// Initializes the singleton instance of the command.
        /// </summary>
        /// <param name="package">Owner package, not null.</param>
        public static async Task InitializeAsync(AsyncPackage package)
        {
            // Switch to the main thread - the call to AddCommand in MockDebugWindowCommand's constructor requires
            // the UI thread.
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync(package.DisposalToken);

            // The cast uses 'as', so a service of another type gives null and the constructor
            // throws ArgumentNullException.
            OleMenuCommandService commandService = await package.GetServiceAsync((typeof(IMenuCommandService))) as OleMenuCommandService;
            // Instance is assigned only after the command has been added to the service.
            Instance = new MockDebugWindowCommand(package, commandService);
        }

        /// <summary>
        /// This function is the callback used to execute the command when the menu item is clicked.
        /// See the constructor to see how the menu item is associated with this function using
        /// OleMenuCommandService service and MenuCommand class.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event args.</param>
        private void Execute(object sender, EventArgs e)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            // Passing true creates the window on first use; ID 0 means every click reuses the same
            // single instance.
            ToolWindowPane window = this.package.FindToolWindow(typeof(MockDebugWindow), 0, true);
            if ((null == window) || (null == window.Frame))
            {
                throw new NotSupportedException("Cannot create tool window");
            }

            var debugWindowProperties = (IVsWindowFrame)window.Frame;
            // This is the same GUID as the MockDebugWindow class attribute; keep the two
            // identical.
            debugWindowProperties.SetProperty((int)__VSFPROPID.VSFPROPID_CmdUIGuid, "1464bd7b-0a78-4199-951d-f78768b21fda");
            // Show returns an HRESULT; a failure code becomes an exception here.
            Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(debugWindowProperties.Show());
        }
    }
}
