using System.Collections.Generic;
using System.Linq;
using System.Windows;
using JalneTro.Core.JalneTroService;

namespace JalneTro.Core.Security.ViewModels
{
    /// <summary>
    /// Moves template permissions into the permission dialog and back: the using right is
    /// Permission.Use, the modifying right Permission.Modify.
    /// </summary>
    public static class ViewModelDataMapper
    {
        /// <summary>
        /// Defines the two template rights, shows one account per permission and selects the
        /// first. Permissions without account are left out. Read-only locks every right.
        /// </summary>
        public static void ConfigureViewModel(PermissionDlgViewModel viewModel, List<TemplatePermission> permissions, bool showOrganizationUnits, bool readOnly)
        {
            viewModel.DefinePermissions(new List<PermissionItemConfig>
            {
                new PermissionItemConfig { Permission = Permission.Use, Title = Resources.PermissionDialogUseTemplate, InitChecked = true, InitLocked = readOnly },
                new PermissionItemConfig { Permission = Permission.Modify, Title = Resources.PermissionDialogModifyTemplate, InitChecked = false, InitLocked = readOnly }
            });
            viewModel.OrganizationUnitsVisible = showOrganizationUnits ? Visibility.Visible : Visibility.Collapsed;

            viewModel.Accounts.Clear();
            foreach (var permission in permissions.Where(x => x.Account != null))
            {
                var account = new Account
                {
                    Id = permission.Account.Id,
                    AccountType = permission.Account.AccountType,
                    LoginName = permission.Account.LoginName,
                    Name = permission.Account.Name,
                    SID = permission.Account.SID
                };
                account.Permissions.Add(new PermissionItem { Permission = Permission.Use, Title = Resources.PermissionDialogUseTemplate, IsChecked = permission.HasUsingPermission, IsLocked = readOnly });
                account.Permissions.Add(new PermissionItem { Permission = Permission.Modify, Title = Resources.PermissionDialogModifyTemplate, IsChecked = permission.HasModifyPermission, IsLocked = readOnly });
                viewModel.Accounts.Add(account);
            }

            viewModel.SelectedAccount = viewModel.Accounts.FirstOrDefault();
        }

        /// <summary>
        /// Replaces the permissions with those of the dialog; an account without any checked
        /// right is dropped.
        /// </summary>
        public static void SaveViewModel(PermissionDlgViewModel viewModel, List<TemplatePermission> permissions)
        {
            permissions.Clear();
            foreach (var account in viewModel.Accounts.Where(x => x.Permissions.Any(p => p.IsChecked)))
            {
                permissions.Add(new TemplatePermission
                {
                    Account = new SecurityAccount { Id = account.Id, AccountType = account.AccountType, LoginName = account.LoginName, Name = account.Name, SID = account.SID },
                    HasUsingPermission = account.Permissions.Any(p => p.Permission == Permission.Use && p.IsChecked),
                    HasModifyPermission = account.Permissions.Any(p => p.Permission == Permission.Modify && p.IsChecked)
                });
            }
        }
    }
}
