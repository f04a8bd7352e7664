namespace JalneTro.Backstage.Views
{
    /// <summary>
    /// Window of the document engine's timing statistics; one at a time.
    /// </summary>
    public partial class PerformanceStatistics
    {
        public PerformanceStatistics()
        {
            InitializeComponent();
            OpenInstance = this;
            Closed += (sender, e) => OpenInstance = null;
        }

        /// <summary>
        /// The open window, or null.
        /// </summary>
        public static PerformanceStatistics OpenInstance { get; private set; }
    }
}
