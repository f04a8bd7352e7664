/*
 * Describes one account's rights on an item for binding: its SID, account id and type, display
 * text, and whether it may modify or use the item. The icon is derived from AccountType, so that
 * setter also announces ImageSource. Clone builds a new instance and copies all six values through
 * ApplyProperties.
 */
using JalneTro.Controls.Helper;
using JalneTro.Core;
using JalneTro.Shared.Enum;
using JalneTro.UI.Components.Infrastructure;
using System;
using System.Windows.Media.Imaging;

namespace JalneTro.AddIn.Shared.Snippets.ViewModel
{
    public class PermissionViewModel : BaseViewModel
    {
        /// <summary>
        /// Each icon is created lazily on first access and then shared by every instance, so a list
        /// of many permissions loads each bitmap only once.
        /// </summary>
        private static readonly Lazy<BitmapImage> s_jalneTroUserGroupImage =
            new Lazy<BitmapImage>(() => new BitmapImage(new Uri(StaticResources.AccountTypeIconJalneTroUserGroupSmall, UriKind.Relative)));
        private static readonly Lazy<BitmapImage> s_userImage =
            new Lazy<BitmapImage>(() => new BitmapImage(new Uri(StaticResources.AccountTypeIconUserSmall, UriKind.Relative)));

        private string _sID;
        private bool _hasModifyPermission;
        private bool _hasUsingPermission;
        private AccountTypeEnum _accountType;
        private Guid _accountId;
        private string _text;

        public string SID
        {
            get => _sID;
            set => RaisePropertyChanged(ref _sID, value);
        }

        public bool HasModifyPermission
        {
            get => _hasModifyPermission;
            set => RaisePropertyChanged(ref _hasModifyPermission, value);
        }

        public bool HasUsingPermission
        {
            get => _hasUsingPermission;
            set => RaisePropertyChanged(ref _hasUsingPermission, value);
        }

        public AccountTypeEnum AccountType
        {
            get => _accountType;
            set
            {
                // ImageSource has no backing field, so it is announced here after the type
                // changes; otherwise a bound icon would keep showing the previous account type.
                RaisePropertyChanged(ref _accountType, value);
                RaisePropertyChanged(nameof(ImageSource));
            }
        }

        public Guid AccountId
        {
            get => _accountId;
            set => RaisePropertyChanged(ref _accountId, value);
        }

        public string Text
        {
            get => _text;
            set => RaisePropertyChanged(ref _text, value);
        }

        /// <summary>
        /// Any account type other than JalneTroUserGroup falls back to the user icon.
        /// </summary>
        public BitmapImage ImageSource => AccountType == AccountTypeEnum.JalneTroUserGroup ? s_jalneTroUserGroupImage.Value : s_userImage.Value;

        internal PermissionViewModel Clone()
        {
            var otherPermission = new PermissionViewModel();

            ApplyProperties(this, otherPermission);

            return otherPermission;
        }

        /// <summary>
        /// Every assignment goes through the target's setters, so the target raises its own change
        /// notifications, including ImageSource via AccountType.
        /// </summary>
        private void ApplyProperties(PermissionViewModel source, PermissionViewModel target)
        {
            target.AccountId = source.AccountId;
            target.AccountType = source.AccountType;
            target.HasModifyPermission = source.HasModifyPermission;
            target.HasUsingPermission = source.HasUsingPermission;
            target.SID = source.SID;
            target.Text = source.Text;
        }
    }
}
