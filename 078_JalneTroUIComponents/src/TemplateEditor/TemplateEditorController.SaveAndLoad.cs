/*
 * Copies the editor's view-model state back into a template entity and persists it, cleans up when
 * an editor window closes, decides whether the current user may edit a template, and builds a
 * fresh view model for an editor window. GetViewModel loads a template by its internal id, decides
 * edit rights, fills the view model and restores the tab and document-function selection from any
 * previous view model. SaveViewModelIntoTemplate later writes that state back, attaching relations
 * through the repository before the template save call and then storing changed blob data.
 * Window_Closed removes the editor from _openEditors, persists the window size and drops the event
 * subscriptions.
 */
using System;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Prism.Events;
using JalneTro.Core.Helper;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.Core.Settings;
using JalneTro.DocumentEngine.Documents.Outlook;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.DocumentEngine.Pipeline.Infrastructure;
using JalneTro.DocumentEngine.Pipeline.Infrastructure.MimeType;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Events;
using JalneTro.Shared.Repository;
using JalneTro.UI.Components.GlobalProviderViewer;
using JalneTro.UI.Components.TemplateEditor.Events;
using JalneTro.UI.Components.TemplateEditor.ViewModel;
using JalneTro.UI.Components.TemplateEditor.Views;

namespace JalneTro.UI.Components.TemplateEditor
{
    using System.Collections.Generic;
    using System.Windows.Threading;

