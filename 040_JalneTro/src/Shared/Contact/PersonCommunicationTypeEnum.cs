using System;

namespace JalneTro.Shared.Contact
{
    #region PersonCommunicationTypeEnum
    /// <summary>
    /// Enum PersonCommunicationTypeEnum
    /// </summary>
    [SerializableAttribute()]
    public enum PersonCommunicationTypeEnum
    {
        /// <summary>
        /// Language (Sprache)
        /// </summary>
        Language,

        /// <summary>
        /// Direct phone (Tel. direkt)
        /// </summary>
        Phone_direct,

        /// <summary>
        /// Mobile (Mobile)
        /// </summary>
        Mobile,

        /// <summary>
        /// Direct fax (Fax direkt)
        /// </summary>
        Fax_direct,

        /// <summary>
        /// Direct mail (Email direkt)
        /// </summary>
        Email_direct,

        /// <summary>
        /// Homepage (Homepage)
        /// </summary>
        Homepage,

        /// <summary>
        /// New email address (Email neu)
        /// </summary>
        EmailNew
    }
    #endregion
}
