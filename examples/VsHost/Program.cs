extern alias async;

// The IDE's part, and no more: builds the stand-in IDE objects from the arguments and calls the
// parts as the IDE would.
using System;
using System.Collections.Generic;
using System.Linq;

namespace VsHost
{
    public static class Program
    {
        /// <summary>
        /// Exit codes: 0 done, 1 command disabled or wizard cancelled, 2 usage or unknown command.
        /// </summary>
        public static int Main(string[] args)
        {
            // A verb without its argument fails its when clause and falls to the usage text, as do
            // no arguments at all.
            switch (args.FirstOrDefault())
            {
                case "wizard" when args.Length >= 2:
                    return RunWizard(args[1], args.Skip(2));
                case "codefix" when args.Length >= 2:
                    foreach (var fix in CodeFixes.Run(System.IO.File.ReadAllText(args[1])))
                        Console.WriteLine($"{fix[0]} at '{fix[1]}': {fix[2]}\n{fix[3]}\n");
                    return 0;
                case "command" when args.Length >= 2:
                    return RunCommand(args[1], args.Length > 2 ? args[2] : "16.0");
                default:
                    Console.WriteLine("usage: VsHost wizard <version> [$name$=value ...]");
                    Console.WriteLine("       VsHost command <name or id> [version]");
                    Console.WriteLine("       VsHost codefix <file.cs>");
                    return 2;
            }
        }

        /// <summary>
        /// Starts the package implementation for an IDE of the given version, prints each
        /// command's state and runs the named command if it is enabled.
        /// </summary>
        private static int RunCommand(string nameOrId, string version)
        {
            var ide = new Ide(version);
            ide.Start();
            Console.WriteLine($"started {ide.Implementation.GetType().Assembly.GetName().Name}; JUSTMOCK_INSTANCE={Environment.GetEnvironmentVariable("JUSTMOCK_INSTANCE")}");

            // 0 means no match, so a command with id 0 could not be chosen.
            int id = 0;
            if (ide.InitializeStoppedAtWpf)
                Console.WriteLine("Initialize stopped at WPF (no WPF under Mono); commands made one by one");
            // Every command is asked for, and so made under Mono, before the named one is looked
            // up. A name matches by field name, by hex as printed with case ignored, or by
            // decimal, e.g. 0x0301 or 769.
            foreach (var command in Ide.CommandIds)
            {
                var menuCommand = ide.Command(command.Value);
                Console.WriteLine($"  {command.Key} (0x{command.Value:X4}): {(menuCommand == null ? "needs WPF" : menuCommand.Enabled ? "enabled" : "disabled")}");
                if (command.Key == nameOrId || $"0x{command.Value:X4}".Equals(nameOrId, StringComparison.OrdinalIgnoreCase) || command.Value.ToString() == nameOrId)
                    id = command.Value;
            }

            if (id == 0)
            {
                Console.WriteLine($"no command {nameOrId}");
                return 2;
            }
            // A null here means the command needed WPF, and it is reported as disabled.
            var run = ide.Command(id);
            if (run == null || !run.Enabled)
            {
                Console.WriteLine($"{nameOrId} is disabled");
                return 1;
            }
            Console.WriteLine($"running {nameOrId}");
            run.Invoke();
            Console.WriteLine($"analytics tracker: {(Telerik.JustMock.Analytics.AnalyticsTracker.Current.IsEnabled ? "on" : "off")}");
            return 0;
        }

        /// <summary>
        /// Runs a template wizard for an IDE of the given version with the replacements that a
        /// template passes, and prints what it asked of the solution.
        /// </summary>
        private static int RunWizard(string version, IEnumerable<string> replacementArgs)
        {
            // Defaults a template passes; each "key=value" argument overrides or adds one. The
            // split stops at the first '=', so a value may contain '='. An argument without '='
            // throws IndexOutOfRangeException.
            var replacements = new Dictionary<string, string>
            {
                { "$VS2010Template$", "JustMockTest2010.vstemplate" },
                { "$VS2012Template$", "JustMockTest2012.vstemplate" },
                { "$VS2013Template$", "JustMockTest2013.vstemplate" },
                { "$VS2015Template$", "JustMockTest2015.vstemplate" },
                { "$VS2017Template$", "JustMockTest2017.vstemplate" },
                { "$VS2019Template$", "JustMockTest2019.vstemplate" },
                { "$VSNetCoreTemplate$", "JustMockTestNetCore.vstemplate" },
                { "$targetframeworkversion$", "4.8" },
                { "$Language$", "CSharp" },
                { "$safeprojectname$", "JustMockTestProject" },
                { "$destinationdirectory$", "JustMockTestProject" },
            };
            foreach (var pair in replacementArgs.Select(a => a.Split(new[] { '=' }, 2)))
                replacements[pair[0]] = pair[1];

            var wizard = new Telerik.JustMock.VS.VSTemplateWizard.EntryPointTemplateWizard();
            // Each wizard gets the Solution2 type of its own build: 003's embedded copy here, the
            // referenced type for the async one.
            var cancelled = RunWizard(version, replacements, wizard.GetType().Assembly.GetType("EnvDTE80.Solution2"),
                (dte, runKind) => wizard.RunStarted(dte, replacements, Microsoft.VisualStudio.TemplateWizard.WizardRunKind.AsMultiProject, new object[0]),
                wizard.RunFinished, wizard.GetType().FullName);
            // The async package's wizard (004), for the IDE versions it supports.
            var asyncWizard = new async::Telerik.JustMock.VS.Async.VSTemplateWizard.EntryPointTemplateWizard();
            // With &=, the exit code is 1 only when both wizards cancelled.
            cancelled &= RunWizard(version, replacements, typeof(EnvDTE80.Solution2),
                (dte, runKind) => asyncWizard.RunStarted(dte, replacements, async::Microsoft.VisualStudio.TemplateWizard.WizardRunKind.AsMultiProject, new object[0]),
                asyncWizard.RunFinished, asyncWizard.GetType().FullName);
            return cancelled ? 1 : 0;
        }

        /// <summary>
        /// RunStarted with a stand-in DTE of the version, then RunFinished; prints what the wizard
        /// asked of the solution. Returns whether the wizard cancelled.
        /// </summary>
        private static bool RunWizard(string version, Dictionary<string, string> replacements, Type solution2, Action<EnvDTE.DTE, int> runStarted, Action runFinished, string name)
        {
            var dte = Ide.WizardDte(version, solution2, a => Console.WriteLine($"AddFromTemplate: template {a[0]}, destination {a[1]}, project {a[2]}"));

            Console.WriteLine($"{name}: RunStarted for version {version}");
            // Matched by name because each wizard throws the WizardCancelledException of its own
            // compiled copy, two distinct types. Other exceptions propagate and skip RunFinished.
            try
            {
                // The runKind passed here is ignored; both callers pass AsMultiProject themselves.
                runStarted(dte, 0);
            }
            catch (Exception e) when (e.GetType().Name == "WizardCancelledException")
            {
                Console.WriteLine("the wizard cancelled the run");
                return true;
            }
            runFinished();
            Console.WriteLine("RunFinished");
            return false;
        }
    }
}
