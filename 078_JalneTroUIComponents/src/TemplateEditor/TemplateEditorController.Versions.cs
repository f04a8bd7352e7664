using System;
using System.Collections.Generic;
using System.Linq;
using FontAwesome.WPF;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.Shared.Document.Pipeline;
using JalneTro.Shared.DocumentFunction;
using JalneTro.UI.Components.Infrastructure;
using JalneTro.UI.Components.Shared.MessageBox;
using JalneTro.UI.Components.TemplateEditor.ViewModel;
using JalneTro.UI.Components.TemplateEditor.Views;
using LocalResources = JalneTro.UI.Components.Localization.Resource;

namespace JalneTro.UI.Components.TemplateEditor
{
    public partial class TemplateEditorController
    {
        /// <summary>
        /// Asks for the label and information of the version and whether the unpublished drafts it
        /// builds on are published with it, then publishes.
        /// </summary>
        private void PublishCommand(EditorWindowViewModel viewModel, EditorWindow window, Template template)
        {
            var versions = new TemplateVersions(_repository, _eventAggregator);
            var publishingWindowViewModel = new PublishingWindowViewModel
            {
                Label = template.Label,
                Information = template.Information,
                // The entry with the empty id is the title of the selection list.
                BasedOnTemplatesInDraftNotPublished = new[] { new PublishingWindowViewModel.BasedOnTemplate { InternalId = Guid.Empty, Name = LocalResources.PublishingWindow_Property_DoPublishedBasedOnDraftTemplates_SelectTitle } }
                    .Concat(versions.GetDraftsNotPublished(template).Select(t => new PublishingWindowViewModel.BasedOnTemplate { InternalId = t.Id, Name = t.GetName() }))
                    .ToList()
            };

            WpfModalDialogHelper.ShowModal(() => new PublishingWindow { DataContext = publishingWindowViewModel }, window, result =>
            {
                if (result == true)
                {
                    template.Label = publishingWindowViewModel.Label;
                    template.Information = publishingWindowViewModel.Information;
                    versions.Publish(template);

                    if (publishingWindowViewModel.DoPublishedBasedOnDraftTemplates)
                    {
                        foreach (var basedOnTemplate in publishingWindowViewModel.BasedOnTemplatesInDraftNotPublished.Where(t => t.InternalId != Guid.Empty))
                        {
                            versions.Publish(_repository.GetTemplate(TemplateIds.Internal(basedOnTemplate.InternalId), CreationMode.Specific));
                        }
                    }
                }
                else
                {
                    // The check box shows the stored value again.
                    viewModel.Template.Refresh(nameof(viewModel.Template.IsPublished));
                }
            });
        }

        /// <summary>
        /// After the user confirms, the version becomes the draft of its template.
        /// </summary>
        private void DraftCommand(EditorWindowViewModel viewModel, EditorWindow window, Template template)
        {
            GenericMessageBox.ShowDialog<bool>(window,
                                               LocalResources.TemplateEditorController_DraftTemplate_Caption,
                                               LocalResources.TemplateEditorController_DraftTemplate,
                                               FontAwesomeIcon.QuestionCircle)
                             .WithButton(Core.Resources.ButtonYes, true, true)
                             .WithButton(Core.Resources.ButtonNo, false, false, true)
                             .Show(result =>
                             {
                                 if (!result)
                                 {
                                     viewModel.Template.Refresh(nameof(viewModel.Template.IsDraft));
                                     return;
                                 }

                                 new TemplateVersions(_repository, _eventAggregator).MarkAsDraft(template);
                             });
        }

        /// <summary>
        /// The version of a dependent template (given by its TemplateId) to open: the published
        /// one, else the draft, else the newest; null when the template has none.
        /// </summary>
        private static Template GetDependencyTemplate(string dependencyId, List<EditorTabDependenciesViewModel.Dependency> dependencies, IRepositoryProxy repository)
        {
            var versions = repository.GetAllVersions(Guid.Parse(dependencyId)).ToList();
            return versions.FirstOrDefault(t => t.IsPublished) ?? versions.FirstOrDefault(t => t.IsDraft) ?? versions.OrderByDescending(t => t.CreatedOn).FirstOrDefault();
        }

        /// <summary>
        /// Closes the editor of the version, if one is open; without asking about unsaved changes
        /// when told so.
        /// </summary>
        private void CloseEditorFor(Guid internalTemplateId, bool withoutAsking)
        {
            if (_openEditors.TryGetValue(internalTemplateId, out var window))
            {
                window.Dispatcher.Invoke(() =>
                {
                    if (withoutAsking)
                    {
                        // Window_Closing does not ask for a window with a Tag.
                        window.Tag = 1;
                    }

                    window.Close();
                });
            }
        }
    }
}