    /// <summary>
    /// This class ist the controller logic for the template editor
    /// </summary>
    public partial class TemplateEditorController
    {
        /// <summary>
        /// Function to fill back the values that the user entered into our template object
        /// </summary>
        /// <param name="viewModel">The ui viewmodel used to fill our template atributes</param>
        /// <param name="template">the template that is being filled</param>
        private void SaveViewModelIntoTemplate(EditorWindowViewModel viewModel, Template template)
        {
            // Both early exits return without saving and before Saving is set, so a blocked or
            // invalid edit leaves the template and the flag untouched.
            if (!viewModel.IsEditOrChangePermitted) return;

            if (!viewModel.IsValid) return;

            // Saving stays true through all repository calls below and is cleared just before
            // ResetChanged at the end.
            viewModel.Saving = true;

            // lets start filling fields
            template.BaseTemplateId = (viewModel.Template.SelectedBaseTemplate == null) ? Guid.Empty : viewModel.Template.SelectedBaseTemplate.TemplateId;
            template.TemplateState = (int)viewModel.Template.State;

            // When there is no meta-configuration view model, the template keeps whatever meta
            // configuration it already had.
            if (viewModel.Template.MetaTemplateConfigurationViewModel != null)
            {
                template.SetMetaTemplateConfiguration(viewModel.Template.MetaTemplateConfigurationViewModel.GetResult());
            }

            // normale Template/Documentpart
            template.IsSubDocument = viewModel.Template.IsSubDocument;

            template.WebClientVisibility = (int)viewModel.Template.WebClientVisibility;
            template.WindowsClientVisibility = (int)viewModel.Template.WindowsClientVisibility;

            // as soon this type becomes a subtype of any template, this type becomes invalid for creation, so disable the chooser
            if (template.IsSubDocument)
            {
                // The chooser is only ever disabled here; clearing IsSubDocument later does not
                // re-enable it in this method.
                viewModel.Template.IsSubDocumentChooserEnabled = false;
            }

            template.PublishStart = viewModel.Template.PublishStart;
            template.PublishEnd = viewModel.Template.PublishEnd;
            template.PublishPriority = viewModel.Template.PublishPriority;
            template.Information = viewModel.Template.Information;
            template.Label = viewModel.Template.Label;
            template.IsPublished = viewModel.Template.IsPublished;
            template.IsPublishedChangedOn = viewModel.Template.IsPublishedChangedOn;
            template.IsPublishedChangedBy = viewModel.Template.IsPublishedChangedBy;
            template.IsDraft = viewModel.Template.IsDraft;
            template.IsDraftChangedOn = viewModel.Template.IsDraftChangedOn;
            template.IsDraftChangedBy = viewModel.Template.IsDraftChangedBy;

            // The UI texts are merged into the entity by Lcid: a matching entry is updated in
            // place and a missing one is appended. Entities whose Lcid is absent from the UI are
            // left alone unless the blank-entry cleanup below removes them.
            foreach (var localizedTextUi in viewModel.Template.LocalizedTexts)
            {
                // Only the first entry with a given Lcid is updated; any further duplicates keep
                // their old text.
                var localizedText = template.LocalizedText.FirstOrDefault(lt => lt.Lcid == localizedTextUi.Lcid);

                if (localizedText == null)
                {
                    localizedText = new TemplateLocalize { Lcid = localizedTextUi.Lcid };
                    template.LocalizedText.Add(localizedText);
                }

                localizedText.Description = localizedTextUi.Description;
                localizedText.Name = localizedTextUi.Name;
            }

            // Delete all LocalizedText Entries if both fields empty
            template.LocalizedText.RemoveAll(tl => string.IsNullOrWhiteSpace(tl.Name) && string.IsNullOrWhiteSpace(tl.Description));

            // Tags are replaced wholesale by a copy of the selection, and only checked languages
            // contribute their LCID.
            template.TagItems = viewModel.Template.SelectedTags.ToList();
            template.SupportedLanguages = viewModel.Template.DocumentLanguages.Where(c => c.IsChecked).Select(c => c.Item.LCID).ToList();
            template.Permissions = viewModel.Permissions;

            // The chained assignment writes the same UTC instant to the entity and the displayed
            // change info, so both always show identical times.
            template.ModifiedOn = viewModel.Template.ChangeInfo.LastModified = DateTime.UtcNow;
            template.ModifiedBy = _repository.CurrentUser.LoginName;
            viewModel.Template.ChangeInfo.LastModifiedBy = _repository.CurrentUser.LoginName;

            // The position in this list becomes each function's Sort value; for example, the third
            // active function gets Sort 2.
            var activeFunctions = viewModel.DocumentFunctionConfiguration.ActiveDocumentFunctions.ToList();

            var markedForRemoval = new HashSet<Guid>();

            // Existing template functions are reconciled against the active list. Ids are only
            // collected here and removed after the loop, because removing from the list while
            // enumerating it would throw.
            foreach (var tdf in template.DocumentFunctions)
            {
                var df = activeFunctions.FirstOrDefault(x => x.Id == tdf.DocumentFunctionId);
                if (df == null)
                {
                    markedForRemoval.Add(tdf.Id);
                    continue;
                }

                // A null configuration means the function's default configuration is used.
                tdf.Configuration = df.UseDefaultConfig ? null : df.Config;

                // An explicit configuration that is empty is treated as the default: the entity
                // gets null and the view model's flag is switched to UseDefaultConfig.
                if (!df.UseDefaultConfig && string.IsNullOrEmpty(df.Config))
                {
                    df.UseDefaultConfig = true;
                    tdf.Configuration = null;
                }

                tdf.Sort = activeFunctions.IndexOf(df);
                tdf.IsActive = df.IsActive;
            }

            template.DocumentFunctions.RemoveAll(tdf => markedForRemoval.Contains(tdf.Id));

            // Every active function without a matching entity gets a new entry with a fresh Id and
            // its list index as Sort.
            foreach (var notYetAssigned in activeFunctions.Where(df => template.DocumentFunctions.Any(tdf => df.Id == tdf.DocumentFunctionId) == false))
            {
                template.DocumentFunctions.Add(new TemplateDocumentFunction
                {
                    Configuration = notYetAssigned.UseDefaultConfig ? null : notYetAssigned.Config,
                    DocumentFunctionId = notYetAssigned.Id,
                    Id = Guid.NewGuid(),
                    Sort = activeFunctions.IndexOf(notYetAssigned),
                    TemplateId = template.Id,
                    IsActive = notYetAssigned.IsActive
                });
            }

            // Relations are rebuilt only when the relation view model reports a change; every
            // rebuilt relation gets a new Guid, and the whole list is handed to the repository in
            // one call.
            if (viewModel.Relations.Changed)
            {
                var tempRelationsToAttach = new List<TemplateRelation>();

                foreach (var item in viewModel.Relations.Relations)
                {
                    // Editable relations with Sort 0 are skipped; the static relations added below
                    // are not filtered this way.
                    if (item.Sort == 0)
                    {
                        continue;
                    }

                    var rel = new TemplateRelation
                    {
                        Id = Guid.NewGuid(),
                        TemplateId = item.MainTemplateId,
                        Condition = item.Condition
                    };

                    // A condition type is recorded only when a non-blank condition exists, so
                    // relations without a condition keep no type.
                    if (string.IsNullOrWhiteSpace(rel.Condition) == false)
                    {
                        rel.ConditionType = JalneTro.Shared.Enum.TemplateRelationConditionTypeEnum.Javascript.ToString();
                    }

                    rel.TargetTemplateId = item.SubTemplateId;
                    rel.RelationType = item.RelationType;
                    rel.Sort = item.Sort;
                    rel.IsActive = item.IsActive;

                    tempRelationsToAttach.Add(rel);
                }

                // insert regenerated relations
                foreach (var item in viewModel.Relations.StaticRelations)
                {
                    // link
                    var rel = new TemplateRelation
                    {
                        Id = Guid.NewGuid(),
                        TemplateId = item.MainTemplateId,
                        TargetTemplateId = item.SubTemplateId,
                        RelationType = item.RelationType,
                        Sort = item.Sort,
                        IsActive = item.IsActive
                    };

                    // cache for later save
                    tempRelationsToAttach.Add(rel);
                }

                _repository.AttachTemplateRelations(viewModel.Template.Id, tempRelationsToAttach);
            }

            // When stale watching is not enabled, both stale fields are cleared to null rather
            // than kept.
            if (viewModel.DocumentStaleOptions.IsStaleWatchEnabled == EditorTabDocumentStaleOptionsViewModelOptions.Enabled)
            {
                template.DocumentStaleDate = viewModel.DocumentStaleOptions.StaleDateTime;
                template.DocumentStaleInformation = viewModel.DocumentStaleOptions.StaleInformation;
            }
            else
            {
                template.DocumentStaleDate = null;
                template.DocumentStaleInformation = null;
            }

            // save to server (saves template with all its attributes without BLOB data)
            _repository.Save(template);

            // only save blob data if it was actually updated
            if (viewModel.Template.PreviewImageAsByteFromChange != null)
            {
                // The pending preview bytes are cleared before saving, so the same image is not
                // sent again on the next save.
                var blobData = viewModel.Template.PreviewImageAsByteFromChange;
                viewModel.Template.PreviewImageAsByteFromChange = null;

                // The MIME type is detected from the bytes; if detection yields no MIME type, an
                // empty string is stored.
                var fileType = MimeTypeDetector.Detect(blobData);

                _repository.SaveTemplateData(viewModel.Template.Id, JalneTro.Shared.Enum.BlobTypeEnum.Preview, fileType.MimeType ?? string.Empty, blobData);
            }

            if (viewModel.Template.DocumentDataFromChange != null)
            {
                // Item1 is a file name whose extension is stored, Item2 the data and Item3 the
                // blob type; for example "offer.docx" yields ".docx", and a name without an
                // extension yields an empty string.
                var extension = System.IO.Path.GetExtension(viewModel.Template.DocumentDataFromChange.Item1);
                _repository.SaveTemplateData(viewModel.Template.Id, viewModel.Template.DocumentDataFromChange.Item3, extension, viewModel.Template.DocumentDataFromChange.Item2);
                viewModel.Template.DocumentDataFromChange = null;
            }

            viewModel.Saving = false;

            // Clearing the change tracking last makes the freshly saved state the new baseline for
            // later change detection.
            viewModel.ResetChanged();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            var window = (EditorWindow)sender;
            var viewModel = window.DataContext as EditorWindowViewModel;

            // remove from opened editors
            var id = viewModel.Template.Id;
            // TryRemove does not throw if the id is already gone, so closing is tolerant of an
            // entry that was never added.
            _openEditors.TryRemove(id, out _);

            // save size changes into user settings
            if (window.WindowState == WindowState.Normal)
            {
                // Size is stored only for a normal window state, so maximized or minimized
                // dimensions never overwrite the saved size, and the settings file is written only
                // when a dimension actually changed.
                var setting = JalneTroSettingsProvider<JalneTroSettings>.Settings;

                if (setting.TemplateEditorWindowHeight != window.Height || setting.TemplateEditorWindowWidth != window.Width)
                {
                    setting.TemplateEditorWindowHeight = window.Height;
                    setting.TemplateEditorWindowWidth = window.Width;
                    JalneTroSettingsProvider<JalneTroSettings>.SaveSettings();
                }
            }

            // Without unsubscribing, the event aggregator would keep delivering template, dialog
            // and tag events to a closed window's view model.
            this.UnsubscribeFromEvents(viewModel);
        }

