/*
 * Extends the per-language name and description of a snippet with search keywords.
 */
namespace JalneTro.AddIn.Shared.Snippets.ViewModel
{
    public class SnippetLocalizationViewModel : BaseLocalizationViewModel
    {
        private string _searchKeywords;

        public string SearchKeywords
        {
            get => _searchKeywords;
            set => RaisePropertyChanged(ref _searchKeywords, value);
        }

        /// <summary>
        /// Keywords alone are enough to count as set, even when name and description are empty.
        /// </summary>
        public override bool IsSet => !string.IsNullOrWhiteSpace(SearchKeywords) || base.IsSet;

        /// <summary>
        /// Overrides the base clone so the copy keeps this type and carries the keywords too.
        /// </summary>
        internal override BaseLocalizationViewModel Clone()
        {
            return new SnippetLocalizationViewModel
            {
                Language = Language,
                Name = Name,
                Description = Description,
                SearchKeywords = SearchKeywords
            };
        }
    }
}
