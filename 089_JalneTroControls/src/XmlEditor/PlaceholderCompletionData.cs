using System;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace JalneTro.Controls.XmlEditor
{
    /// <summary>
    /// Completes a placeholder opened with "{[", "{D[" or "{U[" with a keyword and its closing "]}".
    /// </summary>
    public class PlaceholderCompletionData : ICompletionData
    {
        public PlaceholderCompletionData(string text)
        {
            this.Text = text;
        }

        public ImageSource Image => null;

        public string Text { get; }

        public object Content => this.Text;

        public object Description => this.Text;

        public double Priority => 0;

        public void Complete(TextArea textArea, ISegment completionSegment, EventArgs insertionRequestEventArgs)
        {
            textArea.Document.Replace(completionSegment, this.Text + "]}");
        }
    }
}
