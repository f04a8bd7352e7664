// Stand-in for ICSharpCode.AvalonEdit's TextEditor: the control keeps its text in a TextDocument, tracks caret and
// selection, and raises TextChanged; nothing is rendered.
using System;
using System.Windows.Controls;
using System.Windows.Markup;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Highlighting;

[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit")]

namespace ICSharpCode.AvalonEdit
{
	public class TextEditor : Control
	{
		public TextEditor()
		{
			Document = new TextDocument();
			TextArea = new TextArea(Document);
			Document.TextChanged += (sender, e) => TextChanged?.Invoke(this, e);
		}

		public event EventHandler TextChanged;

		public TextDocument Document { get; }

		public TextArea TextArea { get; }

		public IHighlightingDefinition SyntaxHighlighting { get; set; }

		public bool ShowLineNumbers { get; set; }

		public string Text
		{
			get => Document.Text;
			set
			{
				Document.Text = value ?? string.Empty;
				TextArea.Select(0, 0);
			}
		}

		public int CaretOffset
		{
			get => TextArea.Caret.Offset;
			set => TextArea.Caret.Offset = value;
		}

		/// <summary>Gets the selected text; setting replaces the selection and keeps the inserted text selected.</summary>
		public string SelectedText
		{
			get => Document.GetText(TextArea.SelectionStart, TextArea.SelectionLength);
			set
			{
				int offset = TextArea.SelectionLength > 0 ? TextArea.SelectionStart : CaretOffset;
				Document.Replace(offset, TextArea.SelectionLength, value ?? throw new ArgumentNullException(nameof(value)));
				TextArea.Select(offset, value.Length);
			}
		}
	}
}
