namespace JalneTro.Ribbon.Interface
{
    public interface ISchedulingGroupBox : IRibbonGroupBox
    {
        /// <summary>
        /// Gets or sets the schedule button.
        /// </summary>
        IRibbonButton ScheduleButton { get; set; }

        /// <summary>
        /// Gets or sets the change date button.
        /// </summary>
        IRibbonButton ChangeDateButton { get; set; }

        /// <summary>
        /// Gets or sets the discard button button.
        /// </summary>
        IRibbonButton DiscardButton { get; set; }

    }
}
