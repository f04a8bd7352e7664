/*
 * Shows one label cell bound to a LabelViewModel and turns mouse clicks, double-clicks,
 * drag-and-drop and the delete button into calls on that view model. When the DataContext changes,
 * the control subscribes to the view model's PropertyChanged and, for source labels, switches to a
 * full-width, unscaled, non-drop layout. Hover, drag-over and changes to Selected, Text or
 * IsAttached all go through UpdateAppearance, which recomputes alignment, delete-button
 * visibility, background and text colour from the current view model state.
 */
using JalneTro.LabelData.ViewModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace JalneTro.LabelData.View
{
	/// <summary>
	/// Interaction logic for LabelControl.xaml
	/// </summary>
	public partial class LabelControl : UserControl
	{
		/// <summary>
		/// Null whenever DataContext is not a LabelViewModel, so most handlers check it before use.
		/// </summary>
		private LabelViewModel ViewModel
		{
			get { return DataContext as LabelViewModel; }
		}

		public LabelControl()
		{
			InitializeComponent();

			MouseEnter += OnMouseEnter;
			MouseLeave += OnMouseLeave;
			DataContextChanged += OnDataContextChanged;
		}

		/// <summary>
		/// The view model is assigned only after the handlers are hooked, so OnDataContextChanged
		/// runs at once and subscribes and styles the control.
		/// </summary>
		public LabelControl(LabelViewModel viewModel) 
		{
			InitializeComponent();

			MouseEnter += OnMouseEnter;
			MouseLeave += OnMouseLeave;
			DataContextChanged += OnDataContextChanged;

			DataContext = viewModel;
		}

		/// <summary>
		/// Source labels stretch across the available width, keep their natural size inside the
		/// Viewbox and refuse drops; every label then gets an initial paint without hover.
		/// </summary>
		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
		{
			if (ViewModel == null)
			{
				return;
			}

			ViewModel.PropertyChanged += ViewModelOnPropertyChanged;
			if (ViewModel.IsSourceLabel)
			{
				HorizontalAlignment = HorizontalAlignment.Stretch;
				LabelViewbox.Stretch = Stretch.None;
				AllowDrop = false;
			}

			UpdateAppearance(false);
		}

		private void OnMouseEnter(object sender, MouseEventArgs mouseEventArgs)
		{
			UpdateAppearance(true);
		}

		private void OnMouseLeave(object sender, MouseEventArgs mouseEventArgs)
		{
			UpdateAppearance(false);
		}

		private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (ViewModel == null)
			{
				return;
			}

			// A Selected change also scrolls the control into view, so keyboard or range selection
			// keeps the chosen cell visible.
			if (e.PropertyName.Equals(nameof(LabelViewModel.Selected)))
			{
				UpdateAppearance(false);
				BringIntoView();
			}
			if (e.PropertyName.Equals(nameof(LabelViewModel.Text)))
			{
				UpdateAppearance(false);
			}
			else if (e.PropertyName.Equals(nameof(LabelViewModel.IsAttached)))
			{
				UpdateAppearance(false);
			}
		}

		private void ButtonDelete_OnClick(object sender, RoutedEventArgs e)
		{
			if (ViewModel == null
				|| ViewModel.IsSourceLabel
				|| ViewModel.IsLocked)
			{
				return;
			}

			ViewModel.RemoveContact();
		}

		private void ButtonDelete_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (ViewModel == null
				|| ViewModel.IsSourceLabel
				|| ViewModel.IsLocked)
			{
				return;
			}

			ViewModel.RemoveContact();
		}

		private void LabelControl_OnMouseUp(object sender, MouseButtonEventArgs e)
		{
			if (ViewModel == null
				|| ViewModel.IsLocked)
			{
				return;
			}

			// Ctrl is tested first, so Ctrl+Shift behaves as a Ctrl click.
			if ((Keyboard.Modifiers & ModifierKeys.Control) > 0)
			{
				ViewModel.MultipleSelectOne();
			}
			else if ((Keyboard.Modifiers & ModifierKeys.Shift) > 0)
			{
				ViewModel.MultipleSelectRange();
			}
			else
			{
				ViewModel.Select(true);
			}
		}

		private void LabelControl_OnPreviewKeyDown(object sender, KeyEventArgs e)
		{
		}

		private void LabelControl_OnDragEnter(object sender, DragEventArgs e)
		{
			UpdateAppearance(true);
		}

		private void LabelControl_OnDragLeave(object sender, DragEventArgs e)
		{
			UpdateAppearance(false);
		}

		private void LabelControl_OnDrop(object sender, DragEventArgs e)
		{
			if (ViewModel.IsSourceLabel || ViewModel.IsLocked)
			{
				return;
			}

			DropContactItem(e);
		}

		/// <summary>
		/// Empty and locked labels never start a drag.
		/// </summary>
		private void LabelControl_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (ViewModel == null
				|| ViewModel.IsEmpty
				|| ViewModel.IsLocked)
			{
				return;
			}

			// Modified clicks are marked handled and start no drag, leaving Ctrl and Shift
			// selection to LabelControl_OnMouseUp.
			if ((Keyboard.Modifiers & ModifierKeys.Control) > 0 || (Keyboard.Modifiers & ModifierKeys.Shift) > 0)
			{
				e.Handled = true;
				return;
			}

			ViewModel.Select(true);
			// The view model itself is the drag payload, which DropContactItem reads back by type
			// on the target control.
			DragDrop.DoDragDrop(this, ViewModel, DragDropEffects.Move);
		}

		private void LabelControl_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (ViewModel == null
				|| ViewModel.IsLocked)
			{
				return;
			}

			// On a source label a double-click calls AddContact(true); on any other label it calls
			// RemoveContact.
			if (ViewModel.IsSourceLabel)
			{
				ViewModel.AddContact(true);
			}
			else
			{
				ViewModel.RemoveContact();
			}
		}

		/// <summary>
		/// Ignores drops onto source or locked labels, payloads without a LabelViewModel, and a
		/// label dropped onto itself, and only then calls AddContact(false) on the target.
		/// </summary>
		private void DropContactItem(DragEventArgs eventArgs)
		{
			if (ViewModel == null
				|| ViewModel.IsSourceLabel
				|| ViewModel.IsLocked
				|| !eventArgs.Data.GetDataPresent(typeof(LabelViewModel)))
			{
				return;
			}

			var droppedItem = eventArgs.Data.GetData(typeof(LabelViewModel)) as LabelViewModel;
			if (droppedItem == null || droppedItem == ViewModel)
			{
				return;
			}

			ViewModel.AddContact(false);
		}
		
		/// <summary>
		/// For example, a non-source, non-empty label under the mouse shows the delete button on a
		/// WhiteSmoke background, while an empty locked label centres dark grey text.
		/// </summary>
		private void UpdateAppearance(bool mouseOver)
		{
			if (ViewModel == null)
			{
				return;
			}
			
			// Source labels are always left-aligned; other labels are centred only when empty or
			// locked.
			LabelViewbox.HorizontalAlignment = ViewModel.IsSourceLabel ? HorizontalAlignment.Left : ViewModel.IsEmpty || ViewModel.IsLocked ? HorizontalAlignment.Center : HorizontalAlignment.Left;
			ButtonDelete.Visibility = !ViewModel.IsSourceLabel && mouseOver && !ViewModel.IsEmpty ? Visibility.Visible : Visibility.Collapsed;
			Background = ViewModel.Selected || mouseOver ? Brushes.WhiteSmoke : Brushes.Transparent;
			TextBlock.Foreground = ViewModel.IsAttached || ViewModel.IsEmpty || ViewModel.IsLocked ? Brushes.DarkGray : Brushes.Black;
		}
	}
}
