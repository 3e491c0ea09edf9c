using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CodeActions;
using Microsoft.CodeAnalysis.CodeFixes;
using Microsoft.Win32;
using Telerik.JustMock.CodeFixes;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Analyzer, fix provider, action and preview operation, as the IDE calls them (the example's
    /// codefix verb).
    /// </summary>
    [Collection("Registry")]
    public class CodeFixTests
    {
        /// <summary>
        /// Covers class declarations (one generic), instance and static calls, property reads and
        /// writes, a chain, a receiverless property and a generic method over U.
        /// </summary>
        private const string Code = @"
class Foo
{
    public Foo Child { get; set; }
    public int P { get; set; }
    public int Count { get; set; }
    public int Bar(int x) { return x; }
    public static void S() { }
    public T Get<T>() { return default(T); }
    int field;

    void M<U>()
    {
        Bar(1);
        Foo.S();
        var v = this.P;
        this.P = 5;
        this.Child.P = 6;
        Count = 2;
        var c = Count;
        Get<U>();
    }
}

class Repo<T> { }
";

        /// <summary>
        /// Each entry is id, marked text, title and code text, in that order.
        /// </summary>
        private static readonly List<string[]> Fixes = VsHost.CodeFixes.Run(Code);

        private static string TextAt(string id, string marked)
        {
            // Single throws unless exactly one fix has this id and marked text.
            return Fixes.Single(f => f[0] == id && f[1] == marked)[3];
        }

        [Fact]
        public void ClassDeclarationsGiveCreateStatements()
        {
            Assert.Equal("var mockFoo = Mock.Create<Foo>();", TextAt("JMC001", "Foo"));
            Assert.Equal(
                "// This statement requires attention:\r\n// - contains generic parameters that need to be bound to actual types\r\nvar mockRepo = Mock.Create<Repo<T>>();",
                TextAt("JMC001", "Repo"));
            // Create and arrange fixes share the title.
            Assert.All(Fixes, f => Assert.Equal("Create mock", f[2]));
        }

        [Fact]
        public void MethodCallsArrangeOnTheAssumedInstanceOrTheTypeName()
        {
            Assert.Equal(
                "// This statement requires attention:\r\n// - assumes existence of mock instance 'mockFoo' created with Mock.Create\r\nMock.Arrange(() => mockFoo.Bar(1));",
                TextAt("JMA001", "Bar(1)"));
            // A static call is arranged on the type name and needs no attention comment.
            Assert.Equal("Mock.Arrange(() => Foo.S());", TextAt("JMA001", "Foo.S()"));
        }

        /// <summary>The statements offered for members, without their comment lines.</summary>
        private static IEnumerable<string> MemberStatements
        {
            // Comment lines end in "\r\n", so the statement is what follows the last '\n'.
            get { return Fixes.Where(f => f[0] == "JMA001").Select(f => f[3].Split('\n').Last()); }
        }

        [Fact]
        public void PropertyReadsArrangeAndAssignmentsArrangeSetWithTheValue()
        {
            Assert.Contains("Mock.Arrange(() => mockFoo.P);", MemberStatements);
            Assert.Contains("Mock.ArrangeSet(() => mockFoo.P = 5);", MemberStatements);
        }

        [Fact]
        public void PropertiesNamedWithoutReceiverAreMarkedOnceEach()
        {
            const string Comment = "// This statement requires attention:\r\n// - assumes existence of mock instance 'mockFoo' created with Mock.Create\r\n";
            // The write is offered before the read, and each carries the comment once.
            Assert.Equal(
                new[] { Comment + "Mock.ArrangeSet(() => mockFoo.Count = 2);", Comment + "Mock.Arrange(() => mockFoo.Count);" },
                Fixes.Where(f => f[1] == "Count").Select(f => f[3]));
            Assert.Equal(MemberStatements.Distinct(), MemberStatements);
        }

        [Fact]
        public void ChainsClimbToTheOutermostAccess()
        {
            // The whole chain is arranged, not just Child.
            Assert.Contains("Mock.ArrangeSet(() => mockFoo.Child.P = 6);", MemberStatements);
        }

        [Fact]
        public void GenericMethodWithUnboundTypeParametersGetsTheGenericComment()
        {
            Assert.Contains(
                "// This statement requires attention:\r\n// - assumes existence of mock instance 'mockFoo' created with Mock.Create\r\n// - contains generic parameters that need to be bound to actual types\r\nMock.Arrange(() => mockFoo.Get<U>());",
                Fixes.Select(f => f[3]));
        }

        [Fact]
        public void SymbolThatIsNeitherMethodNorPropertyGivesEmptyText()
        {
            // A separate workspace with only the core library referenced; the diagnostic is placed
            // by hand.
            var document = new AdhocWorkspace().AddProject("Code", LanguageNames.CSharp)
                .AddMetadataReference(MetadataReference.CreateFromFile(typeof(object).Assembly.Location))
                .AddDocument("Code.cs", "class Foo { int field; int M() { return this.field; } }");
            // LastIndexOf picks the read inside M, not the declaration; 5 is the length of
            // "field".
            var start = document.GetTextAsync().Result.ToString().LastIndexOf("field");
            var location = Location.Create(document.GetSyntaxTreeAsync().Result, new Microsoft.CodeAnalysis.Text.TextSpan(start, 5));
            var diagnostic = Diagnostic.Create(Telerik.JustMock.Analyzers.CreateMethodMockArrangementAnalyzer.Descriptor, location);
            var actions = new List<CodeAction>();

            new CreateMethodMockArrangementFixProvider().RegisterCodeFixesAsync(new CodeFixContext(document, diagnostic, (a, _) => actions.Add(a), CancellationToken.None)).Wait();
            var operation = actions.Single().GetPreviewOperationsAsync(CancellationToken.None).Result.Single();

            // codeText is private, so it is read by reflection.
            Assert.Equal("", operation.GetType().GetField("codeText", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(operation));
        }

        [Fact]
        public void NoDiagnosticsWhenMockGenerationRulesAreOff()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(RegistryHelperTests.BaseKey))
            {
                // 0 under the common key turns the analyzers off. The finally removes it so later
                // tests in the collection get the default.
                key.SetValue("MockGenerationRulesEnabled", 0);
                try
                {
                    Assert.Empty(VsHost.CodeFixes.Run(Code));
                }
                finally
                {
                    key.DeleteValue("MockGenerationRulesEnabled");
                }
            }
        }
    }
}
