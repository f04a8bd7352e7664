using System.Windows.Controls;

namespace JalneTro.AddIn.Shared.Mail
{
    /// <summary>
    /// Task pane holding the plain text editor of a mail design; the data binding pane inserts
    /// placeholders into it.
    /// </summary>
    public class TextEditorPane : UserControl
    {
        public TextEditorPane()
        {
            TextEditor = new TextBox { AcceptsReturn = true, AcceptsTab = true };
            Content = TextEditor;
        }

        public TextBox TextEditor { get; }

        /// <summary>
        /// True until the pane has been shown automatically once.
        /// </summary>
        public bool SetAutoVisible { get; set; }
    }
}
