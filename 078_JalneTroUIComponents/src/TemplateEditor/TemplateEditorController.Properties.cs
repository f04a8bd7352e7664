/*
 * Fills the template editor's view model from a stored template, and keeps its tag list and
 * base-template choices in step afterwards. SetupProperties copies the scalar fields and builds
 * one localized text entry per user language. It then picks the entry that matches the thread's UI
 * culture and marks the tags and document languages the template already uses. Last, it hands off
 * to QueryPossibleBases and ReloadBranches. UpdateTagList goes through DeleteTagFromList to
 * replace an existing entry, and every tag and base-template list edit here runs inside
 * SuppressChangeTracking.
 */
using System;
using System.Linq;
using JalneTro.Controls.Helper;
using JalneTro.Core.Repository;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.Shared.Enum;
using JalneTro.Shared.NetStandard.Collections.Extensions;
using JalneTro.UI.Components.TemplateEditor.ViewModel;
using System.Collections.Generic;
using JalneTro.Core.JalneTroService;
using Template = JalneTro.Core.JalneTroService.Template;
using IMetaTemplate = JalneTro.DocumentEngine.Documents.IMetaTemplate;

namespace JalneTro.UI.Components.TemplateEditor
{
    public partial class TemplateEditorController
    {
        /// <summary>
        /// Throws ArgumentException when either visibility value is not a defined enum member, so
        /// the setup stops partway through. LocalizedTexts must be filled before DefaultName is
        /// computed, because that step calls First().
        /// </summary>
        private void SetupProperties(Template template, EditorWindowViewModel viewModel)
        {
            var metaTemplateDirectory = new MetaTemplateDirectory();
            var metaTemplate = metaTemplateDirectory.Get(template.MetaTemplateId);
            viewModel.Template.Id = template.Id;
            viewModel.Template.Category = _repository.GetTemplateGroup(template.TemplateGroup_Id)?.GetName();
            viewModel.Template.State = (TemplateState)template.TemplateState;
            var metaTemplateConfiguration = template.GetMetaTemplateConfiguration();
            if (metaTemplateConfiguration != null)
            {
                viewModel.Template.MetaTemplateConfigurationViewModel = MetaTemplateConfigurationViewModelFactory(metaTemplateConfiguration);
            }
            viewModel.Template.Type = metaTemplate.Name;
            viewModel.Template.ContentType = _repository.GetTemplateDocumentContentType(template.Id);
            viewModel.Template.IsSubDocument = template.IsSubDocument;
            viewModel.Template.IsSubDocumentChooserEnabled = !viewModel.Template.IsSubDocument;
            // Enum.IsDefined checks the raw stored number before the cast. For example, a stored
            // value that matches no member reaches the throw expression instead of putting an
            // undefined enum value into the view model.
            viewModel.Template.WebClientVisibility = Enum.IsDefined(typeof(WebClientVisibility), template.WebClientVisibility) ?
                                                  (WebClientVisibility)template.WebClientVisibility
                                                  : throw new ArgumentException($"WebClientVisibility property of template has unknown value { template.WebClientVisibility }");
            viewModel.Template.WindowsClientVisibility = Enum.IsDefined(typeof(WindowsClientVisibility), template.WindowsClientVisibility) ?
                                                  (WindowsClientVisibility)template.WindowsClientVisibility
                                                  : throw new ArgumentException($"WindowsClientVisibility property of template has unknown value { template.WindowsClientVisibility }");
            viewModel.Template.MetaTemplate = metaTemplate;
            viewModel.Template.PreviewImage = LoadPreviewImage(template.Id);
            viewModel.Template.PublishStart = template.PublishStart;
            viewModel.Template.PublishEnd = template.PublishEnd;
            viewModel.Template.PublishPriority = template.PublishPriority;
            viewModel.Template.TemplateId = template.TemplateId;
            viewModel.Template.IsPublished = template.IsPublished;
            viewModel.Template.IsPublishedChangedBy = template.IsPublishedChangedBy;
            viewModel.Template.IsPublishedChangedOn = template.IsPublishedChangedOn;
            viewModel.Template.IsDraft = template.IsDraft;
            viewModel.Template.IsDraftChangedBy = template.IsDraftChangedBy;
            viewModel.Template.IsDraftChangedOn = template.IsDraftChangedOn;
            viewModel.Template.Information = template.Information;
            viewModel.Template.Label = template.Label;
            viewModel.Template.ChangeInfo = new ChangeInfo
            {
                Created = template.CreatedOn,
                CreatedBy = template.CreatedBy,
                LastModified = template.ModifiedOn ?? template.CreatedOn,
                LastModifiedBy = template.ModifiedBy
            };
            // Kept as a materialized list because it is searched again below to match the thread's
            // UI culture by LCID.
            var uiLanguageItems = _repository.Languages.Where(l => l.IsUserLanguage).OrderBy(x => x.Sort).ToList();
            var uiLanguages = LanguageItem.CreateLanguageItems(uiLanguageItems.OrderBy(x => x.Sort).Select(x => (new System.Globalization.CultureInfo(x.LCID), x.IsDefaultUiLanguage)),
                LanguageItem.LanguageType.Ui,
                includeNeutralCultures: false);
            viewModel.Template.LocalizedTexts.AddRange(uiLanguages.Select(uiLanguageWithDisplayName =>
            {
                string templateName=null;
                string templateDescription=null;
                // SingleOrDefault throws if the template holds two localized texts with the same
                // LCID. A language with no stored text still gets an entry, with null name and
                // description.
                var templateLocalize = template.LocalizedText.SingleOrDefault(x => x.Lcid == ((System.Globalization.CultureInfo)uiLanguageWithDisplayName.Culture).LCID);
                if (templateLocalize != null)
                {
                    templateName = templateLocalize.Name;
                    templateDescription = templateLocalize.Description;
                }
                return new EditorTabPropertiesViewModel.LocalizedText(uiLanguageWithDisplayName, templateName, templateDescription);
            }));
            // Starts with the first entry as the selection. The lookup below replaces it only when
            // the current UI culture, or its parent, is a user language with an entry.
            viewModel.Template.SelectedLocalizedText = viewModel.Template.LocalizedTexts.FirstOrDefault();
            var currentUiLanguage = uiLanguageItems.FirstOrDefault(t => t.LCID == System.Threading.Thread.CurrentThread.CurrentUICulture.LCID);
            // Falls back to the parent culture for specific cultures. For example, if the thread
            // culture is de-CH and only de is listed, the parent's LCID matches. A neutral culture
            // has no useful parent to try, so it skips this step.
            if (currentUiLanguage == null && !System.Threading.Thread.CurrentThread.CurrentUICulture.IsNeutralCulture)
            {
                currentUiLanguage = uiLanguageItems.FirstOrDefault(t => t.LCID == System.Threading.Thread.CurrentThread.CurrentUICulture.Parent.LCID );
            }

            if (currentUiLanguage != null)
            {
                var localizedText = viewModel.Template.LocalizedTexts.SingleOrDefault(x => x.Lcid == currentUiLanguage.LCID);
                if (localizedText != null)
                {
                    viewModel.Template.SelectedLocalizedText = localizedText;
                }
            }
            // Prefers the entry for the repository's UI language. Otherwise it takes the first
            // entry, and First() throws InvalidOperationException when no user languages exist.
            viewModel.Template.DefaultName = viewModel.Template.LocalizedTexts
                .FirstOrDefault(l => l.Lcid == _repository.GetUILanguage().LCID) ?? viewModel.Template.LocalizedTexts.First();
            _repository.GetTags().ForEach(tag =>
            {
                // A tag is pre-checked when the template already carries a tag with the same Id.
                // Matching is by Id, not by reference.
                viewModel.Template.AvailableTags.Add(new CheckedItem<TagItem>(tag, template.TagItems.Any(other => tag.Id == other.Id)));
            });
            var documentLanguages = CultureInfoNamed.CreateCollectionAccountingForMultipleWithSameParent(_repository.Languages
                                                                                                                  .Where(l => l.IsDocumentLanguage)
                                                                                                                  .OrderBy(x => x.Sort)
                                                                                                                  .Select(x => x.GetCultureInfo()));
            // A document language is checked when the template's SupportedLanguages contains its
            // LCID.
            viewModel.Template.DocumentLanguages.AddRange(documentLanguages.Select(x => new CheckedItem<CultureInfoNamed>(x, template.SupportedLanguages.Contains(((System.Globalization.CultureInfo)x).LCID))));
            // Passing Guid.Empty as the changed meta template id skips QueryPossibleBases' early
            // return, so the base list is always built during setup.
            QueryPossibleBases(template, viewModel, metaTemplateDirectory, metaTemplate, Guid.Empty, template.BaseTemplateId);
            ReloadBranches(template.TemplateId, viewModel);
        }

