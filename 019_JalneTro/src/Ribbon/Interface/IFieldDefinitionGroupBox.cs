namespace JalneTro.Ribbon.Interface
{
    public interface IFieldDefinitionGroupBox : IRibbonGroupBox
    {
        /// <summary>
        /// Gets or sets the add field button.
        /// </summary>
        IRibbonButton AddFieldButton { get; set; }

        /// <summary>
        /// Gets or sets the remove field button.
        /// </summary>
        IRibbonButton RemoveFieldButton { get; set; }

        /// <summary>
        /// Gets or sets the field properties button.
        /// </summary>
        IRibbonButton FieldPropertiesButton { get; set; }

        /// <summary>
        /// Gets or sets the global field (xml) configurations button.
        /// </summary>
        IRibbonButton GlobalConfigurationsButton { get; set; }

        /// <summary>
        /// Gets or sets the global field (xml) translation button.
        /// </summary>
        IRibbonButton GlobalTranslationButton { get; set; }
    }
}
