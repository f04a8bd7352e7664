// Stand-in for the Active Directory object picker (ActiveDirectoryObjectPicker,
// CubicOrange.Windows.Forms.ActiveDirectory), which no registry serves. The real one shows the
// Windows object picker dialog; this one shows nothing and answers with the selection it was given.

using System.ComponentModel;
using System.Windows.Forms;

namespace CubicOrange.Windows.Forms.ActiveDirectory
{
    public class DirectoryObjectPickerDialog : Component
    {
        /// <summary>What the user picks in the next dialogs shown; null or empty: the user cancels.</summary>
        public static DirectoryObject[] Selection { get; set; }

        public DirectoryObject[] SelectedObjects { get; private set; } = new DirectoryObject[0];

        public DialogResult ShowDialog() => ShowDialog(null);

        public DialogResult ShowDialog(IWin32Window owner)
        {
            if (Selection == null || Selection.Length == 0)
            {
                return DialogResult.Cancel;
            }

            SelectedObjects = (DirectoryObject[])Selection.Clone();
            return DialogResult.OK;
        }
    }
}
