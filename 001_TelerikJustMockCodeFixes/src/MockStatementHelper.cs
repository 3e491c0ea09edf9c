/*
 * Prepends explanatory comment lines to a generated mock statement when that statement cannot be
 * used as it is. The public wrappers fix the flags for their callers: property arrangements never
 * report generic parameters. Class creation passes no variable name and never reports an instance,
 * so only the generic note can apply to it.
 */
using System.Collections.Generic;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace Telerik.JustMock.CodeFixes
{
    static class MockStatementHelper
    {
        public static void AddMethodMockStatementCommentsIfNeeded(string mockVariableName, ref StatementSyntax mockStatement, bool isInstance, bool isUnboundGenericDefinition)
        {
            AddMockStatementCommentsIfNeeded(mockVariableName, ref mockStatement, isInstance, isUnboundGenericDefinition);
        }

        public static void AddPropertyMockStatementCommentsIfNeeded(string mockVariableName, ref StatementSyntax mockStatement, bool isInstance)
        {
            AddMockStatementCommentsIfNeeded(mockVariableName, ref mockStatement, isInstance, false);
        }

        public static void AddCreateClassMockStatementCommentsIfNeeded(ref StatementSyntax mockStatement, bool isUnboundGenericDefinition)
        {
            AddMockStatementCommentsIfNeeded(null, ref mockStatement, false, isUnboundGenericDefinition);
        }

        private static void AddMockStatementCommentsIfNeeded(string mockVariableName, ref StatementSyntax mockStatement, bool isInstance, bool isUnboundGenericDefinition)
        {
            // With neither condition there is nothing to warn about, and the statement is left
            // untouched.
            if (!isInstance && !isUnboundGenericDefinition)
            {
                return;
            }

            var commentTrivia = new List<SyntaxTrivia>();
            commentTrivia.Add(SyntaxFactory.Comment("// This statement requires attention:"));
            if (isInstance)
            {
                // The variable name is read only here, which is why the class-creation path can
                // pass null.
                commentTrivia.Add(SyntaxFactory.Comment(string.Format("// - assumes existence of mock instance '{0}' created with Mock.Create", mockVariableName)));
            }

            if (isUnboundGenericDefinition)
            {
                commentTrivia.Add(SyntaxFactory.Comment("// - contains generic parameters that need to be bound to actual types"));
            }

            // Replaces any existing leading trivia; the shown callers normalize whitespace
            // afterwards.
            mockStatement = mockStatement.WithLeadingTrivia(commentTrivia);
        }
    }
}
