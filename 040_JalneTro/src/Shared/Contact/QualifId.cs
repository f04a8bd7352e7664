using System;
using System.Xml.Serialization;

namespace JalneTro.Shared.Contact
{
    /// <summary>
    /// A standard enum shared by all products, containing all options for person salutations
    /// </summary>
    [Serializable]
    public enum QualifId
    {
        /// <summary>
        /// Undefined
        /// </summary>
        [XmlEnum("Undefined")]
        ObsoleteUndefined = 0,

        /// <summary>
        /// Label
        /// </summary>
        Label,

        /// <summary>
        /// Mr
        /// </summary>
        Mr,

        /// <summary>
        /// Mrs
        /// </summary>
        Mrs,

        /// <summary>
        /// Family
        /// </summary>
        Family,

        /// <summary>
        /// Company
        /// </summary>
        Company,

        /// <summary>
        /// Sirs (Mr and Mrs)
        /// </summary>
        MrAndMrs,

        /// <summary>
        /// Sirs (Mrs and Mr)
        /// </summary>
        MrsAndMr,

        /// <summary>
        /// Sirs (formal German term)
        /// </summary>
        Sirs,

        /// <summary>
        /// Ladies
        /// </summary>
        Ladies,

        /// <summary>
        /// Greeting formula (custom)
        /// </summary>
        [XmlEnum("GreetingFormula")]
        ObsoleteGreetingFormula,

        /// <summary>
        /// Ms (female, neutral form)
        /// </summary>
        Ms
    }
}
