/*
 * Code-behind for a Fluent ribbon group box; its constructor only loads the layout and bindings
 * defined in XAML.
 */
using Fluent;

namespace JalneTro.Ribbon.Views
{
    /// <summary>
    /// Interaction logic for DocumentTemplatesGroupBox.xaml
    /// </summary>
    public partial class DocumentTemplatesGroupBox : Fluent.RibbonGroupBox
    {
        public DocumentTemplatesGroupBox()
        {
            InitializeComponent();
        }
    }
}
