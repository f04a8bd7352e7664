using System;
using System.Collections.ObjectModel;
using JalneTro.Shared.Enum;

namespace JalneTro.Core.Security.ViewModels
{
    /// <summary>
    /// An account in the permission dialog with the rights it has there.
    /// </summary>
    public class Account
    {
        public Account()
        {
            Permissions = new ObservableCollection<PermissionItem>();
        }

        public Guid Id { get; set; }

        public AccountTypeEnum AccountType { get; set; }

        public string LoginName { get; set; }

        public string Name { get; set; }

        public string SID { get; set; }

        public ObservableCollection<PermissionItem> Permissions { get; }
    }
}
