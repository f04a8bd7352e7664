/*
 * Holds an evidence item's text together with its culture, normalizing line breaks on every
 * assignment and exposing the culture also as a numeric LCID tagged for ExportImportData.
 */
using System;
using Microsoft.Practices.Prism.ViewModel;
using System.Xml.Serialization;
using System.Globalization;
using JalneTro.AddIn.Word.OfferOfEvidence.Business;
using JalneTro.AddIn.Word.OfferOfEvidence.Data.ExportImport;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Data
{
    [Serializable]
    [ExportImportData("EvidenceText")]
    public class EvidenceText : NotificationObject
    {
        private CultureInfo language;
        [XmlIgnore]
        public CultureInfo Language
        {
            get
            {
                return language;
            }
            set
            {
                language = value;
                base.RaisePropertyChanged(() => Language);
                base.RaisePropertyChanged(() => LCID);
            }
        }

        /// <summary>
        /// Reading throws NullReferenceException while language is null; writing builds a new
        /// CultureInfo, which throws for unknown identifiers, and goes through Language so both
        /// notifications fire.
        /// </summary>
        [ExportImportData("Language", 2055)]
        public int LCID
        {
            get
            {
                return language.LCID;
            }
            set
            {
                Language = new CultureInfo(value);
            }
        }

        private string text;
        [ExportImportData("Text", "")]
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                // Removes carriage returns and turns each line feed into a vertical tab, e.g.
                // "a\r\nb" becomes "a\vb"; assigning null throws.
                text = value.Replace("\r", "").Replace("\n", "\v");
                base.RaisePropertyChanged(() => Text);
            }
        }

        internal EvidenceText GetViewModelCopy()
        {
            return new EvidenceText { language = language, text = text };
        }
    }
}
