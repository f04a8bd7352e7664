/*
 * Shows a designer preview of a Button control by creating the XAML-defined Button and setting its
 * content to the control's Label.
 */
using System.Windows.Controls;
using JalneTro.DocumentParameter.ViewComponents.Controls;

namespace JalneTro.DocumentParameter.Designer.Controls
{
    /// <summary>
    /// Interaction logic for DocumentParameterButton.xaml
    /// </summary>
    public partial class DocumentParameterButton : UserControl
    {
        public DocumentParameterButton(ViewComponents.Controls.Button control)
        {
            InitializeComponent();
            this.Button.Content = control.Label;
        }
    }
}
