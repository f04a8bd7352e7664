using System;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Data
{
    /// <summary>
    /// the export option
    /// </summary>
    [Serializable]
    public enum PublishOption
    {
        /// <summary>
        /// do not export evidence
        /// </summary>
        DoNotExport = 0,

        /// <summary>
        /// only export evidence without stamping
        /// </summary>
        OnlyExport = 1,

        /// <summary>
        /// stamp and export evidence
        /// </summary>
        ExportAndStamp = 2
    }
}
