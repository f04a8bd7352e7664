namespace JalneTro.DocumentParameter.Designer.Icons
{
    public partial class TextBoxIcon : IconBase
    {
        public TextBoxIcon()
        {
            InitializeComponent();
        }
    }
}
