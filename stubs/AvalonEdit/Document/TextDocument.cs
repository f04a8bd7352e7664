// Stand-in for ICSharpCode.AvalonEdit's ICSharpCode.AvalonEdit.Document: the document holds its text; lines are found by scanning it.
using System;
using System.Text;

namespace ICSharpCode.AvalonEdit.Document
{
	public interface ISegment
	{
		int Offset { get; }
		int Length { get; }
		int EndOffset { get; }
	}

	public sealed class DocumentLine : ISegment
	{
		internal DocumentLine(int offset, int length)
		{
			Offset = offset;
			Length = length;
		}

		public int Offset { get; }
		public int Length { get; }
		public int EndOffset => Offset + Length;
	}

	public sealed class TextDocument
	{
		private readonly StringBuilder text = new StringBuilder();

		public event EventHandler TextChanged;

		public string Text
		{
			get => text.ToString();
			set => Replace(0, text.Length, value ?? throw new ArgumentNullException(nameof(value)));
		}

		public int TextLength => text.Length;

		public string GetText(int offset, int length) => text.ToString(offset, length);

		public void Replace(ISegment segment, string newText) => Replace(segment.Offset, segment.Length, newText);

		public void Replace(int offset, int length, string newText)
		{
			if (offset < 0 || length < 0 || offset + length > text.Length)
				throw new ArgumentOutOfRangeException(nameof(offset));
			text.Remove(offset, length).Insert(offset, newText ?? string.Empty);
			TextChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>Finds the line holding the offset; a line ends before \r\n, \n or \r, which belongs to it.</summary>
		public DocumentLine GetLineByOffset(int offset)
		{
			if (offset < 0 || offset > text.Length)
				throw new ArgumentOutOfRangeException(nameof(offset));
			int start = 0;
			for (int i = 0; i < text.Length; i++)
			{
				int delimiter = text[i] == '\r' && i + 1 < text.Length && text[i + 1] == '\n' ? 2 : text[i] == '\r' || text[i] == '\n' ? 1 : 0;
				if (delimiter == 0)
					continue;
				if (offset < i + delimiter)
					return new DocumentLine(start, i - start);
				i += delimiter - 1;
				start = i + 1;
			}
			return new DocumentLine(start, text.Length - start);
		}
	}
}
