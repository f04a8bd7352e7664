/*
 * Builds a user ribbon group with save and cancel buttons, enabled and captioned from the shared
 * save and cancel resources, but without commands. Unlike most of the sibling groups, its header
 * is a literal string rather than a resource.
 */
using JalneTro.Core;
using JalneTro.Ribbon.Interface;

namespace JalneTro.Ribbon
{
    public class RibbonUserGroupBox
        : RibbonGroupBox,
          IUserGroupBox
    {
        public RibbonUserGroupBox()
        {
            this.Header = "*User";

            this.SaveButton = new RibbonButtonControl
                              {
                                  IsEnabled = true,
                                  Name = Resources.RibbonButtonTitleSave,
                                  Tooltip = Resources.RibbonButtonTitleSaveToolTip
                              };

            this.CancelButton = new RibbonButtonControl
                                {
                                    IsEnabled = true,
                                    Name = Resources.RibbonButtonTitleCancelProcessing,
                                    Tooltip = Resources.RibbonButtonTitleCancelProcessingToolTip
                                };
        }

        public IRibbonButton SaveButton { get; set; }

        public IRibbonButton CancelButton { get; set; }

        /// <summary>
        /// A null Command is skipped, so calling this before the commands are assigned raises
        /// nothing.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            this.SaveButton.Command?.RaiseCanExecuteChanged();
            this.CancelButton.Command?.RaiseCanExecuteChanged();
        }
    }
}
