/*
 * Holds one language's name and description for an item as bindable properties, each setter going
 * through RaisePropertyChanged so bound views can follow changes. IsSet tells whether either text
 * has content, and Clone returns a new instance carrying the same language and texts.
 */
using JalneTro.Controls.Helper;
using JalneTro.UI.Components.Infrastructure;

namespace JalneTro.AddIn.Shared.Snippets.ViewModel
{
    public class BaseLocalizationViewModel : BaseViewModel
    {
        private string _description;
        private string _name;
        private LanguageItem _language;

        public LanguageItem Language
        {
            get => _language;
            set => RaisePropertyChanged(ref _language, value);
        }

        public string Name
        {
            get => _name;
            set => RaisePropertyChanged(ref _name, value);
        }

        public string Description
        {
            get => _description;
            set => RaisePropertyChanged(ref _description, value);
        }

        /// <summary>
        /// Whitespace-only text counts as unset: Name "  " with a null Description gives false.
        /// </summary>
        public virtual bool IsSet => !string.IsNullOrWhiteSpace(Name) || !string.IsNullOrWhiteSpace(Description);

        internal virtual BaseLocalizationViewModel Clone()
        {
            return new BaseLocalizationViewModel
            {
                Language = _language,
                Name = _name,
                Description = _description
            };
        }
    }
}
