namespace JalneTro.DocumentParameter.Designer.Icons
{
    /// <summary>
    /// Interaktionslogik für AddIcon.xaml
    /// </summary>
    public partial class AddIcon : IconBase
    {
        public AddIcon()
        {
            // Loads the icon's content from AddIcon.xaml; without it the control stays empty.
            this.InitializeComponent();
        }
    }
}
