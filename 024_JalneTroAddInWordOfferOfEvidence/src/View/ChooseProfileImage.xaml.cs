/*
 * A WPF dialog that loads the current profile through its view model when shown, and closes with a
 * true dialog result when its button is clicked.
 */
using JalneTro.AddIn.Word.OfferOfEvidence.ViewModel;
using System.Windows;

namespace JalneTro.AddIn.Word.OfferOfEvidence.View
{
  public partial class ChooseProfileImage : Window
  {
    public ChooseProfileImage()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Returns null when the DataContext is unset or holds another type.
    /// </summary>
    public ChooseProfileImageViewModel ViewModel
    {
      get { return this.DataContext as ChooseProfileImageViewModel; }
      set { this.DataContext = value; }
    }

    /// <summary>
    /// Does nothing when no view model has been set.
    /// </summary>
    private void Window_Loaded(object sender, RoutedEventArgs e) => ViewModel?.LoadCurrentProfileAsync();    

    private void Button_Click_1(object sender, RoutedEventArgs e)
    {
      // WPF allows setting DialogResult only on a window opened with ShowDialog.
      DialogResult = true;
      Close();
    }
  }
}
