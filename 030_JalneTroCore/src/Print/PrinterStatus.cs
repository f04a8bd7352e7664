/*
 * Names printer status codes as consecutive integers from 1 to 18, so casting a raw numeric status
 * gives the matching member.
 */
namespace JalneTro.Core.Print
{
    /// <summary>
    /// https://msdn.microsoft.com/en-us/library/windows/desktop/cc136634
    /// </summary>
    public enum PrinterStatus
    {
        /// <summary>
        /// No member is 0, so an unset PrinterStatus field holds an unnamed value.
        /// </summary>
        Other = 1,

        Unknown = 2,

        Idle = 3,

        Printing = 4,

        WarmingUp = 5,

        StoppedPrinting = 6,

        Offline = 7,

        Paused = 8,

        Error = 9,

        Busy = 10,

        NotAvailable = 11,

        Waiting = 12,

        Processing = 13,

        Initialization = 14,

        PowerSave = 15,

        PendingDeletion = 16,

        IOActive = 17,

        ManualFeed = 18
    }    
}
