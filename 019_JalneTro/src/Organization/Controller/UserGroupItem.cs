using System;
using JalneTro.Shared.Enum;

namespace JalneTro.Organization.Controller
{
    /// <summary>
    /// A user or group in a list of accounts: Text is what the list shows, ImageSource the pack URI
    /// of its icon. An account from the directory that JalneTro does not know yet has AccountId
    /// Guid.Empty.
    /// </summary>
    public class UserGroupItem
    {
        public Guid AccountId { get; set; }

        public AccountTypeEnum AccountType { get; set; }

        public string SID { get; set; }

        public string Text { get; set; }

        public string LoginName { get; set; }

        public string ImageSource { get; set; }
    }
}
