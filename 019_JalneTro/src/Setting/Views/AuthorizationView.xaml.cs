/*
 * Exported through MEF as a user control whose ViewModel property is filled by import and stored
 * directly in DataContext, so the XAML bindings resolve against the AuthorizationController.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Microsoft.Practices.Prism.MefExtensions.Attributes;
using JalneTro.Setting.Controller;

namespace JalneTro.Setting.Views
{
    /// <summary>
    ///     Interaction logic for AuthorizationView.xaml.
    /// </summary>
    [Export(typeof(AuthorizationView))]
    public partial class AuthorizationView : UserControl
    {
        public AuthorizationView()
        {
            InitializeComponent();
        }

        [Import]
        public AuthorizationController ViewModel
        {
            // Yields null when DataContext holds anything other than an AuthorizationController.
            get { return DataContext as AuthorizationController; }
            set { DataContext = value; }
        }
    }
}
