namespace JalneTro.DocumentParameter.Designer.Icons
{
    public partial class UpIcon : IconBase
    {
        public UpIcon()
        {
            InitializeComponent();
        }
    }
}
