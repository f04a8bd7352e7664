/*
 * Serializable enum of Embedded and Profile; default zero is Embedded.
 */
using System;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Data
{
    [Serializable]
    public enum StampImageType
    {
        Embedded,
        Profile
    }
}
