namespace JalneTro.Shared.NetStandard.Infrastructure
{
    /// <summary>
    ///     Possible option for the execution result.
    /// </summary>
    public enum ExecutionResultType
    {
        /// <summary>
        ///     Request execution was ok.
        /// </summary>
        OK,

        /// <summary>
        ///     Command was cancelled.
        /// </summary>
        Cancelled,

        /// <summary>
        ///     Execution encountered an error.
        /// </summary>
        Error,

        /// <summary>
        ///     The result type is unknown.
        /// </summary>
        Unknown
    }
}