        public void UpdateTagList(EditorWindowViewModel viewModel, TagItem tag)
        {
            // The checked state comes from the current SelectedTags by Id, not from any previous
            // AvailableTags entry.
            var checkedItem = new CheckedItem<TagItem> { IsChecked = viewModel.Template.SelectedTags.Any(x => x.Id == tag.Id), Item = tag };
            // Removes any entry with the same Id first, so re-adding a tag never leaves two
            // entries for it.
            if (viewModel.Template.AvailableTags.Any(x => x.Item.Id == tag.Id))
            {
                viewModel.Template.SuppressChangeTracking(() => DeleteTagFromList(viewModel, tag));
            }
            viewModel.Template.SuppressChangeTracking(() => viewModel.Template.AvailableTags.Add(checkedItem));
            viewModel.Template.SuppressChangeTracking(() =>
            {
                // SelectedTags is rebuilt from AvailableTags only when the new item is checked. If
                // it is unchecked, DeleteTagFromList has already filtered it out of SelectedTags.
                if (checkedItem.IsChecked)
                {
                    viewModel.Template.SelectedTags = viewModel.Template.AvailableTags.Where(x => x.IsChecked).Select(x => x.Item);
                }
                viewModel.Template.HasTags = viewModel.Template.AvailableTags.Any();
            });
        }