        private void UnsubscribeFromEvents(EditorWindowViewModel viewModel)
        {
            // The tokens were stored on the view model when it subscribed and are the only handles
            // for removing those subscriptions.
            _eventAggregator.GetEvent<TemplateUpdateEvent>().Unsubscribe(viewModel.TemplateUpdateSubscriptionToken);
            _eventAggregator.GetEvent<OpenDialogOnEditorUiThreadEvent>().Unsubscribe(viewModel.OpenDialogSubscriptionToken);
            _eventAggregator.GetEvent<TagUpdateEvent>().Unsubscribe(viewModel.TagUpdateSubscriptionToken);

            foreach (var viewModelConfiguration in viewModel.DocumentFunctionConfiguration.GlobalConfigurations)
            {
                viewModelConfiguration.UnsubscribeRepositoryChangeEvents();
            }
        }

        /// <summary>
        /// System admins always pass. Template admins pass when CanUserModify allows it. Campaign
        /// admins are limited to Outlook and Word campaign meta templates, and there the result is
        /// CanUserModify. Anyone else is refused.
        /// </summary>
        private bool EvaluatePermissionsFor(User user, Template template)
        {
            if (user.IsSysAdmin())
            {
                return true;
            }

            if (user.IsTemplateAdmin() && template.CanUserModify(user))
            {
                return true;
            }

            if (user.IsCampaignAdmin() && (template.MetaTemplateId == OutlookCampaignTemplate.ID || template.MetaTemplateId == WordCampaignTemplate.ID))
            {
                return template.CanUserModify(user);
            }

            return false;
        }

