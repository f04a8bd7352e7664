using System.Windows.Forms;

namespace JalneTro.Controls.Helper
{
    /// <summary>
    /// Shows Windows Forms message boxes.
    /// </summary>
    public static class MessageBoxManager
    {
        public static DialogResult ShowMessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }
    }
}
