/*
 * Holds the search text for the document-function chooser and passes every change to the owning
 * EditorTabDocFuncsViewModel, which rebuilds its filtered list. Filter and SearchIsGoingOn are
 * passed to Untrack.
 */
using JalneTro.UI.Components.Infrastructure;

namespace JalneTro.UI.Components.TemplateEditor.ViewModel
{
    public class EditorTabDocFuncsChooserViewModel : ChangeViewModel
    {
        private string filter;

        public UiCommand<string> CancelSearch { get; set; }

        public EditorTabDocFuncsViewModel DocumentFunctionConfiguration { get; set; }

        public EditorTabDocFuncsChooserViewModel(EditorTabDocFuncsViewModel documentFunctionConfigurationViewModel)
        {
            DocumentFunctionConfiguration = documentFunctionConfigurationViewModel;

            Untrack(nameof(Filter));
            Untrack(nameof(SearchIsGoingOn));

            // Clearing to an empty string goes through the Filter setter, which re-runs filtering
            // with no text and so lists every function.
            CancelSearch = new UiCommand<string>(dummy => { Filter = ""; }, param => true);
        }

        public bool SearchIsGoingOn
        {
            get
            {
                return !string.IsNullOrEmpty(Filter);
            }
            // The assigned value is ignored; setting it only raises a notification, and the getter
            // always recomputes from Filter.
            set
            {
                RaisePropertyChanged(nameof(SearchIsGoingOn));
            }
        }

        public string Filter
        {
            get
            {
                return filter;
            }
            set
            {
                RaisePropertyChanged(ref filter, value);
                DocumentFunctionConfiguration?.ReboundAllOrFilteredDocumentFunctions(filter);
                // Assigning false only triggers the SearchIsGoingOn notification so views re-read
                // the computed value.
                SearchIsGoingOn = false;
            }
        }
    }
}
