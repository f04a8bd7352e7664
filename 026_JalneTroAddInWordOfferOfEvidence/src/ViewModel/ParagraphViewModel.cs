/*
 * Holds one Word paragraph with four display strings for the paragraph-reference list: a number
 * and text excerpts named before, highlighted and after. Each string setter stores the value only
 * after passing it through XamlHelper.RemoveInvalidCharacters, so the getter may return a
 * different string than was assigned, and then raises a change notification.
 */
using Microsoft.Practices.Prism.ViewModel;
using NetOffice.WordApi;
using JalneTro.Core.Helper;

namespace JalneTro.AddIn.Word.OfferOfEvidence.ViewModel
{
    public class ParagraphViewModel : NotificationObject
    {
        /// <summary>
        /// Unlike the string properties, this one raises no notification.
        /// </summary>
        public Paragraph Paragraph { get; set; }

        public string TextExcerptAfter
        {
            get
            {
                return textExcerptAfter;
            }
            set
            {
                textExcerptAfter = XamlHelper.RemoveInvalidCharacters(value);
                RaisePropertyChanged(() => TextExcerptAfter);
            }
        }

        public string TextExcerptHighlighted
        {
            get
            {
                return textExcerptHighlighted;
            }
            set
            {
                textExcerptHighlighted = XamlHelper.RemoveInvalidCharacters(value);
                RaisePropertyChanged(() => TextExcerptHighlighted);
            }
        }

        public string TextExcerptBefore
        {
            get
            {
                return textExcerptBefore;
            }
            set
            {
                textExcerptBefore = XamlHelper.RemoveInvalidCharacters(value);
                RaisePropertyChanged(() => TextExcerptBefore);
            }
        }

        public string DisplayNumber
        {
            get
            {
                return displayNumber;
            }
            set
            {
                displayNumber = XamlHelper.RemoveInvalidCharacters(value);
                RaisePropertyChanged(() => DisplayNumber);
            }
        }

        /// <summary>
        /// The strings start empty rather than null, so bindings read an empty string before any
        /// setter runs.
        /// </summary>
        private string displayNumber = "";

        private string textExcerptBefore = "";

        private string textExcerptHighlighted = "";

        private string textExcerptAfter = "";
    }
}
