using System;
using System.Collections.Generic;
using System.Linq;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Settings;
using JalneTro.DocumentEngine.Documents;
using JalneTro.Shared.Enum;
using JalneTro.Shared.Helper;

namespace JalneTro.Core.Repository
{
    /// <summary>
    /// Finds the published templates a user can pick: those of a template group (or all), of the
    /// allowed applications, states and client visibilities, matching the tag filter and the
    /// search text. Nothing set means no restriction.
    /// </summary>
    public class TemplateFilter
    {
        private readonly IRepositoryProxy _repository;
        private readonly bool _isTemplatePicker;
        private readonly List<string> _tagNamesFilter;

        public TemplateFilter(IRepositoryProxy repository, bool isTemplatePicker = false, IEnumerable<string> tagNamesFilter = null)
        {
            _repository = repository;
            _isTemplatePicker = isTemplatePicker;
            _tagNamesFilter = tagNamesFilter?.ToList() ?? new List<string>();
            SelectedDocumentLanguage = JalneTroSettingsProvider<JalneTroSettings>.Settings.CurrentDocumentLanguageId;
            SelectedProfileId = repository.DefaultProfileId;
        }

        public int SelectedDocumentLanguage { get; set; }

        public Guid SelectedProfileId { get; set; }

        /// <summary>
        /// Null for all groups.
        /// </summary>
        public TemplateGroup TemplateGroup { get; set; }

        public IEnumerable<IApplication> AllowedApplications { get; set; }

        public IEnumerable<TemplateState> AllowedTemplateStates { get; set; }

        public IEnumerable<WindowsClientVisibility> AllowedWindowsClientVisibilities { get; set; }

        public string SearchTerm { get; set; }

        /// <summary>
        /// The search text also matches the name of a template's group.
        /// </summary>
        public bool AllowToSearchTemplateGroup { get; set; }

        public IEnumerable<FilteredTemplate> GetResults(out TemplateFilterInformation filterInformation)
        {
            var applications = AllowedApplications ?? MetaTemplateDirectory.Instance.MetaTemplates.Select(x => x.Application).Distinct();
            var states = AllowedTemplateStates ?? Enum.GetValues(typeof(TemplateState)).Cast<TemplateState>();
            var visibilities = AllowedWindowsClientVisibilities ?? Enum.GetValues(typeof(WindowsClientVisibility)).Cast<WindowsClientVisibility>();

            var templates = _repository.GetFilteredTemplatesByTemplateGroup(TemplateGroup, _repository.GetPublishedTemplatesOrdered(), SelectedDocumentLanguage,
                SelectedProfileId, applications, states, visibilities, out filterInformation, _isTemplatePicker);

            return templates.Where(x => TemplateFilterHelper.FiltersMatchWithTemplate(
                    _tagNamesFilter,
                    x.Template.TagItems.Select(t => t.Name),
                    AllowToSearchTemplateGroup ? _repository.GetTemplateGroup(x.Template.TemplateGroup_Id)?.GetName() ?? string.Empty : string.Empty,
                    x.Template.GetName() ?? string.Empty,
                    string.Empty,
                    SearchTerm))
                .ToList();
        }
    }
}
