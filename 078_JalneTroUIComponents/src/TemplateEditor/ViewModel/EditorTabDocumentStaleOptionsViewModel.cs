/*
 * View-model state for a document's stale-watch option: the chosen option, a text description and
 * a timestamp, each stored through the base class's property-change helper. Choosing Disabled,
 * either directly or through ResetToDisabled, stamps the current local time and clears the
 * description.
 */
using System;

namespace JalneTro.UI.Components.TemplateEditor.ViewModel
{
    public class EditorTabDocumentStaleOptionsViewModel : Infrastructure.ChangeViewModel
    {
        private EditorTabDocumentStaleOptionsViewModelOptions isStaleWatchEnabled;

        public EditorTabDocumentStaleOptionsViewModelOptions IsStaleWatchEnabled
        {
            get { return isStaleWatchEnabled; }
            set
            {
                base.RaisePropertyChanged(ref isStaleWatchEnabled, value);
                // The check looks at the incoming value, not at whether it changed, so assigning
                // Disabled again still restamps the time and clears the text.
                if (value == EditorTabDocumentStaleOptionsViewModelOptions.Disabled)
                {
                    StaleDateTime = DateTime.Now;
                    StaleInformation = null;
                }
            }
        }

	    public void ResetToDisabled()
	    {
            IsStaleWatchEnabled = EditorTabDocumentStaleOptionsViewModelOptions.Disabled;
        }

        private string staleInformation;

        public string StaleInformation
        {
            get { return staleInformation; }
            set { base.RaisePropertyChanged(ref staleInformation, value); }
        }

        private DateTime staleDateTime;

        public DateTime StaleDateTime
        {
            get { return staleDateTime; }
            set { base.RaisePropertyChanged(ref staleDateTime, value); }
        }
    }
}
