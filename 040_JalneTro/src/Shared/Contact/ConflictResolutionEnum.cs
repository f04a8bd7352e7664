using System;

namespace JalneTro.Shared.Contact
{
    /// <summary>
    /// This element specifies conflict resolution
    /// </summary>
    [Serializable]
    public enum ConflictResolutionEnum
    {
        /// <summary>
        /// No conflict resolution
        /// </summary>
        None = 0,
        /// <summary>
        /// Create new
        /// </summary>
        CreateNew = 1,
        /// <summary>
        /// Update existing
        /// </summary>
        UpdateExisting = 2,
        /// <summary>
        /// Need decision
        /// </summary>
        NeedsDecision = 3
    }
}
