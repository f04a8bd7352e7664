/*
 * Builds the ribbon group for scheduled changes with three buttons: schedule changes, change the
 * schedule date and discard scheduled changes. The constructor sets the header, fills in each
 * button's caption and tooltip from the resources and enables the button. Commands are attached
 * later through the button properties, and RaiseCanExecuteChanged asks each attached command to
 * refresh its bound controls.
 */
using JalneTro.Core;
using JalneTro.Ribbon.Interface;

namespace JalneTro.Ribbon
{
    public class RibbonSchedulingGroupBox
        : RibbonGroupBox,
            ISchedulingGroupBox
    {
        public RibbonSchedulingGroupBox()
        {
            this.Header = Resources.RibbonGroupScheduling;

            this.ScheduleButton = new RibbonButtonControl
                                  {
                                      IsEnabled = true,
                                      Name = Resources.RibbonButtonTitleScheduleChanges,
                                      Tooltip = Resources.RibbonButtonTitleScheduleChangesToolTip
                                  };

            this.ChangeDateButton = new RibbonButtonControl
                                    {
                                        IsEnabled = true,
                                        Name = Resources.RibbonButtonTitleChangeScheduleDate,
                                        Tooltip = Resources.RibbonButtonTitleChangeScheduleDateToolTip
                                    };

            this.DiscardButton = new RibbonButtonControl
                                 {
                                     IsEnabled = true,
                                     Name = Resources.RibbonButtonTitleDiscardScheduledChanges,
                                     Tooltip = Resources.RibbonButtonTitleDiscardScheduledChangesToolTip
                                 };
        }

        public IRibbonButton ScheduleButton { get; set; }

        public IRibbonButton ChangeDateButton { get; set; }

        public IRibbonButton DiscardButton { get; set; }

        /// <summary>
        /// Each non-null command raises CanExecuteChanged, so its bound controls call CanExecute
        /// again. Buttons without a command are skipped, but a null button property throws.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            this.ScheduleButton.Command?.RaiseCanExecuteChanged();
            this.ChangeDateButton.Command?.RaiseCanExecuteChanged();
            this.DiscardButton.Command?.RaiseCanExecuteChanged();
        }
    }
}
