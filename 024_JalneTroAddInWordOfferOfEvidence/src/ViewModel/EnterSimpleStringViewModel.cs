/*
 * Holds the state of a dialog that asks for one string: the entered text, the window title, the
 * expressions already in use and the message shown for that case, each raising change notification
 * when set.
 */
using System.Collections.Generic;
using Microsoft.Practices.Prism.ViewModel;

namespace JalneTro.AddIn.Word.OfferOfEvidence.ViewModel
{
    public class EnterSimpleStringViewModel: NotificationObject
    {
        private string enteredText;
        private string windowTitle;
        private string alreadyUsedMessage;
        private List<string> usedExpressions;

        public string EnteredText
        {
            get { return enteredText; }
            set
            {
                enteredText = value;
                RaisePropertyChanged(()=>EnteredText);
            }
        }

        /// <summary>
        /// SettingsWindowViewModel fills this with a fresh list of current category or type names.
        /// Replacing the list raises notification, but editing it in place does not, since it is a
        /// plain List.
        /// </summary>
        public List<string> UsedExpressions
        {
            get { return usedExpressions; }
            set
            {
                usedExpressions = value;
                RaisePropertyChanged(()=>UsedExpressions);
            }
        }

        public string WindowTitle
        {
            get { return windowTitle; }
            set
            {
                windowTitle = value;
                RaisePropertyChanged(()=>WindowTitle);
            }
        }

        public string AlreadyUsedMessage
        {
            get { return alreadyUsedMessage; }
            set
            {
                alreadyUsedMessage = value;
                RaisePropertyChanged(()=>AlreadyUsedMessage);
            }
        }
    }
}