        private EditorWindowViewModel GetViewModel(Guid internalTemplateId, EditorWindow window)
        {
            // The specific version identified by the internal id is loaded, not a resolved or
            // published one.
            var template = _repository.GetTemplate(TemplateIds.Internal(internalTemplateId), JalneTro.Shared.Document.Pipeline.CreationMode.Specific);

            // if the old viewmodel has an assigned selected DF, save this setting;
            // we will restore it later. DFs are reloaded, this is the only way to determine which [V] has been visible
            var newVm = new EditorWindowViewModel();
            Guid? previouslySelectedDF = null;

            if (window.DataContext != null)
            {
                // On a reload into an existing window, the previous tab index and selected
                // document function id are carried over before the new view model replaces the old
                // one.
                if (window.DataContext is EditorWindowViewModel oldVm)
                {
                    // UI also remembers its selected index, but we do not use UI
                    newVm.SelectedTabIndex = oldVm.SelectedTabIndex;
                    previouslySelectedDF = oldVm.DocumentFunctionConfiguration.SelectedActiveViewModel?.Id;
                }
            }

            // For an unpublished version, rights are judged against a published version of the
            // same template other than this one; if no such version exists, this version is used.
            var isPermitted = template.IsPublished ? this.EvaluatePermissionsFor(_repository.CurrentUser, template) : this.EvaluatePermissionsFor(_repository.CurrentUser, _repository.GetAllVersions(template.TemplateId).Where(t => t.Id != template.Id && t.IsPublished).ToList().FirstOrDefault() ?? template);
            // The permission is computed once here and checked again by SaveViewModelIntoTemplate
            // before anything is written.
            newVm.IsEditOrChangePermitted = isPermitted;

            // Properties are set before the document-function configuration, and the previous
            // selection can only be restored afterwards because that setup rebuilds the function
            // list.
            this.SetupProperties(template, newVm);
            this.SetupDocumentFunctionConfig(template, newVm, window);

            // The selection is restored only if that function is still assigned to the template;
            // otherwise the default selection stands.
            var selectedDf = newVm.DocumentFunctionConfiguration.DocumentFunctions.FirstOrDefault(df => df.IsAssignedToTemplate && df.Id == previouslySelectedDF);
            if (selectedDf != null)
            {
                newVm.DocumentFunctionConfiguration.SelectedActiveViewModel = selectedDf;
            }

            newVm.Permissions = template.Permissions;

            this.SetupViewModelActions(newVm, window, template);
            if (template.DocumentStaleDate.HasValue)
            {
                newVm.DocumentStaleOptions.IsStaleWatchEnabled = EditorTabDocumentStaleOptionsViewModelOptions.Enabled;
                newVm.DocumentStaleOptions.StaleDateTime = template.DocumentStaleDate.Value;
                newVm.DocumentStaleOptions.StaleInformation = template.DocumentStaleInformation;
            }
            else
            {
                newVm.DocumentStaleOptions.ResetToDisabled();
            }

            // Dependency gathering is started with the window's dispatcher and not awaited, so
            // relations are set up while it may still be running.
            this.GatherDependenciesAsync(newVm, window.Dispatcher);
            this.SetupRelations(template, newVm);

            // Resetting change tracking last keeps all the setup assignments above from counting
            // as unsaved user edits.
            newVm.ResetChanged();

            return newVm;
        }
    }
}
