/*
 * A button for the custom message box, made of a displayed Content and an identifying Key. Both
 * raise PropertyChanged when set, so bound views update.
 */
using Microsoft.Practices.Prism.ViewModel;
using System.Diagnostics.CodeAnalysis;

namespace JalneTro.AddIn.Word.OfferOfEvidence.CustomMessageBox
{
    [ExcludeFromCodeCoverage]
    public class CustomMessageBoxButton : NotificationObject
    {
        private object key;
        private object content;

        public object Content 
        {
            get { return content; }
            set
            {
                content = value;
                RaisePropertyChanged(() => Content);
            }
        }
        public object Key 
        {
            get { return key; }
            set
            {
                key = value;
                RaisePropertyChanged(() => Key);
            }
        }
    }
}
