/*
 * Shows recipient details in a window created per import, whose DataContext must be set to a
 * RecipientDetailsViewModel from outside. A button toggles the view model between full and simple
 * detail forms and relabels itself. OK hands the view model's ContactItem to its
 * RecipientDialogViewModel before accepting, and closing only hides the window.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

using JalneTro.RecipientAddresses.ViewModel;
using JalneTro.Shared;

namespace JalneTro.RecipientAddresses.View
{
    /// <summary>
    /// Interaction logic for RecipientDetailsDialog.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy( CreationPolicy.NonShared )]
    public partial class RecipientDetailsDialog : Window
    {
        public RecipientDetailsDialog()
        {
            this.InitializeComponent();
            this.Loaded += this.RecipientDetailsDialog_Loaded;
            // The active skin's accent color is stored in the window resources under AccentColor,
            // where XAML can look it up by that key.
            this.Resources["AccentColor"] = JalneTro.Core.Settings.SkinColorDefintions.GetColorForActiveSkin();
        }

        private void RecipientDetailsDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // The label is first set on Loaded, by which time the view model is expected to be the
            // DataContext.
            SetBtnDetailContent();
        }

        #region Properties

        public RecipientDetailsViewModel ViewViewModel
        {
            get { return this.DataContext as RecipientDetailsViewModel; }
        }

        #endregion //Properties Declarations


        #region Methods (Overrides)

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            e.Cancel = true;
            this.Hide();
        }

        #endregion //Methods (Overrides)

        #region Methods (Events)

        private void buttonOk_Click( object sender, RoutedEventArgs e )
        {
            var recipientDialogViewModel = this.ViewViewModel.RecipientDialogViewModel;
            // The contact is handed over before DialogResult is set, so it is in place by the time
            // the dialog reports success.
            recipientDialogViewModel.SetContactListItem(this.ViewViewModel.ContactItem);
            this.DialogResult = true;
        }

        private void buttonCancel_Click( object sender, RoutedEventArgs e )
        {
            this.DialogResult = false;
        }

        private void buttonDetail_Click (object sender, RoutedEventArgs e )
        {
            if (this.ViewViewModel != null)
            {
                // After the form mode flips, the button label is refreshed to match it.
                this.ViewViewModel.FullDetailMode = !this.ViewViewModel.FullDetailMode;
                SetBtnDetailContent();
            }
        }

        private void SetBtnDetailContent()
        {
            // The label names the form to switch to: in full mode it offers the simple form, and
            // in simple mode the full form.
            if (this.ViewViewModel.FullDetailMode)
            {
                this.buttonDetail.Content = JalneTro.RecipientAddresses.Resources.LabelShowSimpleForm;
            }
            else
            {
                this.buttonDetail.Content = JalneTro.RecipientAddresses.Resources.LabelShowFullForm;
            }
        }
        #endregion
    }
}
