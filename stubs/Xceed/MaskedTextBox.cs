// Stand-in for Xceed.Wpf.Toolkit's MaskedTextBox: typed, deleted and assigned text goes through a MaskedTextProvider,
// which keeps the text formatted and tells whether the mask is complete; nothing is rendered.
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;

namespace Xceed.Wpf.Toolkit
{
	public class MaskedTextBox : TextBox
	{
		private MaskedTextProvider provider;
		private string mask = string.Empty;
		private char promptChar = '_';
		private bool formatting;

		public string Mask
		{
			get => mask;
			set
			{
				mask = value ?? string.Empty;
				CreateProvider();
			}
		}

		public char PromptChar
		{
			get => promptChar;
			set
			{
				promptChar = value;
				CreateProvider();
			}
		}

		public bool ResetOnSpace { get; set; } = true;

		public bool IncludeLiteralsInValue { get; set; } = true;

		public bool IsMaskCompleted => provider == null || provider.MaskCompleted;

		protected override void OnPreviewTextInput(TextCompositionEventArgs e)
		{
			if (provider == null || IsReadOnly)
			{
				base.OnPreviewTextInput(e);
				return;
			}

			e.Handled = true;
			int start = SelectionStart;
			if (SelectionLength > 0)
				provider.RemoveAt(start, start + SelectionLength - 1);
			provider.ResetOnSpace = ResetOnSpace;
			if (provider.Replace(e.Text, start, out int end, out _))
				start = end + 1;
			ShowProviderText(start);
		}

		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			if (provider == null || IsReadOnly || (e.Key != Key.Back && e.Key != Key.Delete))
			{
				base.OnPreviewKeyDown(e);
				return;
			}

			e.Handled = true;
			int start = SelectionStart, end = start + SelectionLength - 1;
			if (SelectionLength == 0)
				start = end = e.Key == Key.Back ? start - 1 : start;
			if (start >= 0 && end < provider.Length)
				provider.RemoveAt(start, end);
			ShowProviderText(Math.Max(start, 0));
		}

		protected override void OnTextChanged(TextChangedEventArgs e)
		{
			if (!formatting && provider != null)
			{
				provider.Set(Text ?? string.Empty);
				ShowProviderText(CaretIndex);
			}

			base.OnTextChanged(e);
		}

		private void CreateProvider()
		{
			string current = provider?.ToDisplayString() ?? Text;
			provider = mask.Length == 0 ? null : new MaskedTextProvider(mask) { PromptChar = promptChar };
			if (provider == null)
				return;
			if (!string.IsNullOrEmpty(current))
				provider.Set(current);
			ShowProviderText(0);
		}

		private void ShowProviderText(int caret)
		{
			formatting = true;
			Text = provider.ToDisplayString();
			CaretIndex = Math.Min(caret, Text.Length);
			formatting = false;
		}
	}
}
