/*
 * Declares three ways to add an account to a permission dialog view model; only the
 * directory-object variant returns a bool.
 */
using CubicOrange.Windows.Forms.ActiveDirectory;
using JalneTro.Core.JalneTroService;

namespace JalneTro.Core.Security.ViewModels
{
    public interface IPermissionDlgViewModel
    {
        bool AddDirectoryObject(DirectoryObject directoryEntry);
        void AddUserObject(PeoplePickerItem userObject);
        void AddSecurityAccount(SecurityAccount userObject);
    }
}
