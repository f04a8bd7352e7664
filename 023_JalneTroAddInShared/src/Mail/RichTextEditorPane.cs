using System.Windows.Controls;

namespace JalneTro.AddIn.Shared.Mail
{
    /// <summary>
    /// Task pane holding the rich text editor of a mail design; the data binding pane inserts
    /// placeholders into it.
    /// </summary>
    public class RichTextEditorPane : UserControl
    {
        public RichTextEditorPane()
        {
            RichTextEditor = new RichTextBox();
            Content = RichTextEditor;
        }

        public RichTextBox RichTextEditor { get; }

        /// <summary>
        /// True until the pane has been shown automatically once.
        /// </summary>
        public bool SetAutoVisible { get; set; }
    }
}
