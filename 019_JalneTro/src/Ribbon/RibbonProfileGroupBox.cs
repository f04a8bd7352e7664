/*
 * Builds the ribbon group for profiles with seven buttons: save, cancel, assign an organization
 * unit, new, copy and delete profile, and a default e-mail profile button. Each button gets its
 * caption and tooltip from the shared resources and starts enabled, with no command attached. The
 * code that owns the commands assigns them to the button properties and calls
 * RaiseCanExecuteChanged when the conditions behind those commands change, so the ribbon
 * re-evaluates which buttons can run.
 */
using System.Windows;

using Fluent;

using JalneTro.Core;
using JalneTro.Ribbon.Interface;

namespace JalneTro.Ribbon
{
    /// <summary>
    /// Implements IProfileGroupBox, so callers that hold only the interface can reach the buttons
    /// without referring to this concrete group box type.
    /// </summary>
    public class RibbonProfileGroupBox
        : RibbonGroupBox,
            IProfileGroupBox
    {
        public RibbonProfileGroupBox()
        {
            this.Header = Resources.RibbonGroupProfileHeader;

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

            this.AssignOrganizationUnitButton = new RibbonButtonControl
                                                {
                                                    IsEnabled = true,
                                                    Name = Resources.RibbonButtonTitleAssignOrganizationUnit,
                                                    Tooltip = Resources.RibbonButtonTitleAssignOrganizationUnitToolTip
                                                };

            this.NewProfileButton = new RibbonButtonControl
                                    {
                                        IsEnabled = true,
                                        Name = Resources.RibbonButtonTitleNewProfile,
                                        Tooltip = Resources.RibbonButtonTitleNewProfileToolTip
                                    };

            this.CopyProfileButton = new RibbonButtonControl
                                     {
                                         IsEnabled = true,
                                         Name = Resources.RibbonButtonTitleCopyProfile,
                                         Tooltip = Resources.RibbonButtonTitleCopyProfileToolTip
                                     };

            this.DeleteProfileButton = new RibbonButtonControl
                                       {
                                           IsEnabled = true,
                                           Name = Resources.RibbonButtonTitleDeleteProfile,
                                           Tooltip = Resources.RibbonButtonTitleDeleteProfileToolTip
                                       };

            // IsChecked and Visibility are set to the values RibbonButtonControl already starts
            // with. Both assignments therefore hit the equality guard and raise no notification,
            // and the button begins unchecked and visible either way.
            this.DefaultEmailProfileButton = new RibbonButtonControl
                                             {
                                                 IsEnabled = true,
                                                 IsChecked = false,
                                                 Name = Resources.RibbonButtonTitleDefaultEmailProfile,
                                                 Tooltip = Resources.RibbonButtonTooltipDefaultEmailProfile,
                                                 Visibility = Visibility.Visible
                                             };
        }

        public IRibbonButton SaveButton { get; set; }

        public IRibbonButton CancelButton { get; set; }

        public IRibbonButton AssignOrganizationUnitButton { get; set; }

        public IRibbonButton NewProfileButton { get; set; }

        public IRibbonButton CopyProfileButton { get; set; }

        public IRibbonButton DeleteProfileButton { get; set; }

        /// <summary>
        /// This is the only button in these group boxes given an explicit IsChecked value; the
        /// checked state lives on the button object, not on this group.
        /// </summary>
        public IRibbonButton DefaultEmailProfileButton { get; set; }

        /// <summary>
        /// Requeries all seven buttons in declaration order. A button that has no command yet is
        /// skipped, so calling this before the commands are wired raises nothing for that button.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            this.SaveButton.Command?.RaiseCanExecuteChanged();
            this.CancelButton.Command?.RaiseCanExecuteChanged();
            this.AssignOrganizationUnitButton.Command?.RaiseCanExecuteChanged();
            this.NewProfileButton.Command?.RaiseCanExecuteChanged();
            this.CopyProfileButton.Command?.RaiseCanExecuteChanged();
            this.DeleteProfileButton.Command?.RaiseCanExecuteChanged();
            this.DefaultEmailProfileButton.Command?.RaiseCanExecuteChanged();
        }
    }
}
