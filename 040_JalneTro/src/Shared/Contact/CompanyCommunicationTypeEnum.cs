using System;

namespace JalneTro.Shared.Contact
{
    /// <summary>
    /// Enum CompanyCommunicationTypeEnum
    /// </summary>
    [Serializable]
    public enum CompanyCommunicationTypeEnum
    {
        /// <summary>
        /// Préférence de langue (Sprache)
        /// </summary>
        Language,

        /// <summary>
        /// Téléphone direct (Tel. direkt)
        /// </summary>
        Phone_direct,

        /// <summary>
        /// Standard (Tel. Zentrale)
        /// </summary>
        Phone_central,

        /// <summary>
        /// Mobile (Mobile)
        /// </summary>
        Mobile,

        /// <summary>
        /// Fax direct (Fax direkt)
        /// </summary>
        Fax_direct,

        /// <summary>
        /// Fax standard (Fax Zentrale)
        /// </summary>
        Fax_central,

        /// <summary>
        /// Email (Email)
        /// </summary>
        Email_direct,

        /// <summary>
        /// General email (Email Zentrale)
        /// </summary>
        Email_central,

        /// <summary>
        /// Homepage (Homepage)
        /// </summary>
        Homepage,

        /// <summary>
        /// New email address (Email neu)
        /// </summary>
        EmailNew,
    }
}
