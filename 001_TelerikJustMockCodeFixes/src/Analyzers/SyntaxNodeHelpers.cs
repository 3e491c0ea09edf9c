using System;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace Telerik.JustMock.Analyzers
{
    public static class SyntaxNodeHelpers
    {
        /// <summary>
        /// The nearest ancestor of node that matches, or null.
        /// </summary>
        public static SyntaxNode FindParentNode(SyntaxNode node, Func<SyntaxNode, bool> predicate)
        {
            return node.Ancestors().FirstOrDefault(predicate);
        }

        /// <summary>
        /// The statement's text with its comment lines; empty for no statement.
        /// </summary>
        public static string GetStatementText(this StatementSyntax statement)
        {
            return statement == null ? string.Empty : statement.ToFullString();
        }
    }
}
