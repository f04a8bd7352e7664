/*
 * Holds three format strings for an evidence style (a line prefix, a text pattern and a suffix
 * pattern), each raising PropertyChanged when replaced; nothing here parses or validates them.
 */
using Microsoft.Practices.Prism.ViewModel;
using JalneTro.AddIn.Word.OfferOfEvidence.Business;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Data
{
    public class EvidencePattern : NotificationObject
    {
        /// <summary>
        /// All three fields start as null rather than empty strings, so code reading them must
        /// handle null when no pattern has been set.
        /// </summary>
        private string evidenceLinePrefix;

        /// <summary>
        /// The prefix for a text evidence line
        /// </summary>
        public string EvidenceLinePrefix
        {
            get
            {
                return evidenceLinePrefix;
            }
            set
            {
                evidenceLinePrefix = value;
                base.RaisePropertyChanged(() => EvidenceLinePrefix);
            }
        }

        /// <summary>
        /// The patterns are independent; setting one never changes another.
        /// </summary>
        private string textEvidencePattern;

        public string TextEvidencePattern
        {
            get
            {
                return textEvidencePattern;
            }
            set
            {
                textEvidencePattern = value;
                base.RaisePropertyChanged(() => TextEvidencePattern);
            }
        }
        private string suffixEvidencePattern;

        public string SuffixEvidencePattern
        {
            get
            {
                return suffixEvidencePattern;
            }
            set
            {
                suffixEvidencePattern = value;
                base.RaisePropertyChanged(() => SuffixEvidencePattern);
            }
        }
    }
}
