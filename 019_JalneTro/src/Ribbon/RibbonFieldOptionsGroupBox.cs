/*
 * Ribbon group for field options under the organization field-options header. It holds a lock
 * toggle, a transfer button and three image buttons for adding, deleting and exporting, each
 * created enabled with a localized name and tooltip. RaiseCanExecuteChanged re-raises can-execute
 * for each of those five buttons that has a Command assigned.
 */
using Microsoft.Practices.Prism.ViewModel;
using JalneTro.Core;
using JalneTro.Ribbon.Interface;

namespace JalneTro.Ribbon
{
    public class RibbonFieldOptionsGroupBox : RibbonGroupBox, IFieldOptionsGroupBox
    {
        public RibbonFieldOptionsGroupBox()
        {
            this.Header = JalneTro.Core.Resources.RibbonGroupOrganizationFieldOptionsHeader;
            // LockButton is the only button here given an explicit IsChecked value. It starts
            // unchecked, so a control bound to that flag shows the lock as off until something
            // sets it.
            this.LockButton = new RibbonButtonControl { IsEnabled = true, IsChecked = false, Name = JalneTro.Core.Resources.RibbonButtonTitleLock, Tooltip = JalneTro.Core.Resources.RibbonButtonTitleLockToolTip };
            this.TransferOfFatherButton = new RibbonButtonControl { IsEnabled = true, Name = JalneTro.Core.Resources.RibbonButtonTitleTransferOfFather, Tooltip = JalneTro.Core.Resources.RibbonButtonTitleTransferOfFatherToolTip };
            this.AddImageButton = new RibbonButtonControl { IsEnabled = true, Name = JalneTro.Core.Resources.RibbonButtonTitleAddImage, Tooltip = JalneTro.Core.Resources.RibbonButtonTitleAddImageToolTip };
            this.DeleteImageButton = new RibbonButtonControl { IsEnabled = true, Name = JalneTro.Core.Resources.RibbonButtonTitleDeleteImage, Tooltip = JalneTro.Core.Resources.RibbonButtonTitleDeleteImageToolTip };
            this.ExportImageButton = new RibbonButtonControl { IsEnabled = true, Name = JalneTro.Core.Resources.RibbonButtonTitleExportImage, Tooltip = JalneTro.Core.Resources.RibbonButtonTitleExportImageToolTip };
        }

        public IRibbonButton LockButton { get; set; }
        public IRibbonButton TransferOfFatherButton { get; set; }
        public IRibbonButton AddImageButton { get; set; }
        public IRibbonButton DeleteImageButton { get; set; }
        public IRibbonButton ExportImageButton { get; set; }

        /// <summary>
        /// Commands are refreshed in declaration order, and a null Command on any button is passed
        /// over. A null button would throw here, so the button properties must stay non-null.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            if (this.LockButton.Command != null)
            {
                this.LockButton.Command.RaiseCanExecuteChanged();
            }
            if (this.TransferOfFatherButton.Command != null)
            {
                this.TransferOfFatherButton.Command.RaiseCanExecuteChanged();
            }
            if (this.AddImageButton.Command != null)
            {
                this.AddImageButton.Command.RaiseCanExecuteChanged();
            }
            if (this.DeleteImageButton.Command != null)
            {
                this.DeleteImageButton.Command.RaiseCanExecuteChanged();
            }
            if (this.ExportImageButton.Command != null)
            {
                this.ExportImageButton.Command.RaiseCanExecuteChanged();
            }
        }
    }
}
