/*
 * Builds the ribbon group for organization units with five buttons: save, cancel, create sibling,
 * create child and delete. The constructor takes each button's caption and tooltip from the shared
 * resources and enables it, but leaves its command empty, so a button does nothing until a command
 * is assigned to it. RaiseCanExecuteChanged then asks every assigned command to have its bound
 * controls requery whether it can run.
 */
using JalneTro.Core;
using JalneTro.Ribbon.Interface;

namespace JalneTro.Ribbon
{
    public class RibbonOrganizationGroupBox
        : RibbonGroupBox,
          IOrganizationUnitGroupBox
    {
        public RibbonOrganizationGroupBox()
        {
            this.Header = Resources.RibbonGroupOrganizationUnitHeader;

            // Save and cancel use the same resource strings as the profile and user group boxes,
            // so changing those resources changes every such group.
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

            this.CreateSiblingButton = new RibbonButtonControl
                                       {
                                           IsEnabled = true,
                                           Name = Resources.RibbonButtonTitleCreateSibling,
                                           Tooltip = Resources.RibbonButtonTitleCreateSiblingToolTip
                                       };

            this.CreateChildButton = new RibbonButtonControl
                                     {
                                         IsEnabled = true,
                                         Name = Resources.RibbonButtonTitleCreateChild,
                                         Tooltip = Resources.RibbonButtonTitleCreateChildToolTip
                                     };

            this.DeleteButton = new RibbonButtonControl
                                {
                                    IsEnabled = true,
                                    Name = Resources.RibbonButtonTitleDelete,
                                    Tooltip = Resources.RibbonButtonTitleDeleteToolTip
                                };
        }

        /// <summary>
        /// The button properties have public setters. Replacing a button after construction also
        /// replaces the caption and enabled state set in the constructor, unless the new button
        /// carries its own.
        /// </summary>
        public IRibbonButton SaveButton { get; set; }

        public IRibbonButton CancelButton { get; set; }

        public IRibbonButton CreateSiblingButton { get; set; }

        public IRibbonButton CreateChildButton { get; set; }

        public IRibbonButton DeleteButton { get; set; }

        /// <summary>
        /// The null-conditional operator skips buttons whose Command is still null, but a button
        /// property that has been set to null throws a NullReferenceException here.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            this.SaveButton.Command?.RaiseCanExecuteChanged();
            this.CancelButton.Command?.RaiseCanExecuteChanged();
            this.CreateSiblingButton.Command?.RaiseCanExecuteChanged();
            this.CreateChildButton.Command?.RaiseCanExecuteChanged();
            this.DeleteButton.Command?.RaiseCanExecuteChanged();
        }
    }
}
