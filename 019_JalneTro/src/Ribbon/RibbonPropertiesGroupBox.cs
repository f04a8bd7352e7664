/*
 * Holds the save and cancel buttons for a document's properties, each enabled, captioned from the
 * resources and without a command. Unlike the sibling group boxes, the constructor sets no Header,
 * so the group keeps whatever header its base type starts with.
 */
using JalneTro.Core;
using JalneTro.Ribbon.Interface;

namespace JalneTro.Ribbon
{
    public class RibbonPropertiesGroupBox
        : RibbonGroupBox,
           IPropertiesGroupBox
    {
        public RibbonPropertiesGroupBox()
        {
            this.SaveDocumentButton = new RibbonButtonControl
            {
                IsEnabled = true,
                Name = Resources.RibbonButtonTitleSave,
                Tooltip = Resources.RibbonButtonTitleSaveToolTip
            };

            this.CancelDocumentButton = new RibbonButtonControl
            {
                IsEnabled = true,
                Name = Resources.RibbonButtonTitleCancelProcessing,
                Tooltip = Resources.RibbonButtonTitleCancelProcessingToolTip
            };
        }

        public IRibbonButton SaveDocumentButton { get; set; }

        public IRibbonButton CancelDocumentButton { get; set; }

        /// <summary>
        /// Either button is skipped while its Command is null.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            this.SaveDocumentButton.Command?.RaiseCanExecuteChanged();
            this.CancelDocumentButton.Command?.RaiseCanExecuteChanged();
        }
    }
}
