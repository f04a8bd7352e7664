/*
 * Hosts the contact conflict resolution screen in a window created per import, with its view model
 * injected through ViewViewModel. OK and Cancel set DialogResult and hide the window, and a close
 * is also turned into a hide. Whenever a binding target inside raises TargetUpdated, the default
 * button's IsEnabled binding is re-read.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using JalneTro.RecipientAddresses.ViewModel;
using JalneTro.Shared;

namespace JalneTro.RecipientAddresses.View
{
    /// <summary>
    /// Interaction logic for ContactConflictResolveDialog.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy( CreationPolicy.NonShared )]
    public partial class ContactConflictResolveDialog : Window
    {
        #region Construction and Destruction

        public ContactConflictResolveDialog()
        {
            this.InitializeComponent();
        }

        #endregion //Construction and Destruction

        #region Methods (Overrides)

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            // Cancelling the close keeps this instance alive; the window is hidden rather than
            // closed.
            e.Cancel = true;
            this.Hide();
        }

        #endregion //Methods (Overrides)

        #region Methods (Events)

        private void buttonOk_Click( object sender, RoutedEventArgs e )
        {
            this.DialogResult = true;
            this.Hide();
        }

        private void buttonCancel_Click( object sender, RoutedEventArgs e )
        {
            this.DialogResult = false;
            this.Hide();
        }

        private void Window_TargetUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            // Searches the sender's visual tree for the first IsDefault button and forces its
            // IsEnabled binding to re-read its source. If no such button or binding exists,
            // nothing happens.
            if (FindDefaultButton(sender as DependencyObject) is Button defaultButton)
            {
                var expression = defaultButton.GetBindingExpression(Button.IsEnabledProperty);
                expression?.UpdateTarget();
            }
        }

        private static DependencyObject FindDefaultButton(DependencyObject obj)
        {
            if (obj != null)
            {
                // Depth-first walk in which each child is tested before its own descendants and
                // before later siblings, so the first IsDefault button met wins. Returns null for
                // a null root or when none is found.
                for (int index = 0; index < VisualTreeHelper.GetChildrenCount(obj); index++)
                {
                    var childObject = VisualTreeHelper.GetChild(obj, index);

                    if (childObject is Button childButon && childButon.IsDefault)
                    {
                        return childButon;
                    }

                    DependencyObject item = FindDefaultButton(childObject);
                    if (item != null)
                    {
                        return item;
                    }
                }
            }
            return null;
        }
        #endregion

        #region Properties

        /// <summary>
        /// The imported view model becomes the DataContext; the getter yields null if DataContext
        /// holds any other type.
        /// </summary>
        [Import]
        public ContactConflictResolveViewModel ViewViewModel
        {
            get { return this.DataContext as ContactConflictResolveViewModel; }
            set { this.DataContext = value; }
        }
        #endregion //Properties Declarations
    }
}
