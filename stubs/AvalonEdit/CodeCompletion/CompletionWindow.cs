// Stand-in for ICSharpCode.AvalonEdit's ICSharpCode.AvalonEdit.CodeCompletion completion window and list: the window
// holds the offered items for the text area; nothing is rendered.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit.CodeCompletion
{
	public class CompletionList : Control
	{
		public IList<ICompletionData> CompletionData { get; } = new ObservableCollection<ICompletionData>();
	}

	public class CompletionWindow : Window
	{
		public CompletionWindow(TextArea textArea)
		{
			TextArea = textArea ?? throw new ArgumentNullException(nameof(textArea));
			Content = CompletionList;
		}

		public TextArea TextArea { get; }

		public CompletionList CompletionList { get; } = new CompletionList();
	}
}
