using Microsoft.Practices.Prism.Commands;

namespace JalneTro.Ribbon.Interface
{
    public interface IGlobalSecurityGroupBox : IRibbonGroupBox
    {
        /// <summary>
        /// Acts as a split button whose drop-down items run the two commands below.
        /// </summary>
        IRibbonButton AddSecurityGroupSplitButton { get; set; }
        DelegateCommand AddJalneTroSecurityGroupCommand { get; set; }
        DelegateCommand AddWindowsSecurityGroupCommand { get; set; }
        IRibbonButton RemoveSecurityGroupButton { get; set; }
    }
}
