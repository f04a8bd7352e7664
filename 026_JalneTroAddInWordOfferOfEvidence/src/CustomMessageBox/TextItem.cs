/*
 * A plain text line in the custom message box. Setting Text raises PropertyChanged so the view
 * refreshes.
 */
using Microsoft.Practices.Prism.ViewModel;
using System.Diagnostics.CodeAnalysis;

namespace JalneTro.AddIn.Word.OfferOfEvidence.CustomMessageBox
{
    [ExcludeFromCodeCoverage]
    public class TextItem : CustomMessageBoxItem
    {
        private string text;

        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                RaisePropertyChanged(() => Text);
            }
        }
    }
}
