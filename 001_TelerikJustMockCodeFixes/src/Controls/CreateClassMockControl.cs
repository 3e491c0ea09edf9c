using System.Windows.Controls;
using System.Windows.Media;

namespace Telerik.JustMock.CodeFixes.Controls
{
    /// <summary>
    /// The preview of a generated mock statement: the code, read-only, in a monospaced box.
    /// </summary>
    public class CreateClassMockControl : UserControl
    {
        private readonly TextBox codeBox = new TextBox
        {
            IsReadOnly = true,
            FontFamily = new FontFamily("Consolas"),
            TextWrapping = System.Windows.TextWrapping.NoWrap,
        };

        public CreateClassMockControl()
        {
            this.Content = this.codeBox;
        }

        public void InsertCodeText(string codeText)
        {
            this.codeBox.Text = codeText;
        }
    }
}
