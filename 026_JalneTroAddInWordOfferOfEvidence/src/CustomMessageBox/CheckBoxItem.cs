/*
 * A check box entry for the custom message box: Content is shown, Key identifies the entry, and
 * Value holds its state. Every setter raises PropertyChanged, so bound views follow each change.
 */
using Microsoft.Practices.Prism.ViewModel;
using System.Diagnostics.CodeAnalysis;

namespace JalneTro.AddIn.Word.OfferOfEvidence.CustomMessageBox
{
    [ExcludeFromCodeCoverage]
    public class CheckBoxItem : CustomMessageBoxItem
    {
        private object content;
        private object key;
        /// <summary>
        /// Nullable so a three-state box can hold an undetermined state. It starts unchecked.
        /// </summary>
        private bool? value = false;
        private bool isThreeState;

        public bool? Value
        {
            get { return value; }
            set
            {
                this.value = value;
                RaisePropertyChanged(() => Value);
            }
        }
        /// <summary>
        /// Only the flag is stored here. Value accepts null whatever this is set to.
        /// </summary>
        public bool IsThreeState
        {
            get { return isThreeState; }
            set
            {
                isThreeState = value;
                RaisePropertyChanged(() => IsThreeState);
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
        public object Content
        {
            get { return content; }
            set
            {
                content = value;
                RaisePropertyChanged(() => Content);
            }
        }
    }
}
