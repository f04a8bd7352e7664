using System;

namespace JalneTro.Shared.Contact
{
    /// <summary>
    /// Type of address label
    /// </summary>
    [Serializable]
    public enum LabelTypeEnum
    {
        /// <summary>
        /// Text type
        /// </summary>
#pragma warning disable CA1720 // Identifier contains type name
        text,
#pragma warning restore CA1720 // Identifier contains type name
        /// <summary>
        /// Html type
        /// </summary>
        html
    }
}
