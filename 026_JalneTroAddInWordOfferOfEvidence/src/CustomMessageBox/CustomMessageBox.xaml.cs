/*
 * Shows a modal WPF message box bound to a CustomMessageBoxViewModel and parented to a native
 * window handle. Clicking a button stores that button's Tag in the view model's SelectedButton, so
 * the caller reads the choice from the view model after the dialog returns.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using JalneTro.Core.Helper;

namespace JalneTro.AddIn.Word.OfferOfEvidence.CustomMessageBox
{
    public partial class CustomMessageBox : System.Windows.Window
    {
        public static bool? ShowDialog(CustomMessageBoxViewModel viewModel, IntPtr ownerWindow)
        {
            var win = new CustomMessageBox
            {
                DataContext = viewModel
            };

            return DialogHelper.ShowDialog(win, ownerWindow, true);
        }

        public CustomMessageBox()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ((CustomMessageBoxViewModel)DataContext).SelectedButton = ((System.Windows.Controls.Button)sender).Tag;
            // Every button click sets the result to true, so the caller learns which button was
            // pressed only from SelectedButton.
            DialogResult = true;
            Close();
        }
    }
}
