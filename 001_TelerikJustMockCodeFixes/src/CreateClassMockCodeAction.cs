/*
 * Builds the text of a statement that creates a mock for a type declaration, such as var mockFoo =
 * Mock.Create<Foo>();, and offers it only as a preview. ComputeOperationsAsync calls
 * MakeInstanceTypeArrangement. That method names the variable with MakeMockVariableName, rebuilds
 * a generic type from the declaration's own type parameters through MakeTypeArgumentList, lets
 * MockStatementHelper prepend attention comments and normalizes whitespace. The statement text
 * goes to a CreateMockPreviewOperation, and no operation that edits the document is produced.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CodeActions;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Telerik.JustMock.Analyzers;

namespace Telerik.JustMock.CodeFixes
{
    internal class CreateClassMockCodeAction : CodeAction
    {
        /// <summary>
        /// Declaration the diagnostic pointed at, set once by the constructor and read when
        /// operations are computed.
        /// </summary>
        private readonly TypeDeclarationSyntax typeDeclaration;

        public override string Title
        {
            get
            {
                return "Create mock";
            }
        }

        public CreateClassMockCodeAction(TypeDeclarationSyntax typeDeclaration)
        {
            this.typeDeclaration = typeDeclaration;
        }

        /// <summary>
        /// Runs synchronously and wraps its single preview operation in an already completed task.
        /// </summary>
        protected override Task<IEnumerable<CodeActionOperation>> ComputeOperationsAsync(CancellationToken cancellationToken)
        {
            StatementSyntax mockStatement = MakeInstanceTypeArrangement(typeDeclaration);

            return Task.FromResult<IEnumerable<CodeActionOperation>>(
                new List<CodeActionOperation>()
                {
                    new CreateMockPreviewOperation(mockStatement.GetStatementText())
                });
        }

        /// <summary>
        /// Plain concatenation with no change of casing, so a type named Order gives mockOrder;
        /// only the default prefix is used in this class.
        /// </summary>
        private static string MakeMockVariableName(string typeName, string prefix = "mock")
        {
            return prefix + typeName;
        }
        private static StatementSyntax MakeInstanceTypeArrangement(TypeDeclarationSyntax typeDeclaration)
        {
            string mockVariableName = MakeMockVariableName(typeDeclaration.Identifier.ValueText);

            // For Repository<T, K> the type argument becomes Repository<T, K>, reusing the
            // parameter names, while a non-generic type uses its bare identifier.
            TypeSyntax genericType = typeDeclaration.TypeParameterList != null ?
                (TypeSyntax)SyntaxFactory.GenericName(typeDeclaration.Identifier, MakeTypeArgumentList(typeDeclaration.TypeParameterList)) :
                SyntaxFactory.IdentifierName(typeDeclaration.Identifier);

            StatementSyntax result = SyntaxFactory.LocalDeclarationStatement(
                SyntaxFactory.VariableDeclaration(SyntaxFactory.IdentifierName("var"))
                    .WithVariables(
                        SyntaxFactory.SingletonSeparatedList(
                            SyntaxFactory.VariableDeclarator(SyntaxFactory.Identifier(mockVariableName))
                                .WithInitializer(SyntaxFactory.EqualsValueClause(
                                    SyntaxFactory.InvocationExpression(
                                        SyntaxFactory.MemberAccessExpression(
                                            SyntaxKind.SimpleMemberAccessExpression,
                                            SyntaxFactory.IdentifierName("Mock"),
                                            SyntaxFactory.GenericName(SyntaxFactory.Identifier("Create"))
                                                .WithTypeArgumentList(SyntaxFactory.TypeArgumentList(SyntaxFactory.SingletonSeparatedList(genericType))))))))));

            // Only the generic flag can trigger comments on this path, so Foo<T> gets a note that
            // T must be bound and a non-generic type gets none.
            MockStatementHelper.AddCreateClassMockStatementCommentsIfNeeded(ref result, isUnboundGenericDefinition: typeDeclaration.TypeParameterList != null);

            // Runs after the comments are attached, so the added trivia is formatted together with
            // the statement.
            return result.NormalizeWhitespace();
        }

        /// <summary>
        /// Turns each type parameter into an identifier of the same name in the same order, so the
        /// created type stays open.
        /// </summary>
        private static TypeArgumentListSyntax MakeTypeArgumentList(TypeParameterListSyntax paramList)
        {
            return SyntaxFactory.TypeArgumentList(
                SyntaxFactory.SeparatedList(paramList.Parameters.Select(param => SyntaxFactory.IdentifierName(param.Identifier) as TypeSyntax)));
        }
    }
}
