/*
 * Ribbon group holding a save button and a cancel button, both enabled and headed with the
 * settings header from the core resources. RaiseCanExecuteChanged refreshes the can-execute state
 * of whichever of the two has a Command.
 */
using Microsoft.Practices.Prism.ViewModel;
using JalneTro.Core;
using JalneTro.Ribbon.Interface;

namespace JalneTro.Ribbon
{
    public class RibbonEditCustomizableFieldsGroupBox : RibbonGroupBox, IEditCustomizableFieldsGroupBoxAction
    {
        public RibbonEditCustomizableFieldsGroupBox()
        {
            this.Header = JalneTro.Core.Resources.TabGroupHeaderSettings;
            this.SaveButton = new RibbonButtonControl { IsEnabled = true, Name = JalneTro.Core.Resources.RibbonButtonTitleSave, Tooltip = JalneTro.Core.Resources.RibbonButtonTitleSaveToolTip };
            this.CancelButton = new RibbonButtonControl { IsEnabled = true, Name = JalneTro.Core.Resources.RibbonButtonTitleCancelProcessing, Tooltip = JalneTro.Core.Resources.RibbonButtonTitleCancelProcessingToolTip };
        }


        public IRibbonButton SaveButton { get; set; }
        public IRibbonButton CancelButton { get; set; }

        /// <summary>
        /// Works before any command is attached. With neither Command set it raises nothing, and
        /// with one set only that one is refreshed.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            if (this.SaveButton.Command != null)
            {
                this.SaveButton.Command.RaiseCanExecuteChanged();
            }
            if (this.CancelButton.Command != null)
            {
                this.CancelButton.Command.RaiseCanExecuteChanged();
            }
        }
    }
}