        /// <summary>
        /// Does nothing when no available tag has the given Id. Otherwise it removes the tag from
        /// both the available and selected lists and recomputes HasTags, all without change
        /// tracking.
        /// </summary>
        public void DeleteTagFromList(EditorWindowViewModel viewModel, TagItem tag)
        {
            var itemToRemove = viewModel.Template.AvailableTags.FirstOrDefault(x => x.Item.Id == tag.Id);
            if (itemToRemove != null)
            {
                viewModel.Template.SuppressChangeTracking(() =>
                {
                    viewModel.Template.AvailableTags.Remove(itemToRemove);
                    viewModel.Template.SelectedTags = viewModel.Template.SelectedTags.Where(x => x.Id != tag.Id);
                    viewModel.Template.HasTags = viewModel.Template.AvailableTags.Any();
                });
            }
        }

        /// <summary>
        /// Returns without touching the view model when a non-empty changedMetaTemplateId is not
        /// among the ids from QueryInheritedMetaTemplates. Guid.Empty always proceeds.
        /// </summary>
        private void QueryPossibleBases(Template template, EditorWindowViewModel viewModel, MetaTemplateDirectory metaTemplateDirectory, IMetaTemplate metaTemplate, Guid changedMetaTemplateId, Guid currentBaseTemplate)
        {
            var possibleSubTemplates = metaTemplate.QueryInheritedMetaTemplates().Select(meta => meta.Id).ToSet();
            if (changedMetaTemplateId != Guid.Empty && !possibleSubTemplates.Contains(changedMetaTemplateId))
            {
                return;
            }

            var templateViewModel = viewModel.Template;
            templateViewModel.SuppressChangeTracking(() =>
            {
                // The entry with Guid.Empty Id and null Name represents having no base. Published
                // templates that share this template's TemplateId are excluded, as are those whose
                // meta template is not in the allowed set. The whole list, placeholder included,
                // is then ordered by MetaTemplate and then FullName.
                templateViewModel.PossibleBaseTemplates =
                    new[] { new SimpleTemplateViewModel { Id = Guid.Empty, Name = null } }
                        .Concat(_repository.GetPublishedTemplatesOrdered()
                            .Where(t => t.TemplateId != template.TemplateId && possibleSubTemplates.Contains(t.MetaTemplateId))
                            .Select(t => SimpleTemplateViewModel.MapFrom(t, metaTemplateDirectory))
                        )
                        .OrderBy(x => x.MetaTemplate)
                        .ThenBy(x => x.FullName)
                        .ToList();
                // Selects the entry whose TemplateId equals the stored base id, treating a null
                // entry as Guid.Empty. If nothing matches, the selection becomes null.
                templateViewModel.SelectedBaseTemplate = templateViewModel.PossibleBaseTemplates.FirstOrDefault(t => (t?.TemplateId ?? Guid.Empty) == currentBaseTemplate);
                // The placeholder entry with an empty Id is ignored here, so this flag is true
                // only when at least one real base template exists.
                templateViewModel.HasPossibleBaseTemplates = templateViewModel.PossibleBaseTemplates.Any(x => x.Id != Guid.Empty);
            });
        }
    }
}
