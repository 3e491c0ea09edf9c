/*
 * A preview-only operation that holds generated statement text. When a preview is requested, it
 * builds a new CreateClassMockControl, inserts the text and returns the control as the preview
 * content.
 */
using System.Threading;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis.CodeActions;
using Telerik.JustMock.CodeFixes.Controls;

namespace Telerik.JustMock.CodeFixes
{
    internal class CreateMockPreviewOperation : PreviewOperation
    {
        private readonly string codeText;

        public CreateMockPreviewOperation(string codeText)
        {
            this.codeText = codeText;
        }

        public override Task<object> GetPreviewAsync(CancellationToken cancellationToken)
        {
            var editor = new CreateClassMockControl();
            editor.InsertCodeText(this.codeText);

            return Task.FromResult<object>(editor);
        }
    }
}
