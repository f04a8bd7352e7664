/*
 * Groups the display settings of an evidence type: a primary and a secondary EvidencePattern, a
 * UseSecondaryStyle flag, a numbering mode, a cross-reference pattern and whether numbers show in
 * the task pane. Each setter stores its value and raises PropertyChanged for that property only.
 * Replacing a pattern object notifies here, but edits inside a pattern raise only that pattern's
 * own events.
 */
using System;
using Microsoft.Practices.Prism.ViewModel;
using JalneTro.AddIn.Word.OfferOfEvidence.Business;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Data
{
    [Serializable]
    public class EvidenceStyle : NotificationObject
    {
        /// <summary>
        /// Defaults to true; useSecondaryStyle starts false and cRefEvidencePattern starts null.
        /// </summary>
        private bool showNumberInTaskPane = true;

        /// <summary>
        /// The two patterns start as separate new EvidencePattern instances with null strings, so a
        /// style has pattern objects unless a setter assigns null.
        /// </summary>
        private EvidencePattern primaryPattern = new EvidencePattern();
        public EvidencePattern PrimaryPattern
        {
            get
            {
                return primaryPattern;
            }
            set
            {
                primaryPattern = value;
                base.RaisePropertyChanged(() => PrimaryPattern);
            }
        }

        private EvidencePattern secondaryPattern = new EvidencePattern();
        public EvidencePattern SecondaryPattern
        {
            get
            {
                return secondaryPattern;
            }
            set
            {
                secondaryPattern = value;
                base.RaisePropertyChanged(() => SecondaryPattern);
            }
        }

        public bool ShowNumberInTaskPane
        {
            get
            {
                return showNumberInTaskPane;
            }
            set
            {
                showNumberInTaskPane = value;
                base.RaisePropertyChanged(() => ShowNumberInTaskPane);
            }
        }

        /// <summary>
        /// Left at the NumberingType enum's zero value until assigned.
        /// </summary>
        NumberingType numbering;

        public NumberingType Numbering
        {
            get
            {
                return numbering;
            }
            set
            {
                numbering = value;
                base.RaisePropertyChanged(() => Numbering);
            }
        }

        private string cRefEvidencePattern;

        public string CRefEvidencePattern
        {
            get
            {
                return cRefEvidencePattern;
            }
            set
            {
                cRefEvidencePattern = value;
                base.RaisePropertyChanged(() => CRefEvidencePattern);
            }
        }

        private bool useSecondaryStyle;

        public bool UseSecondaryStyle
        {
            get
            {
                return useSecondaryStyle;
            }
            set
            {
                useSecondaryStyle = value;
                base.RaisePropertyChanged(() => UseSecondaryStyle);
            }
        }
    }
}
