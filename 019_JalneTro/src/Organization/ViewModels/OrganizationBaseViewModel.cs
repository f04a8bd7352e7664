/*
 * Shared base for organization view models, holding per-property validation messages and the list
 * of document languages. Derived classes write messages through the indexer and remove them with
 * ClearError, and WPF bindings read them back through IDataErrorInfo; Error joins all of them.
 * InitializeLanguages builds the language list from repository languages flagged as document
 * languages, ordered by their sort value, then makes the entry marked as default both
 * DefaultLanguage and the current selection.
 */
using JalneTro.Core.Interfaces;
using JalneTro.Core.Repository;
using JalneTro.Controls;
using JalneTro.Controls.Helper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;

namespace JalneTro.Organization.ViewModels
{
    public abstract class OrganizationBaseViewModel : BaseModel, IDataErrorInfo
    {
        /// <summary>
        /// Keyed by property name and holding at most one message per property, because the indexer
        /// setter overwrites any existing entry.
        /// </summary>
        protected readonly IDictionary<string, string> Errors = new Dictionary<string, string>();
        protected readonly IRepositoryProxy Repository;

        /// <summary>
        /// A public field assigned from outside; it is not filled by an import.
        /// </summary>
        public Controller.IOrganizationController Controller;

        [Import]
        private IMessageService _messageService;

        [Import]
        protected OrganizationRibbonTabViewModel RibbonTab;

        private List<LanguageItem> _documentLanguages;
        private LanguageItem _selectedLanguage;

        protected OrganizationBaseViewModel(IRepositoryProxy repository)
        {
            Repository = repository;
        }

        public List<LanguageItem> DocumentLanguages
        {
            get => _documentLanguages;
            set
            {
                _documentLanguages = value;
                RaisePropertyChanged(() => DocumentLanguages);
            }
        }

        /// <summary>
        ///     Gets the default language.
        /// </summary>
        public LanguageItem DefaultLanguage { get; private set; }

        /// <summary>
        ///     Initializes all cultures for the user to select for document creation or modification.
        /// </summary>
        protected void InitializeLanguages()
        {
            // first create available languages from database
            var cultures =
                LanguageItem.CreateLanguageItems(Repository.Languages.Where(t => t.IsDocumentLanguage)
                        .OrderBy(x => x.Sort)
                        .Select(x =>
                            (Culture: new System.Globalization.CultureInfo(x.LCID), x.IsDefaultDocumentLanguage)),
                    LanguageItem.LanguageType.ResourceCulture, false);

            DocumentLanguages = cultures.ToList();

            // FirstOrDefault yields null when no language is marked default, and in that case
            // SelectedLanguage is set to null as well.
            DefaultLanguage = DocumentLanguages.FirstOrDefault(x => x.IsDefault);
            SelectedLanguage = DefaultLanguage;
        }

        /// <summary>
        ///     Gets or sets the selected language.
        /// </summary>
        public LanguageItem SelectedLanguage
        {
            get => _selectedLanguage;
            set
            {
                // Assigning a value equal to the current one raises no notification.
                if (_selectedLanguage != value)
                {
                    _selectedLanguage = value;
                    RaisePropertyChanged(() => SelectedLanguage);
                }
            }
        }

        protected void ClearError(string columnName)
        {
            // Does nothing for a property that has no recorded error, so it can be called
            // unconditionally.
            if (Errors.ContainsKey(columnName))
                Errors.Remove(columnName);
        }

        #region IDataErrorInfo

        /// <summary>
        /// The recorded errors, one per line; empty when there is none.
        /// </summary>
        public string Error => string.Join(Environment.NewLine, Errors.Values);

        /// <summary>
        /// Returns null for a property with no recorded message, which WPF treats as valid.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (Errors.ContainsKey(columnName))
                    return Errors[columnName];

                return null;
            }
            // Stores or replaces the message. A null value still leaves the key in place, so only
            // ClearError removes the entry.
            set { Errors[columnName] = value; }
        }

        #endregion
    }
}
