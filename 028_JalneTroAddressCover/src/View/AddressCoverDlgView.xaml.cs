using System.Windows;
using System.Windows.Input;
using JalneTro.AddressCover.ViewModel;

namespace JalneTro.AddressCover.View
{
	/// <summary>
	/// Interaction logic for AddressCoverDlgView.xaml
	/// </summary>
	public partial class AddressCoverDlgView : Window
	{
		public AddressCoverDlgView()
		{
			InitializeComponent();
		}

		private void Label_OnMouseUp(object sender, MouseButtonEventArgs e)
		{
			var label = (LabelViewModel)((FrameworkElement)sender).DataContext;

			if ((Keyboard.Modifiers & ModifierKeys.Control) > 0)
			{
				label.MultipleSelectOne();
			}
			else if ((Keyboard.Modifiers & ModifierKeys.Shift) > 0)
			{
				label.MultipleSelectRange();
			}
			else
			{
				label.Select();
			}
		}

		private void Ok_OnClick(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}
	}
}
