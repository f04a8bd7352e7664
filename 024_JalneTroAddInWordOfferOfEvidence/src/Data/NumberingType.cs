using System;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Data
{
    /// <summary>
    /// Persisted by underlying value; reordering members would reinterpret saved settings as
    /// different numbering.
    /// </summary>
    [Serializable]
    public enum NumberingType
    {
        /// <summary>
        /// arabic numbering (1,2,3,4,..)
        /// </summary>
        Numeric,

        /// <summary>
        /// uppercase alpha numeric numbering (A,B,C,..)
        /// </summary>
        Alpha,

        /// <summary>
        /// lowercase alpha numeric numbering (a,b,c,..)
        /// </summary>
        AlphaLower
    }
}
