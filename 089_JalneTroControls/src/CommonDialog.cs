using System.Collections.Generic;
using System.Windows.Forms;

namespace JalneTro.Controls
{
    /// <summary>
    /// Open and save file dialog over the Windows Forms dialogs. After ShowOpen or ShowSave,
    /// FileName holds the chosen file, or is empty when the dialog was cancelled.
    /// </summary>
    public class CommonDialog
    {
        public List<FilterEntry> Filter { get; } = new List<FilterEntry>();

        public string FileName { get; set; }

        public string Title { get; set; }

        public string DefaultExtension { get; set; }

        public string InitialDirectory { get; set; }

        public void ShowOpen()
        {
            using (var dialog = new OpenFileDialog())
                Show(dialog);
        }

        public void ShowSave()
        {
            using (var dialog = new SaveFileDialog())
                Show(dialog);
        }

        private void Show(FileDialog dialog)
        {
            dialog.Filter = string.Join("|", Filter);
            dialog.Title = Title;
            dialog.DefaultExt = DefaultExtension;
            dialog.InitialDirectory = InitialDirectory;
            FileName = dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : string.Empty;
        }
    }
}
