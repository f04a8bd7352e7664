/*
 * Holds one language's value within a global translation and tells a value deliberately set to
 * empty apart from one never set. An entry can link to other entries to inherit from, one link for
 * the document language and one for the UI language. The lookup methods follow these links to the
 * first entry that is set, and EmptyWatermark turns that result into the hint shown for an unset
 * value. Editing Value clears the deliberate-empty flag, and IsSelected is left out of change
 * tracking.
 */
using System;
using JalneTro.Core.Repository;
using JalneTro.UI.Components.Infrastructure;
using JalneTro.UI.Components.Localization;

namespace JalneTro.UI.Components.GlobalProviderViewer
{
    public class GlobalTranslationLanguageEntryViewModel : ValueEntryViewModel
    {
        private bool _isSelected;
        public LanguageViewModel Language { get; }

        public GlobalTranslationLanguageEntryViewModel(Guid? oldId, ulong rowVersion, LanguageViewModel language) : base(oldId, rowVersion)
        {
            Language = language;

            // Selecting an entry is not an edit, so it must not mark the translation as changed.
            Untrack(nameof(IsSelected));

            React(nameof(Value), ValueChanged);
        }

        private void ValueChanged()
        {
            // Typing any value replaces a deliberate empty with an ordinary value.
            IsActivelySetEmpty = false;
        }

        public int LCID => Language.CultureInfo.LCID;

        public bool IsSelected
        {
            get => _isSelected;
            set => RaisePropertyChanged(ref _isSelected, value);
        }

        public override string ToString()
        {
            return $"{Key}: {Language}: {Value}";
        }

        #region caching

        /// <summary>
        /// These links are assigned from outside; the lookups below assume they do not form a
        /// cycle.
        /// </summary>
        public GlobalTranslationLanguageEntryViewModel EntryToInheritFromDocumentLanguage { get; set; }
        public GlobalTranslationLanguageEntryViewModel EntryToInheritFromUiLanguage { get; set; }

        /// <summary>
        /// Walks the document-language links and returns the first entry that is set. If none is
        /// set, it returns the last entry in the chain. For A→B→C with B and C both unset, C
        /// returns null, B returns C, and A returns C. It returns null only when there is no link.
        /// </summary>
        public GlobalTranslationLanguageEntryViewModel GetEntryToInheritFromDocumentLanguageThatIsSet()
        {
            if (EntryToInheritFromDocumentLanguage != null)
            {
                if (!EntryToInheritFromDocumentLanguage.IsSet())
                {
                    var further = EntryToInheritFromDocumentLanguage.GetEntryToInheritFromDocumentLanguageThatIsSet();

                    return further ?? EntryToInheritFromDocumentLanguage;
                }
                else
                {
                    return EntryToInheritFromDocumentLanguage;
                }
            }

            return null;
        }

        /// <summary>
        /// Same walk as the document-language lookup, following the UI-language links.
        /// </summary>
        public GlobalTranslationLanguageEntryViewModel GetEntryToInheritFromUiLanguageThatIsSet()
        {
            if (EntryToInheritFromUiLanguage != null)
            {
                if (!EntryToInheritFromUiLanguage.IsSet())
                {
                    var further = EntryToInheritFromUiLanguage.GetEntryToInheritFromUiLanguageThatIsSet();

                    return further ?? EntryToInheritFromUiLanguage;
                }
                else
                {
                    return EntryToInheritFromUiLanguage;
                }
            }

            return null;
        }

        public void RaiseEmptyWatermarkChanged()
        {
            RaisePropertyChanged(nameof(EmptyWatermark));
        }

        /// <summary>
        /// Priority: a deliberate empty shows its own text, a set value shows no hint, and an
        /// unknown language shows the plain "no entry" text; otherwise the hint describes
        /// inheritance for the document and/or UI role.
        /// </summary>
        public string EmptyWatermark
        {
            get
            {
                if (IsActivelySetEmpty)
                {
                    return Resource.GlobalProvidersWindow_EmptyLanguageEntry;
                }
                if (IsSet())
                {
                    return null;
                }

                if(Language.IsUnknown)
                {
                    return Resource.GlobalProvidersWindow_NoLanguageEntry;
                }
                
                string documentLanguageText = null;
                if (Language.IsDocumentLanguage)
                {
                    // The language named as inherited is the end of the chain, which may itself be
                    // unset.
                    var further = this.GetEntryToInheritFromDocumentLanguageThatIsSet()?.Language;
                    documentLanguageText = further != null
                        ? string.Format(Resource.GlobalProvidersWindow_NoLanguageEntryInherited, further.CultureInfo.DisplayName)
                        : Resource.GlobalProvidersWindow_NoLanguageEntry;
                }

                string uiLanguageText = null;
                if (Language.IsUserLanguage)
                {
                    var further = this.GetEntryToInheritFromUiLanguageThatIsSet()?.Language;
                    uiLanguageText = further != null
                        ? string.Format(Resource.GlobalProvidersWindow_NoLanguageEntryInherited, further.CultureInfo.DisplayName)
                        : Resource.GlobalProvidersWindow_NoLanguageEntry;
                }

                // When both texts are equal, including both null, that text is used. If only one
                // exists, concatenation with null yields just that one. Two different texts are
                // labelled, e.g. "Document language: …, UI language: …".
                if (documentLanguageText == uiLanguageText)
                {
                    return documentLanguageText;
                }
                else if (documentLanguageText == null || uiLanguageText == null)
                {
                    return documentLanguageText + uiLanguageText;
                }
                else
                {
                    return Resource.GlobalProvidersWindow_DocumentLanguage + ": " + documentLanguageText + ", " + Resource.GlobalProvidersWindow_UILanguage + ": " +
                           uiLanguageText;
                }
            }
        }

        /// <summary>
        /// Copies language, value and the deliberate-empty flag into a new unsaved entry with no
        /// id, row version or audit data.
        /// </summary>
        public GlobalTranslationLanguageEntryViewModel CreateDuplicate()
        {
            return new GlobalTranslationLanguageEntryViewModel(null, 0, Language)
            {
                CreatedBy = null,
                CreatedOnUtc = null,
                ModifiedBy = null,
                ModifiedOnUtc = null,
                Value = Value,
                IsNew = true,
                IsActivelySetEmpty = IsActivelySetEmpty
            };
        }

        private bool _isActivelySetEmpty;

        public bool IsActivelySetEmpty
        {
            get => _isActivelySetEmpty;
            set
            {
                // Value is written before the flag is stored, so the clearing done by the Value
                // reaction cannot overwrite the true being stored here.
                if (value)
                {
                    Value = string.Empty;
                }

                RaisePropertyChanged(ref _isActivelySetEmpty, value);
                RaisePropertyChanged(nameof(EmptyWatermark));
            }
        }

        /// <summary>
        /// An entry counts as set when its value is non-empty or it was deliberately emptied; a
        /// null value with the flag off is unset.
        /// </summary>
        public bool IsSet()
        {
            return !(string.IsNullOrEmpty(Value) && !IsActivelySetEmpty);
        }
        #endregion
    }
}
