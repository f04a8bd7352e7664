using System;
using System.Windows.Media;
using FontAwesome.WPF;

namespace JalneTro.UI.Components.Infrastructure
{
	/// <summary>
	/// A command with its own presentation (icon, texts, tooltip, default or cancel role).
	/// </summary>
	public class UiCommand<T> : DelegateCommand<T>, IUiCommand
	{
		// Held as object so that the command type loads without WPF's imaging assembly.
		private object _imageSource;

		public UiCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod = null)
			: base(executeMethod, canExecuteMethod)
		{
		}

		public FontAwesomeIcon Icon { get; set; }

		public string Text { get; set; }

		public string SecondaryText { get; set; }

		public ImageSource ImageSource
		{
			get => (ImageSource)_imageSource;
			set => _imageSource = value;
		}

		public string ToolTip { get; set; }

		public bool IsDefault { get; set; }

		public bool IsCancel { get; set; }

		public bool HasIcon => Icon != FontAwesomeIcon.None;

		public bool HasSecondaryText => !string.IsNullOrEmpty(SecondaryText);
	}
}
