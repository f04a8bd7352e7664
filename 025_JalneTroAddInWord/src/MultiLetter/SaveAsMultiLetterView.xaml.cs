/*
 * Dialog window for the multi-letter save choice, bound to a SaveAsMultiLetterViewModel through
 * DataContext, that reports Yes, No, or a close without either button.
 */
using JalneTro.Core.Helper;
using System;
using System.Windows;
using System.Windows.Interop;

namespace JalneTro.AddIn.Word.MultiLetter
{
    /// <summary>
    /// Interaction logic for SaveAsMultiLetterView.xaml
    /// </summary>
    public partial class SaveAsMultiLetterView : Window
    {
        public bool Cancelled { get; private set; }

        public SaveAsMultiLetterView()
        {
            InitializeComponent();

            // Starts true so that closing the window any way other than the two buttons counts as
            // cancelled.
            Cancelled = true;
        }

        public SaveAsMultiLetterViewModel ViewViewModel
        {
            get => DataContext as SaveAsMultiLetterViewModel;
            set => this.DataContext = value;
        }

        void CmdYes(object sender, RoutedEventArgs e)
        {
            Cancelled = false;
            DialogResult = true;
            this.Close();
        }

        void CmdNo(object sender, RoutedEventArgs e)
        {
            Cancelled = false;
            DialogResult = false;
            this.Close();
        }
            
        /// <summary>
        /// A zero handle falls back to the plain WPF ShowDialog with no owner; otherwise
        /// DialogHelper shows the dialog owned by that window.
        /// </summary>
        public bool? ShowDialog(IntPtr ownerHWnd)
        {
            if (!Equals(ownerHWnd, IntPtr.Zero))
            {
                return DialogHelper.ShowDialog(this, ownerHWnd, true);
            }

            return this.ShowDialog();
        }
    }
}
