using System;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Data
{
    /// <summary>
    /// PDF and XPS keep explicit values 17 and 18, so these numbers must stay fixed.
    /// </summary>
    [Serializable]
    public enum OutputFormat
    {
        /// <summary>
        /// No automatic output is generated
        /// </summary>
        NoAutomaticOutput = 0,

        /// <summary>
        /// the output format is PDF
        /// </summary>
        PDF = 17,
        
        /// <summary>
        /// the output format is XPS
        /// </summary>
        XPS = 18
    }
}
