namespace JalneTro.DocumentParameter.Designer.Icons
{
    public partial class UndoIcon : IconBase
    {
        public UndoIcon()
        {
            InitializeComponent();
        }
    }
}
