/*
 * Ribbon group for template administration that builds nine buttons, each enabled and given a
 * localized name and tooltip from the core resources. Header, visibility and enabled state come
 * from the RibbonGroupBox base. RaiseCanExecuteChanged walks the same nine buttons and asks each
 * button's command to re-raise its can-execute notification, so bound ribbon controls can re-query
 * whether they are enabled. A button whose Command is still null is skipped.
 */
using System.Windows;
using Microsoft.Practices.Prism.ViewModel;
using JalneTro.Core.Extensions;
using JalneTro.Core;
using JalneTro.Ribbon.Interface;

namespace JalneTro.Ribbon
{
    public class RibbonAdministrationGroupBox : RibbonGroupBox, IAdministrationGroupBox
    {
        /// <summary>
        /// Every button starts enabled. The group Header is not assigned here, so it keeps the base
        /// default of null until a caller sets it.
        /// </summary>
        public RibbonAdministrationGroupBox()
        {
            this.NewTemplateButton = new RibbonButtonControl { IsEnabled = true, Name = JalneTro.Core.Resources.RibbonButtonTitleNewTemplate, Tooltip = JalneTro.Core.Resources.RibbonButtonTitleNewTemplateToolTip };
            this.EditTemplateButton = new RibbonButtonControl { IsEnabled = true, Name = JalneTro.Core.Resources.RibbonButtonTitleEditTemplate, Tooltip = JalneTro.Core.Resources.RibbonButtonTitleEditTemplateToolTip };
            this.DeleteTemplateButton = new RibbonButtonControl { IsEnabled = true, Name = JalneTro.Core.Resources.RibbonButtonTitleDeleteTemplate, Tooltip = JalneTro.Core.Resources.RibbonButtonTitleDeleteTemplateToolTip };
            this.CopyMoveTemplateButton = new RibbonButtonControl { IsEnabled = true, Name = JalneTro.Core.Resources.RibbonButtonTitleCopyMoveTemplate, Tooltip = JalneTro.Core.Resources.RibbonButtonTitleCopyMoveTemplateToolTip };
            this.EditGroupButton = new RibbonButtonControl { IsEnabled = true, Name = JalneTro.Core.Resources.RibbonButtonTitleEditGroup, Tooltip = JalneTro.Core.Resources.RibbonButtonTitleEditGroupToolTip };
            this.TemplateUpButton = new RibbonButtonControl { IsEnabled = true, Name = JalneTro.Core.Resources.RibbonButtonTitleTemplateUp, Tooltip = JalneTro.Core.Resources.RibbonButtonTitleTemplateUpToolTip };
            this.TemplateDownButton = new RibbonButtonControl { IsEnabled = true, Name = JalneTro.Core.Resources.RibbonButtonTitleTemplateDown, Tooltip = JalneTro.Core.Resources.RibbonButtonTitleTemplateDownToolTip };
            this.GroupPermissionsButton = new RibbonButtonControl { IsEnabled = true, Name = JalneTro.Core.Resources.RibbonButtonTitleGroupPermissions, Tooltip = JalneTro.Core.Resources.RibbonButtonTooltipGroupPermissions };
            this.DistributeTemplates = new RibbonButtonControl { IsEnabled = true, Name = JalneTro.Core.Resources.RibbonButtonTitleDistribute, Tooltip = JalneTro.Core.Resources.RibbonButtonTooltipDistribute };
        }

        public IRibbonButton NewTemplateButton { get; set; }
        public IRibbonButton EditTemplateButton { get; set; }
        public IRibbonButton DeleteTemplateButton { get; set; }
        public IRibbonButton CopyMoveTemplateButton { get; set; }
        public IRibbonButton EditGroupButton { get; set; }
        public IRibbonButton TemplateUpButton { get; set; }
        public IRibbonButton TemplateDownButton { get; set; }
        public IRibbonButton DistributeTemplates { get; set; }
        public IRibbonButton GroupPermissionsButton { get; set; }

        /// <summary>
        /// A null Command is passed over rather than throwing. The button properties themselves
        /// must not be null: the constructor fills all nine, but each public setter lets a caller
        /// replace a button with null, and that would throw here.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            if (this.NewTemplateButton.Command != null)
            {
                this.NewTemplateButton.Command.RaiseCanExecuteChanged();
            }
            if (this.EditTemplateButton.Command != null)
            {
                this.EditTemplateButton.Command.RaiseCanExecuteChanged();
            }
            if (this.DeleteTemplateButton.Command != null)
            {
                this.DeleteTemplateButton.Command.RaiseCanExecuteChanged();
            }
            if (this.CopyMoveTemplateButton.Command != null)
            {
                this.CopyMoveTemplateButton.Command.RaiseCanExecuteChanged();
            }
            if (this.EditGroupButton.Command != null)
            {
                this.EditGroupButton.Command.RaiseCanExecuteChanged();
            }
            if (this.TemplateUpButton.Command != null)
            {
                this.TemplateUpButton.Command.RaiseCanExecuteChanged();
            }
            if (this.TemplateDownButton.Command != null)
            {
                this.TemplateDownButton.Command.RaiseCanExecuteChanged();
            }

            // Notifications go out in the order written, one for each button that has a command.
            // With all nine wired, nine are raised; with none wired, the method does nothing.
            if (this.GroupPermissionsButton.Command != null)
            {
                this.GroupPermissionsButton.Command.RaiseCanExecuteChanged();
            }

            if (this.DistributeTemplates.Command != null)
            {
                this.DistributeTemplates.Command.RaiseCanExecuteChanged();
            }
        }
    }
}
