/*
 * Registers CreateMethodMockArrangementCodeAction for JMA001 diagnostics. It takes the first
 * diagnostic, finds the token at its start and walks up to the nearest invocation or identifier
 * name. Once the document's semantic model is available, it offers the action with that node and
 * model.
 */
using System.Collections.Immutable;
using System.Composition;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CodeFixes;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace Telerik.JustMock.CodeFixes
{
    [ExportCodeFixProvider("C#", Name = "CreateMethodMockArrangementFixProvider"), Shared]
    public class CreateMethodMockArrangementFixProvider : CodeFixProvider
    {
        public sealed override ImmutableArray<string> FixableDiagnosticIds
        {
            get { return ImmutableArray.Create("JMA001"); }
        }
        /// <summary>
        /// Returning null means no fix-all option is offered.
        /// </summary>
        public sealed override FixAllProvider GetFixAllProvider()
        {
            return null;
        }

        public sealed override async Task RegisterCodeFixesAsync(CodeFixContext context)
        {
            var root = await context.Document.GetSyntaxRootAsync(context.CancellationToken).ConfigureAwait(false);

            var diagnostic = context.Diagnostics.First();
            var diagnosticSpan = diagnostic.Location.SourceSpan;

            // AncestorsAndSelf starts at the token's parent, so the closest match wins: with the
            // span on Bar in foo.Bar(1), the identifier Bar is found before the invocation.
            var member = root.FindToken(diagnosticSpan.Start).Parent.AncestorsAndSelf().FirstOrDefault(
                node => node.IsKind(SyntaxKind.InvocationExpression) || node.IsKind(SyntaxKind.IdentifierName)) as ExpressionSyntax;

            if (member != null)
            {
                var semanticModel = await context.Document.GetSemanticModelAsync(context.CancellationToken).ConfigureAwait(false);

                // Without a semantic model no action is offered, because the code action resolves
                // symbols through it.
                if (semanticModel != null)
                {
                    context.RegisterCodeFix(new CreateMethodMockArrangementCodeAction(member, semanticModel), diagnostic);
                }
            }
        }
    }
}
