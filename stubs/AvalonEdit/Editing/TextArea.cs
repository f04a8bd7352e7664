// Stand-in for ICSharpCode.AvalonEdit's ICSharpCode.AvalonEdit.Editing: the text area holds document, caret and
// selection and puts typed text in, raising TextEntered; nothing is rendered.
using System;
using System.Windows.Controls;
using System.Windows.Input;
using ICSharpCode.AvalonEdit.Document;

namespace ICSharpCode.AvalonEdit.Editing
{
	public class TextArea : Control
	{
		public TextArea(TextDocument document)
		{
			Document = document;
			Caret = new Caret(this);
			document.TextChanged += (sender, e) =>
			{
				SelectionStart = Math.Min(SelectionStart, document.TextLength);
				SelectionLength = Math.Min(SelectionLength, document.TextLength - SelectionStart);
				Caret.Offset = Caret.Offset;
			};
		}

		public event TextCompositionEventHandler TextEntered;

		public TextDocument Document { get; }

		public Caret Caret { get; }

		internal int SelectionStart { get; private set; }

		internal int SelectionLength { get; private set; }

		internal void Select(int start, int length)
		{
			SelectionStart = start;
			SelectionLength = length;
			Caret.Offset = start + length;
		}

		/// <summary>Typed text replaces the selection, or goes in at the caret.</summary>
		protected override void OnTextInput(TextCompositionEventArgs e)
		{
			base.OnTextInput(e);
			if (e.Handled || string.IsNullOrEmpty(e.Text))
				return;
			int start = SelectionLength > 0 ? SelectionStart : Caret.Offset;
			Document.Replace(start, SelectionLength, e.Text);
			Select(start + e.Text.Length, 0);
			e.Handled = true;
			TextEntered?.Invoke(this, e);
		}
	}

	public sealed class Caret
	{
		private readonly TextArea textArea;
		private int offset;

		internal Caret(TextArea textArea)
		{
			this.textArea = textArea;
		}

		public int Offset
		{
			get => offset;
			set => offset = Math.Max(0, Math.Min(value, textArea.Document.TextLength));
		}
	}
}
