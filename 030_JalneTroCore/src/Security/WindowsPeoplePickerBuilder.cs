using CubicOrange.Windows.Forms.ActiveDirectory;

namespace JalneTro.Core.Security
{
    /// <summary>
    /// Creates the Windows object picker dialogs used to pick directory users and groups.
    /// </summary>
    public static class WindowsPeoplePickerBuilder
    {
        /// <summary>
        /// A picker for one user.
        /// </summary>
        public static DirectoryObjectPickerDialog SingleUserPicker()
        {
            return new DirectoryObjectPickerDialog();
        }

        /// <summary>
        /// A picker for several users and groups.
        /// </summary>
        public static DirectoryObjectPickerDialog MultiUserAndGroupPicker()
        {
            return new DirectoryObjectPickerDialog();
        }
    }
}
