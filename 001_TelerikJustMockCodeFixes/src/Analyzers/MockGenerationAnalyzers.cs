using System.Collections.Immutable;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Diagnostics;
using Telerik.JustMock.AddIn.VSIntegration;

namespace Telerik.JustMock.Analyzers
{
    /// <summary>
    /// Marks where a mock statement can be generated, as hidden hints. The option "Mock
    /// Generation Rules Enabled" is read once, when the analyzer is made.
    /// </summary>
    public abstract class MockGenerationAnalyzer : DiagnosticAnalyzer
    {
        internal const string RulesEnabledValueName = "MockGenerationRulesEnabled";

        private readonly bool rulesEnabled = RegistryHelper.GetCommonRegistryBoolValue(RulesEnabledValueName, true);

        public sealed override void Initialize(AnalysisContext context)
        {
            context.ConfigureGeneratedCodeAnalysis(GeneratedCodeAnalysisFlags.None);
            context.EnableConcurrentExecution();
            if (this.rulesEnabled)
                this.RegisterActions(context);
        }

        protected abstract void RegisterActions(AnalysisContext context);

        protected static DiagnosticDescriptor Rule(string id, string title)
        {
            return new DiagnosticDescriptor(id, title, title, "JustMock", DiagnosticSeverity.Hidden, isEnabledByDefault: true);
        }
    }

    [DiagnosticAnalyzer(LanguageNames.CSharp)]
    public class CreateClassMockAnalyzer : MockGenerationAnalyzer
    {
        public static readonly DiagnosticDescriptor Descriptor = Rule("JMC001", "Create mock of type");

        public override ImmutableArray<DiagnosticDescriptor> SupportedDiagnostics => ImmutableArray.Create(Descriptor);

        protected override void RegisterActions(AnalysisContext context)
        {
            context.RegisterSyntaxNodeAction(
                c => c.ReportDiagnostic(Diagnostic.Create(Descriptor, ((TypeDeclarationSyntax)c.Node).Identifier.GetLocation())),
                SyntaxKind.ClassDeclaration, SyntaxKind.StructDeclaration, SyntaxKind.InterfaceDeclaration);
        }
    }

    [DiagnosticAnalyzer(LanguageNames.CSharp)]
    public class CreateMethodMockArrangementAnalyzer : MockGenerationAnalyzer
    {
        public static readonly DiagnosticDescriptor Descriptor = Rule("JMA001", "Arrange mock of member");

        public override ImmutableArray<DiagnosticDescriptor> SupportedDiagnostics => ImmutableArray.Create(Descriptor);

        protected override void RegisterActions(AnalysisContext context)
        {
            context.RegisterSyntaxNodeAction(AnalyzeInvocation, SyntaxKind.InvocationExpression);
            context.RegisterSyntaxNodeAction(AnalyzeProperty, SyntaxKind.SimpleMemberAccessExpression, SyntaxKind.IdentifierName);
        }

        private static void AnalyzeInvocation(SyntaxNodeAnalysisContext context)
        {
            if (context.SemanticModel.GetSymbolInfo(context.Node, context.CancellationToken).Symbol is IMethodSymbol)
                context.ReportDiagnostic(Diagnostic.Create(Descriptor, context.Node.GetLocation()));
        }

        /// <summary>
        /// A property read or assigned: the outermost access of a chain, marked at its name, from
        /// where the fix provider climbs back to the access, or a property named without a
        /// receiver, such as "Count = 2". Names inside a member access are left to the access.
        /// </summary>
        private static void AnalyzeProperty(SyntaxNodeAnalysisContext context)
        {
            if (!context.Node.Parent.IsKind(SyntaxKind.SimpleMemberAccessExpression) &&
                context.SemanticModel.GetSymbolInfo(context.Node, context.CancellationToken).Symbol is IPropertySymbol)
                context.ReportDiagnostic(Diagnostic.Create(Descriptor, ((context.Node as MemberAccessExpressionSyntax)?.Name ?? context.Node).GetLocation()));
        }
    }
}
