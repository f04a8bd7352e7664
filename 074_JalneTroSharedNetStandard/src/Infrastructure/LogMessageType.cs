namespace JalneTro.Shared.NetStandard.Infrastructure
{
    /// <summary>
    ///     Different types of log messages.
    /// </summary>
    public enum LogMessageType
    {
        /// <summary>
        ///     An information logging message.
        /// </summary>
        Information = 1,

        /// <summary>
        ///     A warning logging message.
        /// </summary>
        Warning = 2,

        /// <summary>
        ///     An error logging message.
        /// </summary>
        Error = 3
    }
}
