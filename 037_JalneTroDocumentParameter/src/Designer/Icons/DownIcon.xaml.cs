/*
 * Icon control built by InitializeComponent; sizing, hover and click come from IconBase.
 */
namespace JalneTro.DocumentParameter.Designer.Icons
{
    public partial class DownIcon : IconBase
    {
        public DownIcon()
        {
            InitializeComponent();
        }
    }
}
