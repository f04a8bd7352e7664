/*
 * Modal dialog that binds one text box to its view model and accepts the entry only when it is not
 * blank and not already among the view model's used expressions.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JalneTro.AddIn.Word.OfferOfEvidence.Business;
using JalneTro.AddIn.Word.OfferOfEvidence.ViewModel;

namespace JalneTro.AddIn.Word.OfferOfEvidence.View {
    /// <summary>
    /// Interaction logic for EnterSimpleStringWindow.xaml
    /// </summary>
    public partial class EnterSimpleStringWindow : Window {

        private readonly EnterSimpleStringViewModel dialogViewModel;

        public EnterSimpleStringWindow(EnterSimpleStringViewModel dialogViewModel) {
            InitializeComponent();
            this.dialogViewModel = dialogViewModel;
            this.DataContext = dialogViewModel;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e) {
            // The duplicate check runs first, so a used value shows a warning and keeps the dialog
            // open.
            if (dialogViewModel.UsedExpressions.Contains(dialogViewModel.EnteredText)) {
                MessageBox.Show(dialogViewModel.AlreadyUsedMessage, dialogViewModel.WindowTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Setting DialogResult closes the window and makes ShowDialog return true; blank text
            // leaves the dialog open without any message.
            if (!String.IsNullOrWhiteSpace(dialogViewModel.EnteredText)) {
                    DialogResult = true;
            }
        }

        /// <summary>
        /// Runs on every activation, so the text box regains focus whenever the window returns to
        /// the front.
        /// </summary>
        private void Window_Activated_1(object sender, EventArgs e) {
            SimpleStringTextBox.Focus();
        }
    }
}
