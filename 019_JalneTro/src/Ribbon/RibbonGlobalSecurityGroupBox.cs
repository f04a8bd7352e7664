/*
 * Ribbon group for global security administration. It holds three buttons plus two standalone
 * DelegateCommand properties that are not tied to any button in this class. RaiseCanExecuteChanged
 * refreshes both the standalone commands and the commands of the three buttons, checking each one
 * for null.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using JalneTro.Core;
using JalneTro.Ribbon.Interface;

namespace JalneTro.Ribbon
{
    public class RibbonGlobalSecurityGroupBox : RibbonGroupBox, IGlobalSecurityGroupBox
    {
        public RibbonGlobalSecurityGroupBox()
        {
            this.AddSecurityGroupSplitButton = new RibbonButtonControl { IsEnabled = true, Name = JalneTro.Core.Resources.RibbonButtonAddSecurityGroup, Tooltip = JalneTro.Core.Resources.RibbonButtonAddSecurityGroupToolTip };
            this.RemoveSecurityGroupButton = new RibbonButtonControl { IsEnabled = true, Name = JalneTro.Core.Resources.RibbonButtonRemoveSecurityGroup, Tooltip = JalneTro.Core.Resources.RibbonButtonRemoveSecurityGroupToolTip };
            this.AddOnlineSecurityAccountButton = new RibbonButtonControl { IsEnabled = true, Name = JalneTro.Core.Resources.RibbonButtonAddSecurityGroup, Tooltip = JalneTro.Core.Resources.RibbonButtonAddSecurityGroupToolTip };
        }

        /// <summary>
        /// The constructor never assigns these two commands. They start as null and are skipped by
        /// RaiseCanExecuteChanged until a caller sets them.
        /// </summary>
        public DelegateCommand AddWindowsSecurityGroupCommand { get; set; }
        public DelegateCommand AddJalneTroSecurityGroupCommand { get; set; }

        public IRibbonButton AddSecurityGroupSplitButton { get; set; }
        public IRibbonButton AddOnlineSecurityAccountButton { get; set; }

        public IRibbonButton RemoveSecurityGroupButton { get; set; }

        /// <summary>
        /// The standalone commands are checked directly rather than through a button's Command.
        /// That is why this method refreshes up to five commands, not three.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            if (this.AddWindowsSecurityGroupCommand != null)
            {
                this.AddWindowsSecurityGroupCommand.RaiseCanExecuteChanged();
            }
            if (this.AddJalneTroSecurityGroupCommand != null)
            {
                this.AddJalneTroSecurityGroupCommand.RaiseCanExecuteChanged();
            }
            if (this.AddSecurityGroupSplitButton.Command != null)
            {
                this.AddSecurityGroupSplitButton.Command.RaiseCanExecuteChanged();
            }
            if (this.RemoveSecurityGroupButton.Command != null)
            {
                this.RemoveSecurityGroupButton.Command.RaiseCanExecuteChanged();
            }
            if (this.AddOnlineSecurityAccountButton.Command != null)
            {
                this.AddOnlineSecurityAccountButton.Command.RaiseCanExecuteChanged();
            }
        }
    }
}
