using System;

namespace JalneTro.Shared.Contact
{
    /// <summary>
    /// Type of link
    /// </summary>
    [Serializable]
    public enum LinkTypeEnum
    {
        /// <summary>
        /// Visit card
        /// </summary>
        VCard,
        /// <summary>
        /// Web page
        /// </summary>
        WebPage
    }
}
