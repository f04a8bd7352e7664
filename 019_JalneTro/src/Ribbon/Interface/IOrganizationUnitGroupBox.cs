using Microsoft.Practices.Prism.Commands;

namespace JalneTro.Ribbon.Interface
{
    public interface IOrganizationUnitGroupBox : IRibbonGroupBox
    {
        /// <summary>
        /// Gets or sets the save button.
        /// </summary>
        IRibbonButton SaveButton { get; set; }

        /// <summary>
        /// Gets or sets the cancel button.
        /// </summary>
        IRibbonButton CancelButton { get; set; }

        /// <summary>
        /// Gets or sets the create sibling button.
        /// </summary>
        IRibbonButton CreateSiblingButton { get; set; }

        /// <summary>
        /// Gets or sets the create child button.
        /// </summary>
        IRibbonButton CreateChildButton { get; set; }

        /// <summary>
        /// Gets or sets the delete button.
        /// </summary>
        IRibbonButton DeleteButton { get; set; }
    }
}
