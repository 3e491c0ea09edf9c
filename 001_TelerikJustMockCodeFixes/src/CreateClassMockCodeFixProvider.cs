/*
 * Registers the class-mock code action for JMC001 diagnostics. From the first reported diagnostic
 * it finds the token at the span start, walks up to the nearest type declaration and offers a
 * CreateClassMockCodeAction for it.
 */
using System.Collections.Immutable;
using System.Composition;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CodeFixes;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace Telerik.JustMock.CodeFixes
{
    [ExportCodeFixProvider("C#", Name = "CreateClassMockCodeFixProvider"), Shared]
    public class CreateClassMockCodeFixProvider : CodeFixProvider
    {
        public sealed override ImmutableArray<string> FixableDiagnosticIds
        {
            get { return ImmutableArray.Create("JMC001"); }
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
            SyntaxNode root = await context.Document.GetSyntaxRootAsync(context.CancellationToken).ConfigureAwait(false);

            // Only the first diagnostic is handled, even when several are passed in.
            var diagnostic = context.Diagnostics.First();
            var diagnosticSpan = diagnostic.Location.SourceSpan;

            var typeDeclaration = root
                .FindToken(diagnosticSpan.Start).Parent
                .AncestorsAndSelf()
                .OfType<TypeDeclarationSyntax>()
                .FirstOrDefault();

            // When the location lies outside any type declaration, nothing is registered.
            if (typeDeclaration != null)
            {
                context.RegisterCodeFix(new CreateClassMockCodeAction(typeDeclaration), diagnostic);
            }
        }
    }
}
