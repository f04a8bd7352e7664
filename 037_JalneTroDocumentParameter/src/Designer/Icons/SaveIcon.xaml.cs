namespace JalneTro.DocumentParameter.Designer.Icons
{
    public partial class SaveIcon : IconBase
    {
        /// <summary>
        /// Base defaults run first, so values set in XAML override them.
        /// </summary>
        public SaveIcon()
        {
            InitializeComponent();
        }
    }
}
