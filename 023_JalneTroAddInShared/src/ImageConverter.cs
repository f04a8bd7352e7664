using System.Drawing;
using System.Windows.Forms;

namespace JalneTro.AddIn.Shared
{
    /// <summary>
    /// Converts images into the picture objects the ribbon shows.
    /// </summary>
    public class ImageConverter : AxHost
    {
        private ImageConverter() : base(null)
        {
        }

        public static stdole.IPictureDisp Convert(Image image)
        {
            return image == null ? null : (stdole.IPictureDisp)GetIPictureDispFromPicture(image);
        }
    }
}
