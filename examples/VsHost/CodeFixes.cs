// The IDE's part for the code fixes (001): compiles a C# file, runs the analyzers, asks each fix
// provider for its actions on each diagnostic and reads the text of each action's preview.
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CodeActions;
using Microsoft.CodeAnalysis.CodeFixes;
using Microsoft.CodeAnalysis.Diagnostics;

namespace VsHost
{
    public static class CodeFixes
    {
        /// <summary>
        /// The title and preview text of every action offered on the code, with the diagnostic's
        /// id and the code it marks.
        /// </summary>
        public static List<string[]> Run(string code)
        {
            var types = LoadableTypes(typeof(Telerik.JustMock.CodeFixes.CreateClassMockCodeFixProvider).Assembly);
            var analyzers = types.Where(t => !t.IsAbstract && typeof(DiagnosticAnalyzer).IsAssignableFrom(t))
                .Select(t => (DiagnosticAnalyzer)Activator.CreateInstance(t)).ToImmutableArray();
            var providers = types.Where(t => !t.IsAbstract && typeof(CodeFixProvider).IsAssignableFrom(t))
                .Select(t => (CodeFixProvider)Activator.CreateInstance(t)).ToList();

            var workspace = new AdhocWorkspace();
            var project = workspace.AddProject("Code", LanguageNames.CSharp)
                .AddMetadataReference(MetadataReference.CreateFromFile(typeof(object).Assembly.Location));
            var document = project.AddDocument("Code.cs", code);
            var compilation = document.Project.GetCompilationAsync().Result;
            var diagnostics = compilation.WithAnalyzers(analyzers).GetAnalyzerDiagnosticsAsync().Result;

            var result = new List<string[]>();
            foreach (var diagnostic in diagnostics.OrderBy(d => d.Location.SourceSpan.Start))
            {
                foreach (var provider in providers.Where(p => p.FixableDiagnosticIds.Contains(diagnostic.Id)))
                {
                    var actions = new List<CodeAction>();
                    var context = new CodeFixContext(document, diagnostic, (action, _) => actions.Add(action), CancellationToken.None);
                    provider.RegisterCodeFixesAsync(context).Wait();
                    foreach (var action in actions)
                    {
                        foreach (var operation in action.GetPreviewOperationsAsync(CancellationToken.None).Result)
                        {
                            // The preview control is WPF; the text it would show is read instead.
                            var text = (string)operation.GetType().GetField("codeText", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(operation);
                            result.Add(new[] { diagnostic.Id, code.Substring(diagnostic.Location.SourceSpan.Start, diagnostic.Location.SourceSpan.Length), action.Title, text });
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Mono has no WPF, so the preview control's type does not load.
        /// </summary>
        private static Type[] LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }
    }
}
