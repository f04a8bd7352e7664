namespace JalneTro.Document.ViewModels
{
    using Core;
    using Core.JalneTroService;
    using Core.Repository;
    using DocumentEngine.Documents;
    using static JalneTro.Controls.Helper.CultureInfoNamed;
    using Shared.Enum;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    /// <summary>
    /// The view model for a template.
    /// </summary>
    public class TemplateViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TemplateViewModel"/> class.
        /// </summary>
        /// <param name="filteredTemplate">The filtered template.</param>
        /// <param name="repository">The repository.</param>
        /// <param name="documentLanguageLcidsToOrderedDisplayNamesConverter">The document language conversion to ordered display names.</param>
        public TemplateViewModel(FilteredTemplate filteredTemplate, IRepositoryProxy repository, LcidsToOrderedDisplayNamesConverter documentLanguageLcidsToOrderedDisplayNamesConverter = null)
        {
            // Only the wrapped template's data and its visibility flags are read here. No state
            // from the filtered template is kept beyond this constructor.
            var template = filteredTemplate.Template;

            // General Data
            this.Template = template;
            this.Id = template.Id;
            // The name is looked up for the current UI culture, and the default UI language's LCID
            // is passed as a second choice.
            this.Name = template.GetNameByLcid(CultureInfo.CurrentUICulture.LCID, repository.GetDefaultUiLanguage().LCID);

            // TemplateGroup
            var templateGroup = repository.GetTemplateGroup(template.TemplateGroup_Id);
            // A template group that cannot be found gives an empty name and sort 0 instead of
            // failing, so FullName then reads "//" + "/" + Name.
            this.TemplateGroupName = templateGroup?.GetName() ?? string.Empty;
            this.TemplateGroupSort = templateGroup?.Sort ?? 0;

            // Misc
            this.Description = template.GetDescriptionByLcid(CultureInfo.CurrentUICulture.LCID);
            this.MetaData = template.GetMetaData();
            this.IsSubDocument = template.IsSubDocument;
            // Null or empty tag lists both become null rather than an empty list. Anything binding
            // to TagItems or TagItemsWithColor must therefore handle null. Tags are sorted by name
            // before being grouped by colour, so the tags inside each colour group stay in name
            // order.
            this.TagItems = template.TagItems == null || template.TagItems.Count == 0
                ? null
                : repository.GetTagsByIds(template.TagItems.Select(f => f.Id))
                    .OrderBy(y => y.Name)
                    .GroupBy(t => t.Color).ToList();

            this.IsMarkedAsFavorite = repository.IsFavorite(template);
            // This must run in the constructor because InvisibleOutsideOfAdminMode is derived from
            // this string being non-null. It throws if the filter reports the template as hidden
            // without giving any reason.
            this.InvisibleOutsideOfAdminModeReasonsString = GenerateInvisibleOutsideOfAdminModeReasonsString(filteredTemplate);
            // Without a converter, SupportedLanguagesString stays null, not empty.
            if (documentLanguageLcidsToOrderedDisplayNamesConverter != null)
            {
                // Convert into a list to only compute the values once
                var mediaLanguageLcids = template.SupportedLanguages.ToList();

                // The languages are materialized first so the converter works on a fixed list
                // rather than re-enumerating the template's sequence.
                var orderedDisplayNames = documentLanguageLcidsToOrderedDisplayNamesConverter.GetOrderedDisplayNames(mediaLanguageLcids);

                this.SupportedLanguagesString = string.Join(", ", orderedDisplayNames);
            }

            // Settings
            this.TemplateState = (TemplateState)template.TemplateState;
            this.WindowsClientVisibility = (WindowsClientVisibility)template.WindowsClientVisibility;
            this.WebClientVisibility = (WebClientVisibility)template.WebClientVisibility;

            // ContentType is fetched only for external applications. For every other application
            // it stays null.
            if (this.MetaData.Application is ExternalApplication)
            {
                this.ContentType = repository.GetTemplateDocumentContentType(template.Id);
            }

            // Each present bound is formatted with ToShortDateString. No start and no end gives an
            // empty string. Only an end gives the "to" format, only a start gives the "from"
            // format, and both give the range format.
            this.CampaignDuration = !template.PublishStart.HasValue && !template.PublishEnd.HasValue
                ? string.Empty
                : (!template.PublishStart.HasValue && template.PublishEnd.HasValue
                    ? string.Format(Resources.CampaignToDisplayFormat, template.PublishEnd.Value.ToShortDateString())
                    : (template.PublishStart.HasValue && !template.PublishEnd.HasValue
                        ? string.Format(Resources.CampaignFromDisplayFormat, template.PublishStart.Value.ToShortDateString())
                        : string.Format(Resources.CampagnFromToDisplayFormat, template.PublishStart.Value.ToShortDateString(), template.PublishEnd.Value.ToShortDateString())));

            this.UserIsInAdminMode = repository.TemplateAdminMode;
        }

        public Template Template { get; set; }

        #region General Data

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; set; }
        #endregion

        #region Misc

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the meta data.
        /// </summary>
        public IMetaTemplate MetaData { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is marked as favorite.
        /// </summary>
        public bool IsMarkedAsFavorite { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the template is a subdocument.
        /// </summary>
        public bool IsSubDocument { get; set; }

        #endregion Misc

        /// <summary>
        /// Gets or sets the template state
        /// </summary>
        public TemplateState TemplateState { get; set; }

        /// <summary>
        /// Gets the windows client visibility
        /// </summary>
        public WindowsClientVisibility WindowsClientVisibility { get; }

        /// <summary>
        /// Gets the web client visibility
        /// </summary>
        public WebClientVisibility WebClientVisibility { get; }

        /// <summary>
        /// Gets or sets the campaign duration
        /// </summary>
        public string CampaignDuration { get; set; }

        /// <summary>
        /// Gets or sets the content type of the template
        /// </summary>
        public string ContentType { get; set; }

        /// <summary>
        /// Gets or sets the name of the template group
        /// </summary>
        public string TemplateGroupName { get; set; }

        /// <summary>
        /// Gets or sets the sorting of the template group
        /// </summary>
        public int TemplateGroupSort { get; set; }

        /// <summary>
        /// Gets a value indicating whether the current user is in the Admin Mode.
        /// </summary>
        public bool UserIsInAdminMode { get; }

        /// <summary>
        /// The full name with directories of the template.
        /// </summary>
        public string FullName => "//" + this.TemplateGroupName + "/" + this.Name;

        /// <summary>
        /// Gets a value indicating whether the template is normally invisible for the user.
        /// </summary>
        public bool InvisibleOutsideOfAdminMode => this.InvisibleOutsideOfAdminModeReasonsString != null;

        /// <summary>
        /// Gets the explanation in one or multiple lines why a template is invisible.
        /// Is <see langword="null"/> if the template is not invisible.
        /// </summary>
        public string InvisibleOutsideOfAdminModeReasonsString { get; }

        /// <summary>
        /// Gets or sets the tag items.
        /// </summary>
        public List<IGrouping<string, TagItem>> TagItems { get; set; }

        /// <summary>
        /// Gets the tag items with color.
        /// </summary>
        public List<IGrouping<string, TagItem>> TagItemsWithColor => this.TagItems == null ? null : this.TagItems.Where(x => !string.IsNullOrWhiteSpace(x.Key)).ToList();

        /// <summary>
        /// Gets the alphabetical ordered list of supported languages for the media
        /// </summary>
        public string SupportedLanguagesString { get; }

        public override string ToString() => Name;

        /// <summary>
        /// Generates an explanation in one or multiple lines why a template is invisible.
        /// Returns <see langword="null"/> if the template is visible in user mode.
        /// </summary>
        /// <exception cref="InvalidOperationException">Thrown if no reason for the invisibility can be found.</exception>
        private static string GenerateInvisibleOutsideOfAdminModeReasonsString(FilteredTemplate filteredTemplate)
        {
            // A visible template returns null. InvisibleOutsideOfAdminMode relies on exactly this
            // null to report false.
            if (filteredTemplate.VisibleInUserMode)
            {
                return null;
            }

            // A template is normally only invisible for the user if at least one reason causes an invisibility.
            // I.e. it is visible if there are no reasons for an invisibility.
            var invisibleReasons = new[]
            {
                filteredTemplate.MetaTemplateIsVisibleForUsers
                    ? null
                    : Resources.TemplateInvisibleOutsideOfAdminModeReason_MetaTemplateInvisibleForUsers,
                filteredTemplate.TemplateIsNoSubTemplate
                    ? null
                    : Resources.TemplateInvisibleOutsideOfAdminModeReason_IsSubTemplate,
                filteredTemplate.AvailableInCurrentDocumentLanguage
                    ? null
                    : Resources.TemplateInvisibleOutsideOfAdminModeReason_NotAvailableInDocumentLanguage,
                filteredTemplate.VisibleAccordingToWindowsClientVisiblilty
                    ? null
                    : Resources.TemplateInvisibleOutsideOfAdminModeReason_DueToWindowsClientVisibilitySetting,
                filteredTemplate.TemplateStateIsReleased
                    ? null
                    : Resources.TemplateInvisibleOutsideOfAdminModeReason_StateIsNotReleased,
                filteredTemplate.VisibleForCurrentProfileOrganizationUnit
                    ? null
                    : Resources.TemplateInvisibleOutsideOfAdminModeReason_InvisibleForCurrentOrganizationUnitOfProfile,
                filteredTemplate.UserHasUsingPermissions
                    ? null
                    : Resources.TemplateInvisibleOutsideOfAdminModeReason_LackUsingPermissions
            }.OfType<string>().ToArray();

            // If the filter says the template is hidden but none of the checked flags explains it,
            // there is no way to build a message. Any new visibility condition in FilteredTemplate
            // needs a matching entry in the array above.
            if (!invisibleReasons.Any())
            {
                throw new InvalidOperationException("Failed to get the reason for why VisibleInUserMode is false.");
            }

            string invisibleReasonsString;
            // A single reason goes on the same line as the singular caption. Several reasons each
            // get their own dash-prefixed line under the plural caption, e.g. heading, caption,
            // then "– reason A" and "– reason B".
            if (invisibleReasons.Length == 1)
            {
                invisibleReasonsString = Resources.TemplateInvisibleOutsideOfAdminMode
                    + Environment.NewLine
                    + Resources.TemplateInvisibleOutsideOfAdminModeReason
                    + " "
                    + invisibleReasons.Single();
            }
            else
            {
                // Each line starts with NewLine, so the first reason begins on its own line
                // directly after the plural caption, and there is no trailing newline.
                var invisibleReasonLines = string.Concat(invisibleReasons
                    .Select(x => Environment.NewLine + "– " + x));
                invisibleReasonsString = Resources.TemplateInvisibleOutsideOfAdminMode
                    + Environment.NewLine
                    + Resources.TemplateInvisibleOutsideOfAdminModeReasons
                    + invisibleReasonLines;
            }

            return invisibleReasonsString;
        }
	}
}
