// Stand-in for JalneTro.PreviewHandlerHost: the control that shows a file through its Windows shell preview handler.
// It holds the file name and shows it as text; no preview handler is loaded.
using System.Windows.Controls;

namespace JalneTro.PreviewHandlerHost
{
    public class PreviewHandlerControl : ContentControl
    {
        private string fileName;

        public string FileName
        {
            get => fileName;
            set
            {
                fileName = value;
                Content = value;
            }
        }

        public void ReleasePreview()
        {
            FileName = null;
        }
    }
}
