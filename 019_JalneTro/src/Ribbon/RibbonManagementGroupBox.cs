/*
 * Ribbon group for organization management under its management header, with permission,
 * share-profile and signature-profile buttons created enabled. RaiseCanExecuteChanged refreshes
 * the command of each of the three buttons that has one.
 */
using System.Windows;
using Microsoft.Practices.Prism.ViewModel;
using JalneTro.Core.Extensions;
using JalneTro.Core;
using JalneTro.Ribbon.Interface;

namespace JalneTro.Ribbon
{
    public class RibbonManagementGroupBox : RibbonGroupBox, IManagementGroupBox
    {
        public RibbonManagementGroupBox()
        {
            this.Header = JalneTro.Core.Resources.RibbonGroupOrganizationManagementHeader;
            this.PermissionButton = new RibbonButtonControl { IsEnabled = true, Name = JalneTro.Core.Resources.RibbonButtonTitlePermission, Tooltip = JalneTro.Core.Resources.RibbonButtonTitlePermissionToolTip };
            this.ShareProfileButton = new RibbonButtonControl { IsEnabled = true, Name = JalneTro.Core.Resources.RibbonButtonTitleShareProfile, Tooltip = JalneTro.Core.Resources.RibbonButtonTitleShareProfileToolTip };
            this.ManageSignatureProfileButton = new RibbonButtonControl { IsEnabled = true, Name = JalneTro.Core.Resources.RibbonButtonTitleManageSignatureProfile, Tooltip = JalneTro.Core.Resources.RibbonButtonTitleManageSignatureProfile };
        }

        public IRibbonButton PermissionButton { get; set; }
        public IRibbonButton ShareProfileButton { get; set; }
        public IRibbonButton ManageSignatureProfileButton { get; set; }

        /// <summary>
        /// The three checks are independent: a button without a command is skipped while the others
        /// still refresh. With all three wired, three notifications go out in declaration order.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            if (this.PermissionButton.Command != null)
            {
                this.PermissionButton.Command.RaiseCanExecuteChanged();
            }
            if (this.ShareProfileButton.Command != null)
            {
                this.ShareProfileButton.Command.RaiseCanExecuteChanged();
            }
            if (this.ManageSignatureProfileButton.Command != null)
            {
                this.ManageSignatureProfileButton.Command.RaiseCanExecuteChanged();
            }
        }
    }
}
