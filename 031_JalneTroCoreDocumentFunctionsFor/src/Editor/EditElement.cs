/*
 * Shows one of two contents depending on whether the element is selected. Setting IsSelected runs
 * IsSelected_Changed, which flips SelectedContentVisibility and UnselectedContentVisibility so
 * that they stay opposite, and a control template can bind to them. The control also exposes
 * delete-command, settings-content and validation-display properties for the template. When the
 * template is applied, it hooks the template's settings popup so that mouse presses inside the
 * popup stop there.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace JalneTro.CoreDocumentFunctions.Forms.Editor
{
	public class EditElement : ContentControl
	{
		#region Dependency Properties

		public static readonly DependencyProperty UnselectedContentProperty = DependencyProperty.Register("UnselectedContent", typeof(object), typeof(EditElement));

		public static readonly DependencyProperty SelectedContentProperty = DependencyProperty.Register("SelectedContent", typeof(object), typeof(EditElement));

		/// <summary>
		/// Registered with the change callback below. The default of false matches the visibility
		/// pair that the constructor sets.
		/// </summary>
		public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(EditElement), new PropertyMetadata(false, (IsSelected_Changed)));

		public static readonly DependencyProperty DeleteCommandProperty = DependencyProperty.Register("DeleteCommand", typeof(ICommand), typeof(EditElement));

		public static readonly DependencyProperty DeleteCommandParameterProperty = DependencyProperty.Register("DeleteCommandParameter", typeof(object), typeof(EditElement));

		public static readonly DependencyProperty SelectedContentVisibilityProperty = DependencyProperty.Register("SelectedContentVisibility", typeof(Visibility), typeof(EditElement), new PropertyMetadata(Visibility.Collapsed));

		public static readonly DependencyProperty UnselectedContentVisibilityProperty = DependencyProperty.Register("UnselectedContentVisibility", typeof(Visibility), typeof(EditElement), new PropertyMetadata(Visibility.Visible));

		public static readonly DependencyProperty SettingsContentProperty = DependencyProperty.Register("SettingsContent", typeof(object), typeof(EditElement));

		public static readonly DependencyProperty HideValidationErrorProperty = DependencyProperty.Register("HideValidationError", typeof(bool), typeof(EditElement), new PropertyMetadata(false));

		#endregion Dependency Properties

		public EditElement()
		{
			// Force initial settings because default ends up to unintuitive value
			SelectedContentVisibility = Visibility.Collapsed;
			UnselectedContentVisibility = Visibility.Visible;
		}

		/// <summary>
		/// Keeps the two visibility properties opposite. For example, IsSelected becoming true
		/// gives SelectedContentVisibility Visible and UnselectedContentVisibility Collapsed, and
		/// false gives the reverse. The callback fires only on a real value change, so the initial
		/// false state relies on the constructor's values.
		/// </summary>
		private static void IsSelected_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if ((bool)e.NewValue)
			{
				d.SetValue(SelectedContentVisibilityProperty, Visibility.Visible);
				d.SetValue(UnselectedContentVisibilityProperty, Visibility.Collapsed);
			}
			else
			{
				d.SetValue(SelectedContentVisibilityProperty, Visibility.Collapsed);
				d.SetValue(UnselectedContentVisibilityProperty, Visibility.Visible);
			}
		}

		[Bindable(true)]
		public object UnselectedContent
		{
			get => GetValue(UnselectedContentProperty);
			set => SetValue(UnselectedContentProperty, value);
		}

		[Bindable(true)]
		public object SelectedContent
		{
			get => GetValue(SelectedContentProperty);
			set => SetValue(SelectedContentProperty, value);
		}

		[Bindable(true)]
		public bool IsSelected
		{
			get => (bool)GetValue(IsSelectedProperty);
			set => SetValue(IsSelectedProperty, value);
		}

		[Bindable(true)]
		public object SettingsContent
		{
			get => GetValue(SettingsContentProperty);
			set => SetValue(SettingsContentProperty, value);
		}

		[Bindable(true)]
		public ICommand DeleteCommand
		{
			get => (ICommand)GetValue(DeleteCommandProperty);
			set => SetValue(DeleteCommandProperty, value);
		}

		[Bindable(true)]
		public bool HideValidationError
		{
			get => (bool)GetValue(HideValidationErrorProperty);
			set => SetValue(HideValidationErrorProperty, value);
		}

		public object DeleteCommandParameter
		{
			get => GetValue(DeleteCommandParameterProperty);
			set => SetValue(DeleteCommandParameterProperty, value);
		}

		/// <summary>
		/// Driven by IsSelected_Changed and hidden from editor browsing. Assigning it directly puts
		/// it out of step with UnselectedContentVisibility until IsSelected changes again.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public Visibility SelectedContentVisibility
		{
			get => (Visibility)GetValue(SelectedContentVisibilityProperty);
			set => SetValue(SelectedContentVisibilityProperty, value);
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public Visibility UnselectedContentVisibility
		{
			get => (Visibility)GetValue(UnselectedContentVisibilityProperty);
			set => SetValue(UnselectedContentVisibilityProperty, value);
		}

		/// <summary>
		/// Reports both content objects as logical children, whichever one is currently visible.
		/// </summary>
		protected override System.Collections.IEnumerator LogicalChildren
		{
			get
			{
				return new[] { UnselectedContent, SelectedContent }.GetEnumerator();
			}
		}

		#region Overrides

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// The template must contain a Popup named SettingsPopup. Otherwise FindName returns
			// null and the event subscription on the next line throws.
			_settingsPopup = (Popup)Template.FindName("SettingsPopup", this);
			_settingsPopup.MouseDown += _settingsPopup_MouseDown;
		}

		/// <summary>
		/// Marks mouse presses inside the settings popup as handled, so the routed event does not
		/// reach ancestor handlers that skip handled events.
		/// </summary>
		private void _settingsPopup_MouseDown(object sender, MouseButtonEventArgs e)
		{
			e.Handled = true;
		}

		#endregion Overrides

		private Popup _settingsPopup;
	}
}
