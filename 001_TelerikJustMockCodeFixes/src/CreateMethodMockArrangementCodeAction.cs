/*
 * Builds a Mock.Arrange or Mock.ArrangeSet statement for a flagged method call or property access
 * and offers its text as a preview. ComputeOperationsAsync first looks for a call and passes it to
 * MakeMethodMockArrangement, or otherwise picks a member access and passes it to
 * MakePropertyMockArrangement. Both resolve the symbol through the stored semantic model and
 * choose a receiver name: the type name for static members, or "mock" plus the type name
 * otherwise. They rebuild the expression against that receiver and wrap it in a lambda with
 * MakeMockStatement. MockStatementHelper then adds attention comments before whitespace is
 * normalized.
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
    internal class CreateMethodMockArrangementCodeAction : CodeAction
    {
        /// <summary>
        /// Either an identifier or an invocation, as located by the fix provider.
        /// </summary>
        private readonly ExpressionSyntax member;
        /// <summary>
        /// Used to resolve symbols for member, so it must belong to the same syntax tree.
        /// </summary>
        private readonly SemanticModel semanticModel;

        public override string Title
        {
            get
            {
                return "Create mock";
            }
        }

        public CreateMethodMockArrangementCodeAction(ExpressionSyntax member, SemanticModel semanticModel)
        {
            this.member = member;
            this.semanticModel = semanticModel;
        }

        protected override Task<IEnumerable<CodeActionOperation>> ComputeOperationsAsync(CancellationToken cancellationToken)
        {
            StatementSyntax mockStatement = null;
            SyntaxNode nodeToMock = null;

            // An identifier such as Bar in foo.Bar(1) is widened to a call: the predicate accepts
            // an invocation whose parent is not another invocation.
            if (member.IsKind(SyntaxKind.IdentifierName))
            {
                nodeToMock = SyntaxNodeHelpers.FindParentNode(
                    member,
                    current => current.Kind() == SyntaxKind.InvocationExpression && current.Parent != null && current.Parent.Kind() != SyntaxKind.InvocationExpression);
            }
            else if (member.IsKind(SyntaxKind.InvocationExpression))
            {
                // An invocation passed in directly is used as it is.
                nodeToMock = member;
            }

            if (nodeToMock != null)
            {
                mockStatement = MakeMethodMockArrangement(nodeToMock as InvocationExpressionSyntax, semanticModel, "mock");
            }
            else
            {
                // With no call found, the member is treated as a property; the target is a member
                // access whose parent is not another member access, which in foo.Settings.Name is
                // the whole chain.
                var mockPropertyNode = SyntaxNodeHelpers.FindParentNode(
                    member,
                    current => current.Kind() == SyntaxKind.SimpleMemberAccessExpression && current.Parent != null && current.Parent.Kind() != SyntaxKind.SimpleMemberAccessExpression);

                // A bare property name like Count, with no receiver, has no such parent and is
                // used itself.
                if (mockPropertyNode == null)
                {
                    mockPropertyNode = member;
                }

                mockStatement = MakePropertyMockArrangement(mockPropertyNode as ExpressionSyntax, semanticModel, "mock");
            }

            return Task.FromResult<IEnumerable<CodeActionOperation>>(
                                new List<CodeActionOperation>()
                                {
                                    new CreateMockPreviewOperation(mockStatement.GetStatementText())
                                });
        }
        private static StatementSyntax MakeMethodMockArrangement(InvocationExpressionSyntax invocation, SemanticModel semanticModel, string prefix = "mock")
        {
            // When the call does not bind to a single method symbol, the result is null.
            var methodSymbol = semanticModel.GetSymbolInfo(invocation).Symbol as IMethodSymbol;
            if (methodSymbol == null)
            {
                return null;
            }

            // Static members are arranged on the type itself, as in Mock.Arrange(() =>
            // Clock.Now()); instance members are arranged on a variable such as mockClock.
            var mockVariableName = methodSymbol.IsStatic ? methodSymbol.ContainingType.Name : prefix + methodSymbol.ContainingType.Name;

            // A skip of 1 lets the original receiver be dropped when it already matches the mock
            // variable name.
            var mockStatement = MakeMockStatement(MakeMockInvocationExpression(mockVariableName, invocation, 1));

            // Flags calls like Parse<T>() where a type argument is still a type parameter or an
            // unbound generic type.
            bool containsUnboundGenericParameters = methodSymbol.IsGenericMethod &&
                methodSymbol.TypeArguments.Where(typeArg => typeArg.Kind == SymbolKind.TypeParameter || (typeArg.Kind == SymbolKind.NamedType && (typeArg as INamedTypeSymbol).IsUnboundGenericType)).Any();

            MockStatementHelper.AddMethodMockStatementCommentsIfNeeded(mockVariableName, ref mockStatement, !methodSymbol.IsStatic, containsUnboundGenericParameters);

            return mockStatement.NormalizeWhitespace();
        }

        private static StatementSyntax MakePropertyMockArrangement(ExpressionSyntax memberAccessSyntax, SemanticModel semanticModel, string prefix = "mock")
        {
            // Same symbol check as for methods: anything that does not resolve to a property gives
            // null.
            var propertySymbol = semanticModel.GetSymbolInfo(memberAccessSyntax).Symbol as IPropertySymbol;
            if (propertySymbol == null)
            {
                return null;
            }

            var mockVariableName = propertySymbol.IsStatic ? propertySymbol.ContainingType.Name : prefix + propertySymbol.ContainingType.Name;

            bool isPropertySet = false;
            // Counts as a set only as the left operand of a plain assignment; obj.Name in x =
            // obj.Name stays a get, and += is a different kind.
            if (memberAccessSyntax.Parent != null && memberAccessSyntax.Parent.Kind() == SyntaxKind.SimpleAssignmentExpression)
            {
                // Compares node references, so the right-hand side of the same assignment is never
                // taken as the target.
                isPropertySet = (memberAccessSyntax.Parent as AssignmentExpressionSyntax).Left == memberAccessSyntax;
            }

            // A set rebuilds the whole assignment, giving Mock.ArrangeSet(() => mockFoo.Name =
            // value), while a get gives Mock.Arrange(() => mockFoo.Name).
            var mockStatement = MakeMockStatement(isPropertySet ?
                MakeMockAssignmentExpression(mockVariableName, memberAccessSyntax.Parent as ExpressionSyntax, 1) :
                MakeMockMemeberAccessExpression(mockVariableName, memberAccessSyntax, 1),
                isPropertySet);

            // Properties never receive the generic-parameter note.
            MockStatementHelper.AddPropertyMockStatementCommentsIfNeeded(mockVariableName, ref mockStatement, !propertySymbol.IsStatic);

            return mockStatement.NormalizeWhitespace();
        }

        /// <summary>
        /// Passes the expression as a parameterless lambda, the single argument to Mock.Arrange, or
        /// to Mock.ArrangeSet for property sets.
        /// </summary>
        private static StatementSyntax MakeMockStatement(ExpressionSyntax arrangementLambdaExpression, bool isPropertySet = false)
        {
            return SyntaxFactory.ExpressionStatement(
                                SyntaxFactory.InvocationExpression(
                                    SyntaxFactory.MemberAccessExpression(
                                        SyntaxKind.SimpleMemberAccessExpression,
                                        SyntaxFactory.IdentifierName("Mock"),
                                        SyntaxFactory.IdentifierName(isPropertySet ? "ArrangeSet" : "Arrange")))
                                .WithArgumentList(
                                    SyntaxFactory.ArgumentList(
                                        SyntaxFactory.SingletonSeparatedList<ArgumentSyntax>(
                                            SyntaxFactory.Argument(
                                                SyntaxFactory.ParenthesizedLambdaExpression(
                                                    arrangementLambdaExpression))))));
        }

        private static ExpressionSyntax MakeMockMemeberAccessExpression(string mockVariableName, ExpressionSyntax nodeToMock, int skip = -1)
        {
            // Collects the names that make up the access chain: identifiers not directly inside an
            // argument or type argument list, plus generic names. Because && binds tighter than
            // ||, the parent check applies to identifiers only, and DescendantNodes leaves out
            // nodeToMock itself.
            var declarations = nodeToMock.DescendantNodes()
                                .OfType<SimpleNameSyntax>()
                                .Where(node =>
                                        node.Kind() == SyntaxKind.IdentifierName &&
                                        (node.Parent != null &&
                                         node.Parent.Kind() != SyntaxKind.Argument &&
                                         node.Parent.Kind() != SyntaxKind.TypeArgumentList) ||
                                        node.Kind() == SyntaxKind.GenericName ||
                                        node.Kind() == SyntaxKind.ThisExpression)
                                .ToList();

            // The requested skip is kept only when more names than skip were found and the first
            // equals the mock variable at top level; otherwise nothing is dropped. For
            // mockFoo.Bar(x) the names are mockFoo and Bar, since x sits in an argument, so only
            // Bar remains.
            skip = skip != -1 && declarations.Count > skip &&
                  (declarations[0].Kind() == SyntaxKind.ThisExpression || declarations[0].Kind() == SyntaxKind.IdentifierName &&
                   SyntaxFactory.IdentifierName(mockVariableName).IsEquivalentTo(declarations[0], true)) ?
                   skip : 0;

            if (skip > 0)
            {
                declarations = declarations.Skip(skip).ToList();
            }

            int index = 0;

            // The mock variable is the leftmost receiver unless its name is null or empty, in
            // which case the first collected name is used. With no collected names, as for a bare
            // Count, nodeToMock supplies the member, giving mockFoo.Count.
            MemberAccessExpressionSyntax resultExpression = SyntaxFactory.MemberAccessExpression(
                                SyntaxKind.SimpleMemberAccessExpression,
                                (ExpressionSyntax)(string.IsNullOrEmpty(mockVariableName) ? declarations[index++] : SyntaxFactory.IdentifierName(mockVariableName)),
                                declarations.Count() == 0 ? nodeToMock as SimpleNameSyntax : declarations[index++]);

            // Chains each remaining name onto the left-nested expression, so the names A and B
            // yield mockFoo.A.B.
            while (index < declarations.Count())
            {
                MemberAccessExpressionSyntax nextExpression = resultExpression;
                resultExpression = SyntaxFactory.MemberAccessExpression(SyntaxKind.SimpleMemberAccessExpression, nextExpression, declarations[index++]);
            }

            return resultExpression;
        }

        /// <summary>
        /// Reuses the original argument list, so the rebuilt call carries the arguments as written
        /// in user code.
        /// </summary>
        private static ExpressionSyntax MakeMockInvocationExpression(string mockVariableName, ExpressionSyntax nodeToMock, int skip = -1)
        {
            return SyntaxFactory.InvocationExpression(MakeMockMemeberAccessExpression(mockVariableName, nodeToMock, skip))
                                .WithArgumentList((nodeToMock as InvocationExpressionSyntax).ArgumentList);
        }

        /// <summary>
        /// Only the left side is rebuilt against the mock variable; the assigned value is reused
        /// unchanged.
        /// </summary>
        private static ExpressionSyntax MakeMockAssignmentExpression(string mockVariableName, ExpressionSyntax nodeToMock, int skip = -1)
        {
            return SyntaxFactory.AssignmentExpression(SyntaxKind.SimpleAssignmentExpression,
                                                      MakeMockMemeberAccessExpression(mockVariableName, (nodeToMock as AssignmentExpressionSyntax).Left, skip),
                                                      (nodeToMock as AssignmentExpressionSyntax).Right);
        }
    }
}
