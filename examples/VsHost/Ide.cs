// The IDE's part for the package implementation (005): the stand-in IDE objects, the
// implementation created as DynamicActivator creates it, Initialize with a command service, and
// the IDE's calls into it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Telerik.JustMock.VS;
using VisualStudio.StandIn;

namespace VsHost
{
    public class Ide
    {
        public const int S_OK = 0;

        /// <summary>The members of the stand-in objects, to be changed before Start.</summary>
        public readonly Dictionary<string, object> Dte, Solution, DteEvents, Shell;

        public readonly List<object> Projects = new List<object>();

        public Ide(string version)
        {
            this.DteEvents = new Dictionary<string, object>();
            this.Shell = new Dictionary<string, object>
            {
                { "AdviseShellPropertyChanges", Call(a => { this.ShellPropertyEvents = (IVsShellPropertyEvents)a[0]; a[1] = 1u; return S_OK; }) },
            };
            this.Solution = new Dictionary<string, object>
            {
                { "FullName", "/tmp/VsHostSolution/VsHostSolution.sln" },
                { "Projects", StandIn.Create<EnvDTE.Projects>(new Dictionary<string, object>
                    {
                        { "Count", Call(a => this.Projects.Count) },
                        { "GetEnumerator", Call(a => this.Projects.GetEnumerator()) },
                    })
                },
            };
            this.Dte = new Dictionary<string, object>
            {
                { "Version", version },
                { "MainWindow", StandIn.Create<EnvDTE.Window>(new Dictionary<string, object> { { "HWnd", IntPtr.Zero } }) },
                { "Events", StandIn.Create<EnvDTE.Events>(new Dictionary<string, object>
                    { { "DTEEvents", StandIn.Create<EnvDTE.DTEEvents>(this.DteEvents) } })
                },
                { "Solution", StandIn.Create<EnvDTE.Solution>(this.Solution, Embedded003("EnvDTE80.Solution2")) },
                { "AddIns", StandIn.Create<EnvDTE.AddIns>(new Dictionary<string, object>
                    { { "GetEnumerator", Call(a => new ArrayList().GetEnumerator()) } })
                },
            };
        }

        public IVsShellPropertyEvents ShellPropertyEvents { get; private set; }

        public IVsPersistSolutionOpts Implementation { get; private set; }

        public OleMenuCommandService Commands { get; private set; }

        public EnvDTE80.DTE2 DteObject { get; private set; }

        public static Func<object[], object> Call(Func<object[], object> call)
        {
            return call;
        }

        /// <summary>
        /// The DTE a template wizard gets: its version, and a solution (also of the given Solution2
        /// type) whose templates are "language/name" and whose AddFromTemplate is handed on.
        /// </summary>
        public static EnvDTE.DTE WizardDte(string version, Type solution2, Action<object[]> addFromTemplate)
        {
            var solution = StandIn.Create<EnvDTE.Solution>(new Dictionary<string, object>
            {
                { "GetProjectTemplate", Call(a => $"{a[1]}/{a[0]}") },
                { "AddFromTemplate", Call(a => { addFromTemplate(a); return null; }) },
            }, solution2);
            return StandIn.Create<EnvDTE.DTE>(new Dictionary<string, object> { { "Version", version }, { "Solution", solution } });
        }

        public static Type Embedded003(string name)
        {
            return typeof(DynamicActivator).Assembly.GetType(name, true);
        }

        /// <summary>
        /// The command ids by name, from the package's command table.
        /// </summary>
        public static Dictionary<string, int> CommandIds
        {
            get
            {
                return typeof(GuidList).Assembly.GetType("Telerik.JustMock.VS.PkgCmdIDList")
                    .GetFields().ToDictionary(f => f.Name, f => (int)f.GetValue(null));
            }
        }

        /// <summary>
        /// Creates the implementation as the package does and initializes it.
        /// </summary>
        public void Start()
        {
            this.DteObject = StandIn.Create<EnvDTE80.DTE2>(this.Dte, typeof(Microsoft.VisualStudio.OLE.Interop.IServiceProvider));
            // As DynamicActivator.CreatePackageImplementation does; that method takes 003's own
            // DTE2, which a stand-in can't implement beside the served one.
            var assemblyName = this.DteObject.Version == "15.0" ? "Telerik.JustMock.VS2017.Implementation" : "Telerik.JustMock.VS.Implementation";
            var implementation = DynamicActivator.CreateInstance<IJustMockPackageImplementation>(assemblyName, "Telerik.JustMock.VS.JustMockPackageImplementation", this.DteObject, null);
            this.Implementation = implementation;

            this.Commands = new OleMenuCommandService(new System.ComponentModel.Design.ServiceContainer());
            try
            {
                implementation.Initialize(StandIn.Create<IVsShell>(this.Shell), this.Commands);
            }
            catch (System.IO.FileNotFoundException e) when (e.FileName.StartsWith("PresentationFramework"))
            {
                // Under Mono the command list can't be made: AddJustMockReferencesCommand
                // implements an interface nested in a WPF control. The commands are then made one
                // by one, as VSCommandsService.CreateCommands makes them.
                this.InitializeStoppedAtWpf = true;
            }
        }

        /// <summary>
        /// Initialize stopped where Mono has no WPF.
        /// </summary>
        public bool InitializeStoppedAtWpf { get; private set; }

        /// <summary>
        /// The command classes of VSCommandsService.CreateCommands, by command id.
        /// </summary>
        public static readonly Dictionary<int, string> CommandClasses = new Dictionary<int, string>
        {
            { 0x0301, "EnableJustMockCommand" }, { 0x0302, "DisableJustMockCommand" },
            { 0x0303, "ShowOptionDialogCommand" }, { 0x0304, "ShowDocumentationCommand" },
            { 0x0305, "ShowAboutDialogCommand" }, { 0x0306, "ShowSuggestAFeatureCommand" },
            { 0x0307, "CheckForUpdatesCommand" }, { 0x0308, "ReportIssueCommand" },
            { 0x0309, "ShowAnalyticsCommand" }, { 0x0310, "AddJustMockReferencesCommand" },
            { 0x0311, "UpdateReferencesCommand" },
        };

        /// <summary>
        /// Makes one command as CreateCommands does and attaches it to the command service.
        /// </summary>
        public object AttachCommand(int id)
        {
            var type = this.Implementation.GetType().Assembly.GetType("Telerik.JustMock.VS.Commands." + CommandClasses[id], true);
            var command = Activator.CreateInstance(type, this.Implementation, this.DteObject, new CommandID(GuidList.guidTelerik_JustMock_VSCmdSet, id));
            type.GetMethod("AttachCommand").Invoke(command, new object[] { this.Commands });
            return command;
        }

        public MenuCommand Command(int id)
        {
            var commandId = new CommandID(GuidList.guidTelerik_JustMock_VSCmdSet, id);
            if (this.InitializeStoppedAtWpf && this.Commands.FindCommand(commandId) == null && id != 0x0310)
                this.AttachCommand(id);
            return this.Commands.FindCommand(commandId);
        }

        /// <summary>
        /// The IDE's shutdown: raises OnBeginShutdown to whoever subscribed.
        /// </summary>
        public void Shutdown()
        {
            ((EnvDTE._dispDTEEvents_OnBeginShutdownEventHandler)this.DteEvents["add_OnBeginShutdown"])();
        }
    }
}
