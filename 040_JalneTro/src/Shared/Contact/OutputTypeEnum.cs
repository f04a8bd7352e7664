namespace JalneTro.Shared.Contact
{
    /// <summary>
    /// OutputTypEnum
    /// </summary>
#pragma warning disable CA1027 // Mark enums with FlagsAttribute
    public enum OutputTypeEnum
#pragma warning restore CA1027 // Mark enums with FlagsAttribute
    {
        /// <summary>
        /// First recipient
        /// </summary>
#pragma warning disable CA1720 // Identifier contains type name
        first,
#pragma warning restore CA1720 // Identifier contains type name

        /// <summary>
        /// Selected items
        /// </summary>
        selected,

        /// <summary>
        /// An .. recipients
        /// </summary>
#pragma warning disable CA1720 // Identifier contains type name
        an,
#pragma warning restore CA1720 // Identifier contains type name

        /// <summary>
        /// Cc .. recipients
        /// </summary>
#pragma warning disable CA1720 // Identifier contains type name
        cc,
#pragma warning restore CA1720 // Identifier contains type name

        /// <summary>
        /// Bcc .. recipients
        /// </summary>
#pragma warning disable CA1720 // Identifier contains type name
        bcc,
#pragma warning restore CA1720 // Identifier contains type name

        /// <summary>
        /// All items
        /// </summary>
        all
    }
}
