using System;

namespace JalneTro.Shared.Contact
{
    /// <summary>
    /// Sex of the person (Undefined, Neutral, Female, Male, Both)
    /// </summary>
    [SerializableAttribute()]
    [Obsolete("Gender is deprecated. Please only use QualifId since it defines the gender implicitly.")]
    public enum Gender
    {
        /// <summary>
        /// Undefined
        /// </summary>
        Undefined,

        /// <summary>
        /// Neutral
        /// </summary>
        Neutral,

        /// <summary>
        /// Female
        /// </summary>
        Female,

        /// <summary>
        /// Male
        /// </summary>
        Male,

        /// <summary>
        /// Both
        /// </summary>
        Both
    }
}
