namespace JalneTro.DocumentParameter.Designer.Icons
{
    public partial class TextBlockIcon : IconBase
    {
        public TextBlockIcon()
        {
            InitializeComponent();
        }
    }
}
