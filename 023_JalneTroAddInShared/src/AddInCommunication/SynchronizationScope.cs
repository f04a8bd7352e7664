namespace JalneTro.AddIn.Shared.AddInCommunication
{
    /// <summary>
    /// Specifies the scope of synchronization
    /// </summary>
    public enum SynchronizationScope
    {
        /// <summary>
        /// The synchronization system is shared across all processes and all users on the current machine.
        /// </summary>
        Global,
        /// <summary>
        /// The synchronization system is shared across all processes of the current user.
        /// </summary>
        Local,
        /// <summary>
        /// The synchronization system is shared across all users on the current machine.
        /// </summary>
        User,
        /// <summary>
        /// The synchronization system is shared across all threads of the current process.
        /// </summary>
        Process
    }
}
