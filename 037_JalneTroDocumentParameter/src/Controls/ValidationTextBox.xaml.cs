/*
 * Hosts a plain text box and a masked text box and shows only one of them: a non-empty mask makes
 * the masked box current, otherwise the plain box is used. Most public properties forward to
 * whichever box is current. Revalidation on text change and on load stores the result, toggles the
 * error image, raises TextChanged with it and picks a tooltip. Focus given to the user control is
 * passed on to the current box, which selects its text when focused.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using Binding = System.Windows.Data.Binding;
using Grid = System.Windows.Controls.Grid;
using JalneTro.Shared.Document;
using ParameterResources = JalneTro.Server.DocumentParameter.Resources.Resources;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;

namespace JalneTro.DocumentParameter.Controls
{
	public delegate void ValidChangedEventHandler(object sender, bool valid);

	public partial class ValidationTextBox : UserControl
	{
		private string mask;
		private double height;
		private bool isValid;
		private bool hadFocus;

		public string RegexPattern { get; set; }
		public bool Required { get; set; }
		public string ValidationMessage { get; set; }
		public string ConfiguredToolTip { get; set; }

		public bool IsMaskedTextBox => !string.IsNullOrEmpty(Mask);

		public TextBox CurrentTextField
		{
			get
			{
				return IsMaskedTextBox ? MaskedTextField : TextField;
			}
		}

		private string Mask
		{
			get
			{
				return mask;
			}
			set
			{
				mask = value;
				// A null mask is passed to the masked box as an empty string, and the visible box
				// is switched on every assignment.
				MaskedTextField.Mask = mask ?? string.Empty;
				SetVisibilityAndFocusabilityOfTextBoxes();
			}
		}

		private void SetVisibilityAndFocusabilityOfTextBoxes()
		{
			if (IsMaskedTextBox)
			{
				Enable(MaskedTextField);
				Disable(TextField);
				return;
			}

			Disable(MaskedTextField);
			Enable(TextField);
		}

		private static void Enable(TextBox textBox)
		{
			textBox.Visibility = Visibility.Visible;
			textBox.Focusable = true;
		}

		private static void Disable(TextBox textBox)
		{
			textBox.Visibility = Visibility.Collapsed;
			textBox.Focusable = false;
		}

		public event ValidChangedEventHandler TextChanged;

		/// <summary>
		/// Hides UserControl.TabIndex, so the tab order applies to the inner box that actually
		/// takes focus.
		/// </summary>
		public int TabIndex
		{
			get
			{
				return CurrentTextField.TabIndex;
			}

			set
			{
				CurrentTextField.TabIndex = value;
			}
		}

		public double ControlHeight
		{
			get
			{
				return height;
			}

			set
			{
				height = value;
				CurrentTextField.Height = height;
				ControlContainer.Height = height;
			}
		}

		public bool IsValid
		{
			get
			{
				return isValid;
			}
			set
			{
				// Hidden, not Collapsed, keeps the error image's layout space, so the field does
				// not shift when validity flips.
				ErrorImage.Visibility = value ? Visibility.Hidden : Visibility.Visible;
				isValid = value;
			}
		}

		public string ErrorMessage
		{
			get
			{
				return ErrorImage?.ToolTip?.ToString();
			}
			set
			{
				ErrorImage.ToolTip = value;
			}
		}

		public TextWrapping TextWrapping
		{
			get
			{
				return CurrentTextField.TextWrapping;
			}
			set
			{
				CurrentTextField.TextWrapping = value;
			}
		}

		public string Text
		{
			get
			{
				return CurrentTextField.Text;
			}
			set
			{
				CurrentTextField.Text = value;
			}
		}

		public string GetPlainOrMaskedResultText()
		{
			if (IsMaskedTextBox)
			{
				// With a complete mask, any prompt characters still in the text are removed;
				// otherwise the text is returned as shown, prompts included.
				if (MaskedTextField.IsMaskCompleted)
				{
					return ((TextBox)MaskedTextField).Text.Replace(MaskedTextField.PromptChar.ToString(), string.Empty);
				}

				return ((TextBox)MaskedTextField).Text;
			}

			return TextField.Text;
		}

		public bool AcceptsReturn
		{
			get
			{
				return CurrentTextField.AcceptsReturn;
			}
			set
			{
				CurrentTextField.AcceptsReturn = value;
			}
		}

		public ScrollBarVisibility VerticalScrollBarVisibility
		{
			get
			{
				return CurrentTextField.VerticalScrollBarVisibility;
			}
			set
			{
				CurrentTextField.VerticalScrollBarVisibility = value;
			}
		}

		/// <summary>
		/// Mask is assigned only here and after InitializeComponent, so the named boxes exist; the
		/// focus handlers attach to whichever box is current at this point.
		/// </summary>
		public ValidationTextBox(string mask = null)
		{
			InitializeComponent();

			Mask = mask;

			CurrentTextField.GotMouseCapture += CurrentTextField_GotMouseCapture;
			CurrentTextField.GotKeyboardFocus += CurrentTextField_GotKeyboardFocus;
			CurrentTextField.LostFocus += CurrentTextField_LostFocus;
		}

		private void TextField_TextChanged(object sender, TextChangedEventArgs e)
		{
			UpdateValidation();
		}

		private void UpdateValidation()
		{
			if (IsMaskedTextBox)
			{
				// A masked box is valid only when its mask is complete; Required and RegexPattern
				// are not consulted.
				IsValid = MaskedTextField.IsMaskCompleted;
			}
			else
			{
				IsValid = CustomDataNode.IsValidForTextBox(Required, CurrentTextField.Text, RegexPattern);
			}

			// Subscribers get the new validity after it is stored and before the tooltip changes.
			TextChanged?.Invoke(this, IsValid);

			// Whitespace-only text counts as empty. An empty required field gets the required
			// message, another failure with a pattern gets the regex message, and a valid field
			// gets ConfiguredToolTip. Any other invalid case, such as an incomplete mask with no
			// pattern, keeps the previous tooltip. A non-empty ValidationMessage replaces either
			// error text.
			if (string.IsNullOrWhiteSpace(CurrentTextField.Text) && Required && !IsValid)
			{
				ToolTip = !string.IsNullOrEmpty(ValidationMessage) ? ValidationMessage : ParameterResources.ErrorRequired;
			}
			else if (!string.IsNullOrEmpty(RegexPattern) && !IsValid)
			{
				ToolTip = !string.IsNullOrEmpty(ValidationMessage) ? ValidationMessage : ParameterResources.ErrorRegex;
			}
			else if (IsValid)
			{
				ToolTip = ConfiguredToolTip;
			}
		}

		private void Grid_Loaded(object sender, RoutedEventArgs e)
		{
			UpdateValidation();
			// Copies the user control's vertical content alignment onto the inner box once loaded.
			CurrentTextField.VerticalContentAlignment = VerticalContentAlignment;
		}

		private void UserControl_GotFocus(object sender, RoutedEventArgs e)
		{
			CurrentTextField.Focus();
		}

		private void UserControl_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			Keyboard.Focus(CurrentTextField);
		}

		private void CurrentTextField_GotMouseCapture(object sender, RoutedEventArgs e)
		{
			// Only the first mouse capture after focus arrives selects all text; later clicks
			// place the caret normally until LostFocus clears hadFocus.
			if (!hadFocus)
			{
				CurrentTextField.SelectAll();
			}

			hadFocus = true;
		}

		private void CurrentTextField_GotKeyboardFocus(object sender, RoutedEventArgs e)
		{
			CurrentTextField.SelectAll();
		}

		private void CurrentTextField_LostFocus(object sender, RoutedEventArgs e)
		{
			hadFocus = false;
		}
	}
}
