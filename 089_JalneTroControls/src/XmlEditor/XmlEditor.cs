using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Highlighting;

namespace JalneTro.Controls.XmlEditor
{
    /// <summary>
    /// An AvalonEdit editor for XML. After each typed input it raises TextEntered with the current
    /// line up to the caret; the host answers with OpenAutoCompletionWindow.
    /// </summary>
    public class XmlEditor : TextEditor
    {
        public XmlEditor()
        {
            this.SyntaxHighlighting = HighlightingManager.Instance.GetDefinition("XML");
            this.TextArea.TextEntered += this.TextArea_TextEntered;
        }

        /// <summary>
        /// Raised after typed input with the text of the caret's line before the caret.
        /// </summary>
        public event EventHandler<string> TextEntered;

        /// <summary>
        /// Opens a completion window at the caret with the given entries; null or no entries open
        /// nothing.
        /// </summary>
        public void OpenAutoCompletionWindow(IEnumerable<ICompletionData> completionData)
        {
            if (completionData == null || !completionData.Any())
            {
                return;
            }

            var completionWindow = new CompletionWindow(this.TextArea);
            foreach (var data in completionData)
            {
                completionWindow.CompletionList.CompletionData.Add(data);
            }

            completionWindow.Show();
        }

        private void TextArea_TextEntered(object sender, TextCompositionEventArgs e)
        {
            var line = this.Document.GetLineByOffset(this.CaretOffset);
            this.TextEntered?.Invoke(this, this.Document.GetText(line.Offset, this.CaretOffset - line.Offset));
        }
    }
}
