using JalneTro.AddIn.Word.OfferOfEvidence.Data;
using JalneTro.AddIn.Word.OfferOfEvidence.ViewModel;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Business
{
    /// <summary>
    /// Describes a controller which handles the interaction with the view model.
    /// </summary>
    public interface IViewModelController
    {
        /// <summary>
        /// Gets the settings window view model.
        /// </summary>
        /// <param name="data">The data to be displayed in the settings window.</param>        
        /// <returns>The created settings window view model.</returns>
        SettingsWindowViewModel GetSettingsWindowViewModel(OfferOfEvidenceDataRoot data);

        /// <summary>
        /// Creates a new table with given settings.
        /// </summary>
        /// <param name="data">The model data object.</param>
        /// <returns>The created table view model.</returns>
        TableViewModel CreateNewTable(OfferOfEvidenceDataRoot data);
        
        /// <summary>
        /// Migrates the existing data by pattern.
        /// </summary>
        /// <param name="data">The model data object.</param>
        void ImportData(OfferOfEvidenceDataRoot data, bool importSettings);

        /// <summary>
        /// Corrects the pattern - changes old croos reference to new forms.
        /// </summary>
        /// <param name="data">The model data object.</param>
        void CorrectPattern(OfferOfEvidenceDataRoot data);

        /// <summary>
        /// Commits to data. If selected, synchronizes the citations and evidence data.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        /// <param name="data">The model data object.</param>
        void CommitToData(SettingsWindowViewModel viewModel, OfferOfEvidenceDataRoot data);
    }
}
