/*
 * Serializable insertion choice whose default value zero is InsertAlwaysCompletly.
 */
using System;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Data
{
    [Serializable]
    public enum InsertionBehaviour
    {
        InsertAlwaysCompletly,
        InsertAlwaysCREF,
        InsertOneCompletlyThenCREF
    }
}
