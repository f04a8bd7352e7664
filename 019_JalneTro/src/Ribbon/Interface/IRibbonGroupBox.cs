namespace JalneTro.Ribbon.Interface
{
    /// <summary>
    /// Interface of ribbon group box.
    /// </summary>
    public interface IRibbonGroupBox
    {
        /// <summary>
        /// Gets or sets the header.
        /// </summary>
        string Header { get; set; }

        /// <summary>
        /// Gets or sets the visibility.
        /// </summary>
        System.Windows.Visibility Visibility { get; set; }

        /// <summary>
        /// Gets or sets the IsEnabled value.
        /// </summary>
        bool IsEnabled { get; set; }

    }
}
