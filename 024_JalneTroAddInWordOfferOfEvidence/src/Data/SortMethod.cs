using System;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Data
{
    /// <summary>
    /// Persisted by underlying value; append new sort methods rather than inserting between
    /// existing ones.
    /// </summary>
    [Serializable]
    public enum SortMethod
    {
        /// <summary>
        /// Odered by document occurence.
        /// </summary>
        OrderByDocumentOccurence,

        /// <summary>
        /// Ordered by date of creation.
        /// </summary>
        OrderByCreationDate,
        
        /// <summary>
        /// Ordered by Evidence Date
        /// </summary>
        OrderByEvidenceDate
    }
}
