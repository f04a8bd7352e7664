/*
 * Builds the ribbon group for user administration with four buttons: AssignAdUserButton, new user,
 * copy user and delete user. Each button is enabled and starts without a command. It uses one
 * resource for both its name and its tooltip. RaiseCanExecuteChanged lets the assigned commands
 * refresh their bound controls.
 */
using JalneTro.Core;
using JalneTro.Ribbon.Interface;

namespace JalneTro.Ribbon
{
    public class RibbonUserAdministrationGroupBox
        : RibbonGroupBox,
          IUserAdministrationGroupBox
    {
        public RibbonUserAdministrationGroupBox()
        {
            this.Header = Resources.RibbonGroupOrganizationUnitHeader;

            this.AssignAdUserButton = new RibbonButtonControl
                                      {
                                          IsEnabled = true,
                                          Name = Resources.RibbonButtonTitleAssignAdUser,
                                          Tooltip = Resources.RibbonButtonTitleAssignAdUser
                                      };

            this.NewUserButton = new RibbonButtonControl
                                 {
                                     IsEnabled = true,
                                     Name = Resources.RibbonButtonTitleNewUser,
                                     Tooltip = Resources.RibbonButtonTitleNewUser
                                 };

            this.CopyUserButton = new RibbonButtonControl
                                  {
                                      IsEnabled = true,
                                      Name = Resources.RibbonButtonTitleCopyUser,
                                      Tooltip = Resources.RibbonButtonTitleCopyUser
                                  };

            this.DeleteUserButton = new RibbonButtonControl
                                    {
                                        IsEnabled = true,
                                        Name = Resources.RibbonButtonTitleDeleteUser,
                                        Tooltip = Resources.RibbonButtonTitleDeleteUser
                                    };
        }

        /// <summary>
        /// The properties are typed as IRibbonButton, so the public setter accepts any
        /// implementation, not only RibbonButtonControl.
        /// </summary>
        public IRibbonButton AssignAdUserButton { get; set; }

        public IRibbonButton NewUserButton { get; set; }

        public IRibbonButton CopyUserButton { get; set; }

        public IRibbonButton DeleteUserButton { get; set; }

        /// <summary>
        /// Goes through all four buttons in declaration order and skips any whose Command is null.
        /// A null button property throws a NullReferenceException.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            this.AssignAdUserButton.Command?.RaiseCanExecuteChanged();
            this.NewUserButton.Command?.RaiseCanExecuteChanged();
            this.CopyUserButton.Command?.RaiseCanExecuteChanged();
            this.DeleteUserButton.Command?.RaiseCanExecuteChanged();
        }
    }
}
