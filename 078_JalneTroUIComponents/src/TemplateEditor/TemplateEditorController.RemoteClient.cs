/*
 * Handles the template editor's work against the repository and server. Opening an editor builds
 * an EditorWindowViewModel, which is added to _editorWindowViewModels; in remote mode it first
 * waits for the template's conversion state behind modal loading dialogs. Message-bus handlers,
 * registered per view model, keep the relation lists of open editors in step with templates
 * deleted, added or restored elsewhere. Button handlers for publishing, marking as draft,
 * branching, reexporting and closing turn dialog answers into repository saves; marking as draft
 * and branching call SaveAllVersions first, which can block on a progress dialog. Publishing,
 * drafting and branching stamp the current user's login name and a UTC time on each template they
 * change.
 */
using JalneTro.Core;
using JalneTro.Core.Extensions;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.Core.Security;
using JalneTro.Core.Utils;
using JalneTro.Core.Utils.Exceptions;
using JalneTro.Core.ViewModel;
using JalneTro.Controls.Controls.Commands;
using JalneTro.Controls.Controls.Converters;
using JalneTro.Controls.Controls.Helper;
using JalneTro.Controls.Dialogs;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Documents.TreeVisitor;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Utils;
using JalneTro.Shared.Events;
using JalneTro.Shared.DocumentFunction;
using JalneTro.UI.Components.Documents;
using JalneTro.UI.Components.Localization;
using JalneTro.UI.Components.TemplateEditor.ViewModel;
using JalneTro.UI.Components.TemplateEditor.Views;
using JalneTro.UI.Resources.DataTemplates.TreeView.ViewModelHelper;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using Microsoft.Win32;
using Newtonsoft.Json;
using MorseCode.ITask;
using JalneTro.Shared.Modules;
using JalneTro.Shared.Repository;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using JalneTro.Shared;
using JalneTro.UI.Components;
using JalneTro.DocumentEngine;
using JalneTro.Shared.Document.Pipeline;
using JalneTro.DocumentEngine.PipelineComponents;
using JalneTro.DocumentEngine.PipelineComponents.PipelineHandler;
using JalneTro.DocumentEngine.Utils.Bookmark;
using JalneTro.UI.Components.Characters;
using static JalneTro.Core.JalneTroService.Template;
using static JalneTro.DocumentEngine.PipelineComponents.JalneTroPipeline;
using Template = JalneTro.Core.JalneTroService.Template;

namespace JalneTro.UI.Components.TemplateEditor
{
    public partial class TemplateEditorController
    {
        /// <summary>
        /// Searches every root template tree item, and everything below it, for the first item
        /// accepted by isItemMatch. It then expands and selects that item's parent node in the view
        /// model's TemplateTree. It returns false when there is no conversion step view model or no
        /// item matches.
        /// </summary>
        private bool SelectTemplateInTree(
            EditorWindowViewModel templateViewModel,
            Func<TreeViewItemData, bool> isItemMatch
        )
        {
            var conversionStepViewModel = templateViewModel.GetConversionStepViewModel();

            if (conversionStepViewModel == null)
            {
                return false;
            }

            var templateTreeItems = conversionStepViewModel.ConversionContext.TemplateTreeItems;

            foreach (var templateTreeItem in templateTreeItems)
            {
                // FirstOrDefault stops at the first match within this root's hierarchy, and the
                // return below stops the outer loop too, so only one candidate is ever selected.
                var candidate = GetAllTreeViewDataInHirarchy(templateTreeItem).FirstOrDefault(isItemMatch);

                if (candidate != null)
                {
                    // The node selected is the candidate's parent, not the candidate itself.
                    FindParentAndSelectChild(candidate, templateViewModel.TemplateTree);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Finds the nodes whose Object is the child's Parent and expands and selects each of them.
        /// If none is found at this level, it recurses into every node's Items. The search is
        /// breadth-by-level: it only descends into a level when the current level has no match, and
        /// every branch at that level is searched, so matches in several branches are all selected.
        /// </summary>
        private static void FindParentAndSelectChild(TreeViewItemData child, ObservableCollection<TreeViewItemData> collection)
        {
            // ToArray materialises the matches before the loop, so expanding a node, which may
            // change its Items, cannot disturb the enumeration.
            var childsParent = collection.Where(t => t.Object == child.Parent).ToArray();

            if (childsParent.Any())
            {
                foreach (var childParent in childsParent)
                {
                    childParent.ExpandedCommand.Execute(true);
                    childParent.IsSelected = true;
                }
            }
            else
            {
                // With no parent at this level, each subtree is searched. An empty collection ends
                // the recursion.
                foreach (var treeViewItemData in collection)
                {
                    FindParentAndSelectChild(child, treeViewItemData.Items);
                }
            }
        }

        /// <summary>
        /// Asks the server for deleted templates and checks each template loaded in memory against
        /// them. For each template, the first draft or published relation that points at a deleted
        /// template, matched on TemplateId, TargetLanguage and OutputFormat together, triggers a
        /// dialog. If the user chooses ChangedAndDelete, the template is deleted from the
        /// repository.
        /// </summary>
        private void CheckForDeletedReferences(ITemplateRepository<Template, TemplateRelation> repository)
        {
            var deletedTemplates = repository.GetTemplatesFromServer(deleted: true);

            // With nothing deleted on the server there is nothing to match, so the in-memory loop
            // is skipped entirely.
            if (deletedTemplates.Count == 0) return;

            foreach (var template in repository.TemplatesLoadedInMemory)
            {
                // Reset to true for every template, so a template is kept unless its own dialog
                // answer says otherwise.
                var mine = true;

                foreach (var relation in template.Relations())
                {
                    // Relations that are neither draft nor published are never checked against the
                    // deleted list.
                    if (relation.Item2.IsDraft || relation.Item2.IsPublished)
                    {
                        Template deletedReferencedItem = null;

                        var relationGuid = relation.Item2.TemplateId;
                        var relationLanguage = relation.Item2.TargetLanguage;
                        var relationOutputFormat = relation.Item2.OutputFormat;

                        // A deleted template counts as the referenced one only if all three keys
                        // match. For example, the same TemplateId in another TargetLanguage is
                        // skipped.
                        foreach (var deletedTemplate in deletedTemplates)
                        {
                            if (relationGuid != deletedTemplate.TemplateId ||
                                relationLanguage != deletedTemplate.TargetLanguage ||
                                relationOutputFormat != deletedTemplate.OutputFormat)
                            {
                                continue;
                            }
                            else
                            {
                                deletedReferencedItem = deletedTemplate;
                                break;
                            }
                        }

                        if (deletedReferencedItem != null)
                        {
                            // The dialog receives both the referencing template and the deleted
                            // template it points to.
                            var result = TaskDialogMessageBox.EditorWindow_MessageBox_ReferenceDeleted(
                                new[] {template, deletedReferencedItem});

                            if (result == TaskDialogMessageBox.Result.ChangedAndKeep)
                            {
                                mine = true;
                            }
                            else if (result == TaskDialogMessageBox.Result.ChangedAndDelete)
                            {
                                mine = false;
                            }

                            // Leaves the relation loop after the first deleted reference, so each
                            // template shows at most one dialog. Any answer other than the two
                            // handled above leaves mine at true.
                            break;
                        }
                    }
                }

                if (!mine)
                {
                    repository.Delete(template.GetIds());
                }
            }
        }

        /// <summary>
        /// Saves every version of the given template through a client-side pipeline and returns
        /// that call's result. In remote mode it then blocks on a modal progress dialog until the
        /// pipeline state reports finished or the user cancels through the dialog.
        /// </summary>
        private bool SaveAllVersions(Guid templateId)
        {
            // The local is a pipeline wrapping _repository; its State and CreationMode are what
            // the code below polls and checks.
            var repository = new ClientSideJalneTroPipeline(_repository);
            var result = repository.SaveAllVersions(templateId, "");

            if (repository.CreationMode == CreationMode.Remote)
            {
                var cancellationTokenSource = new CancellationTokenSource();
                var cancellationToken = cancellationTokenSource.Token;

                // Background loop that polls State.IsFinished; ThrowIfCancellationRequested ends
                // it when the progress dialog's cancel fires the shared token source.
                var save = ITaskHelperUtils.LongRunning($"Save {templateId}", () =>
                {
                    while (true)
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        if (repository.State.IsFinished)
                        {
                            break;
                        }
                    }
                }, cancellationToken).WithErrorReporting(_logger);

                // The same CancellationTokenSource is passed to the dialog so that cancelling
                // there stops the polling loop above.
                var progress = TaskDialogMessageBox.ShowProgress(_container,
                    Resource.EditorWindow_Info_ProgressDialog, cancellationTokenSource);

                // When the polling task completes, the dialog is told to close; this is what lets
                // the ShowDialog call below return.
                ITaskHelperUtils.WhenAll(save).Then(() =>
                {
                    progress.Report(new TaskDialogProgressState
                    {
                        CloseDialog = true
                    });
                }).WithErrorReporting(_logger);

                // Modal: execution stays here until CloseDialog is reported or the dialog is
                // otherwise closed.
                progress.ShowDialog();
            }

            // The returned value comes from the SaveAllVersions call itself, not from the wait or
            // a cancellation.
            return result;
        }

        /// <summary>
        /// Registers both handlers on the message bus for this view model. UnsubscribeFromEvents
        /// must pass the same method groups and view model to undo it.
        /// </summary>
        private void SubscribeToEvents(EditorWindowViewModel viewModel)
        {
            _messageBusAccess.SubscribeTemplateDeleted(OnTemplateDelete, viewModel);
            _messageBusAccess.SubscribeTemplateChanged(OnTemplateChanged, viewModel);
        }

        /// <summary>
        /// Counterpart of SubscribeToEvents. OnTemplateChanged calls it when the editor's own
        /// template is deleted.
        /// </summary>
        private void UnsubscribeFromEvents(EditorWindowViewModel viewModel)
        {
            _messageBusAccess.UnsubscribeTemplateDeleted(OnTemplateDelete, viewModel);
            _messageBusAccess.UnsubscribeTemplateChanged(OnTemplateChanged, viewModel);
        }

        /// <summary>
        /// Reacts to a template deleted from a window whose identifier matches no open editor view
        /// model: that window's DataContext is rebuilt from the template id and the user is told
        /// their changes are lost.
        /// </summary>
        private void OnTemplateDelete(TemplateUpdateEventArgs args)
        {
            // Each guard returns early: the event must be OnDelete, must carry its origin window,
            // and no editor in _editorWindowViewModels may have a FullName equal to the origin
            // identifier.
            if (args.Event != TemplateUpdateEventArgs.EventType.OnDelete) return;
            if (args.OriginWindow == null) return;
            if (_editorWindowViewModels.Any(model => model.FullName == args.OriginIdentifier)) return;

            // Work that touches the window runs through the UI service. The discard means the
            // handler does not wait for it.
            _ = _uiService.InvokeAsync(() =>
            {
                // GetViewModel may show loading dialogs and returns null if the user cancels
                // there. The task dialog is then shown non-modally and owned by the origin window.
                var window = (EditorWindow)args.OriginWindow;

                ((FrameworkElement)window).DataContext = GetViewModel(args.TemplateId, window);

                var taskDialog = (Window)TaskDialogMessageBox.EditorWindow_MessageBox_DeletedChangesLost();

                taskDialog.Owner = window;
                taskDialog.Show();
            });
        }

        /// <summary>
        /// Updates the open editor whose FullName equals the event's origin identifier. A delete of
        /// that editor's own template only unsubscribes it. Otherwise the sub-document list and the
        /// relations referring to args.TemplateId are adjusted for delete, new and restore events.
        /// </summary>
        private void OnTemplateChanged(TemplateUpdateEventArgs args)
        {
            if (args.Event == TemplateUpdateEventArgs.EventType.New) return;
            if (args.OriginWindow == null) return;
            // Events of type New are ignored here; OnNew is handled further down. The All check
            // returns early when no open editor matches the origin identifier.
            if (_editorWindowViewModels.All(model => model.FullName != args.OriginIdentifier)) return;

            var affectedEditorViewModel = _editorWindowViewModels.FirstOrDefault(viewModel => viewModel.FullName == args.OriginIdentifier);

            if (affectedEditorViewModel == null) return;

            // Once the edited template itself is gone, the editor stops listening. Later events
            // for it are no longer delivered to this handler.
            if (args.Event == TemplateUpdateEventArgs.EventType.OnDelete && args.TemplateId == affectedEditorViewModel.Id)
            {
                UnsubscribeFromEvents(affectedEditorViewModel);
            }
            else
            {
                // The in-memory template is found by args.Id, while the relation and sub-document
                // lookups below use args.TemplateId.
                var affectedTemplate = _repository.TemplatesLoadedInMemory.FirstOrDefault(template => template.Id == args.Id);

                // Ordinary and static relations are gathered into one array, so a single list can
                // be removed from both collections and checked against the selection.
                var affectedRelations = affectedEditorViewModel.EditorTabRelationsViewModel.Relations.Where(r => r.SubTemplateId == args.TemplateId);
                var affectedStaticRelations = affectedEditorViewModel.EditorTabRelationsViewModel.StaticRelations.Where(r => r.SubTemplateId == args.TemplateId);
                var allAffectedRelations = affectedRelations.Concat(affectedStaticRelations).ToArray();

                // On delete the sub-document entry is dropped, and every relation referring to the
                // deleted template is removed from both relation lists.
                if (args.Event == TemplateUpdateEventArgs.EventType.OnDelete)
                {
                    var affectedViewModel = affectedEditorViewModel.EditorTabRelationsViewModel.AvailableSubDocuments.FirstOrDefault(t => t.TemplateId == args.TemplateId);
                    if (affectedViewModel != null)
                    {
                        affectedEditorViewModel.EditorTabRelationsViewModel.AvailableSubDocuments.Remove(affectedViewModel);
                    }

                    if (allAffectedRelations.Any())
                    {
                        affectedEditorViewModel.EditorTabRelationsViewModel.Relations.RemoveAll(allAffectedRelations);
                        affectedEditorViewModel.EditorTabRelationsViewModel.StaticRelations.RemoveAll(allAffectedRelations);

                        // If the selected relation was removed, the selection is cleared and the
                        // chooser view is shown instead of the removed relation's view.
                        if (allAffectedRelations.Contains(affectedEditorViewModel.EditorTabRelationsViewModel.SelectedRelation))
                        {
                            affectedEditorViewModel.EditorTabRelationsViewModel.SelectedRelation = null;
                            affectedEditorViewModel.EditorTabRelationsViewModel.SelectedViewModel = affectedEditorViewModel.EditorTabRelationsViewModel.ChooserViewModel;
                        }
                    }
                }
                else if (args.Event == TemplateUpdateEventArgs.EventType.OnNew)
                {
                    // On OnNew a missing sub-document entry is added from the in-memory template.
                    // An existing entry is refreshed, and the names of the relations pointing to
                    // it are updated.
                    var affectedViewModel = affectedEditorViewModel.EditorTabRelationsViewModel.AvailableSubDocuments.FirstOrDefault(t => t.TemplateId == args.TemplateId);

                    if (affectedViewModel == null)
                    {
                        affectedEditorViewModel.EditorTabRelationsViewModel.AvailableSubDocuments.Add(SimpleTemplateViewModel.MapFrom(affectedTemplate, MetaTemplateDirectory.Instance));
                    }
                    else
                    {
                        // SuppressChangeTracking wraps the refresh so that updating from the
                        // server copy is not itself recorded as a user edit.
                        affectedViewModel.SuppressChangeTracking(() => affectedViewModel.UpdateFrom(affectedTemplate));

                        if (allAffectedRelations.Any() && affectedTemplate != null)
                        {
                            // update the node in Template tree
                            foreach (var affectedRelation in allAffectedRelations)
                            {
                                // Each affected relation takes the template's current name under
                                // suppressed tracking. The surrounding check skips this when
                                // affectedTemplate was not found in memory.
                                affectedRelation.SuppressChangeTracking(() =>
                                    affectedRelation.Name = affectedTemplate.GetName());
                            }
                        }
                    }
                }
                else if (args.Event == TemplateUpdateEventArgs.EventType.OnRestore)
                {
                    // On restore the preview is reloaded only if a sub-template view model exists,
                    // is displaying a template and has Id equal to args.Id.
                    if (affectedEditorViewModel.EditorTabRelationsViewModel.SubTemplateViewModel != null &&
                        affectedEditorViewModel.EditorTabRelationsViewModel.SubTemplateViewModel.TemplateToDisplay != null &&
                        affectedEditorViewModel.EditorTabRelationsViewModel.SubTemplateViewModel.Id == args.Id)
                    {
                        affectedEditorViewModel.EditorTabRelationsViewModel.SubTemplateViewModel.ReloadPreview();
                    }
                }
            }
        }

        /// <summary>
        /// Builds and registers the editor view model for a template. In remote mode it first shows
        /// a loading window and an ImportOrReexportWindow while the root conversion state loads,
        /// and returns null if the user cancels there. The view model gets handler regions, the
        /// template and an unchanged copy, sub-document and parameter lists, the template tree, a
        /// conversion context and a message list.
        /// </summary>
        public EditorWindowViewModel GetViewModel(Guid internalTemplateId, EditorWindow window)
        {
            // The pipeline state is looked up once; the remote branch waits on it and reads its
            // MetaFile.
            var state = _repository.State.FindState(internalTemplateId);

            MetaFile metaFile;

            // Only remote mode loads a meta file; in every other mode the view model is created
            // with a null meta file.
            if (_repository.GetCreationMode() == CreationMode.Remote)
            {
                var loadingWindow = new LoadingWindow(_container);
                loadingWindow.Owner = window;

                var templateIds = TemplateIds.Internal(internalTemplateId);
                // The load runs as an async operation bound to the calling thread's id and
                // requests the root conversion state in Caching mode.
                var loadTask = ITaskHelperUtils.ExecuteInAsyncOperation(Thread.CurrentThread.ManagedThreadId, () => _repository.GetTemplateRootConversionState(templateIds, CreationMode.Caching)).WithErrorReporting(_logger);
                // Background loop that polls state.IsFinished and takes its MetaFile once
                // finished. This is the task handed to the window as its save task.
                var saveTask = ITaskHelperUtils.LongRunning($"Save Single meta template {templateIds.InternalId}", () =>
                {
                    while (true)
                    {
                        if (state.IsFinished)
                        {
                            metaFile = state.MetaFile;
                            break;
                        }
                    }
                }).WithErrorReporting(_logger);

                // The ImportOrReexportWindow receives both tasks and its Result decides the branch
                // below. The loading window gets a reference to it through ExportWindow.
                var importOrReexportWindow = new ImportOrReexportWindow(loadTask, saveTask);
                loadingWindow.ExportWindow = importOrReexportWindow;
                // Both dialogs are modal and shown one after the other; the second opens only once
                // the loading window has closed.
                loadingWindow.ShowDialog();
                importOrReexportWindow.ShowDialog();

                // Initialized takes the meta file from the export task's
                // TemplateRootConversionState. Cancel closes the loading window and returns null
                // without registering a view model. Any other result falls back to the state's
                // MetaFile.
                if (importOrReexportWindow.Result == LoadingWindow.Result.Initialized)
                {
                    metaFile = ((DocumentEngine.PipelineComponents.PipelineHandler.TemplateRootConversionState)importOrReexportWindow.ExportTask.Result).MetaFile;
                }
                else if (importOrReexportWindow.Result == LoadingWindow.Result.Cancel)
                {
                    loadingWindow.Close();
                    return null;
                }
                else
                {
                    metaFile = state.MetaFile;
                }
            }
            else
            {
                metaFile = null;
            }

            // The view model is added to _editorWindowViewModels before it is filled in, so the
            // message-bus handlers can match it by FullName from here on.
            var editorWindowViewModel = new EditorWindowViewModel(_container, internalTemplateId, metaFile);
            _editorWindowViewModels.Add(editorWindowViewModel);

            // Region names from every module's handling regions are appended to the shared
            // TemplateHandlingRegions list on each call. Each name in the list then gets a region
            // on this view model through its indexer.
            if (_documentFunctionModuleResourceManager.GetModules().Any())
            {
                _documentFunctionModuleResourceManager.TemplateHandlingRegions.AddRange(_documentFunctionModuleResourceManager.GetModules().SelectMany(m => m.TemplateHandlingRegions).SelectMany(r => r.TemplateHandlingRegions).Select(t => t.Name));
            }

            foreach (var templateHandlingRegion in _documentFunctionModuleResourceManager.TemplateHandlingRegions)
            {
                editorWindowViewModel[templateHandlingRegion] = editorWindowViewModel.AddRegion(templateHandlingRegion);
            }

            // Every change to the repository's Changes collection re-evaluates whether
            // ToggleRelation can execute in each relations view model of this editor. The handler
            // is added on each call.
            _repository.Changes.CollectionChanged += (sender, args) =>
            {
                foreach (EditorTabRelationsViewModel vm in AllEditorTabRelationsViewModels(editorWindowViewModel))
                {
                    vm.ToggleRelation.RaiseCanExecuteChanged();
                }
            };

            // Overload taking only the id; its result becomes both the edited Template and, via
            // Template.Copy, the UnchangedTemplate baseline.
            var viewModel = GetViewModel(internalTemplateId);

            editorWindowViewModel.Template = viewModel;
            editorWindowViewModel.UnchangedTemplate = Template.Copy(viewModel);

            // Sub-document entries are resolved from Cache mode using the stored id or, failing
            // that, the internal id, against the meta file loaded above. That meta file is null
            // outside remote mode.
            editorWindowViewModel.EditorTabRelationsViewModel.AvailableSubDocuments = new ObservableCollection<SimpleTemplateViewModel>(
                viewModel.SubDocumentRelations
                    .Select(t => _repository.GetTemplate(
                            TemplateIds.TemplateIdOnStoredOrInternal(t.SubTemplateId, t.SubTemplateInternalId),
                            CreationMode.Cache, metaFile))
                    .Select(t =>
                        SimpleTemplateViewModel.MapFrom(t, MetaTemplateDirectory.Instance)));

            // Parameter ids equal to Guid.Empty are skipped; the rest are fetched with
            // ForceRemotely.
            editorWindowViewModel.ParametersTabViewModel.Available = new ObservableCollection<SimpleTemplateViewModel>(
                viewModel.Parameters
                    .Where(t => t != Guid.Empty)
                    .Select(t => _repository.GetTemplate(TemplateIds.ForceRemotely(t)))
                    .Select(t => SimpleTemplateViewModel.MapFrom(t, MetaTemplateDirectory.Instance)));

            editorWindowViewModel.TemplateTree = GetTemplateTree(editorWindowViewModel);

            // A fresh ConversionContext is filled from the template before being attached.
            // initializeConversionContext copies the template's language, format and phrase fields
            // onto its meta file.
            var converterPipelineContext = new ConversionContext();
            initializeConversionContext(editorWindowViewModel.Template, converterPipelineContext);
            editorWindowViewModel.ConversionContext = converterPipelineContext;

            editorWindowViewModel.MessagesListViewModel = new MessagesListViewModel(_container);

            return editorWindowViewModel;
        }

        /// <summary>
        /// When quitting the window, it ensures the data will be back-up
        /// And releases EditorWindowViewModel
        /// </summary>
        /// <param name="viewModel"></param>
        /// <param name="e"></param>

        public void ExitEditorWindow(EditorWindowViewModel viewModel, CancelEventArgs e = null)
        {
            // Closing an already disposed view model does nothing, and no dialog is shown.
            if (!viewModel.IsDisposed)
            {
                // When a prompt is required, the answer decides whether the template is deleted,
                // kept or the close is abandoned. Without a prompt the view model is simply
                // disposed.
                if (viewModel.AskBeforeExit)
                {
                    var result = TaskDialogMessageBox.EditorWindow_MessageBox_ClosingEditor();

                    switch (result)
                    {
                        // YesDelete removes the template by its internal id and disposes the view
                        // model without saving.
                        case TaskDialogMessageBox.Result.YesDelete:
                            _repository.Delete(TemplateIds.Internal(viewModel.Template.Id));
                            viewModel.Dispose();
                            break;
                        case TaskDialogMessageBox.Result.YesKeep:
                            // YesKeep writes the editor state into the template first, so
                            // ModifiedSinceSaved below reflects those changes.
                            SaveViewModelIntoTemplate(viewModel, viewModel.Template);

                            // The template and its meta file are saved only when modified since
                            // the last save; either way the view model is disposed.
                            if (viewModel.Template.ModifiedSinceSaved)
                            {
                                _repository.Save(viewModel.Template);
                                _repository.Save(viewModel.Template.MetaFile);
                            }

                            viewModel.Dispose();
                            break;

                        case TaskDialogMessageBox.Result.Close:
                        default:
                            // Close, and any unrecognised answer, cancel the window's closing
                            // event when one was passed, and return with the view model still
                            // alive.
                            if (e != null)
                            {
                                e.Cancel = true;
                            }
                            return;
                    }
                }
                else
                {
                    viewModel.Dispose();
                }
            }
        }

        /// <summary>
        /// Reexport button click handler, which shows a confirmation dialog
        /// and if ok - starts the reexport of a template.
        /// </summary>
        /// <param name="viewModel"></param>
        /// <param name="window"></param>

        public async void ReexportButtonClick(EditorWindowViewModel viewModel, Window window)
        {
            // Only an explicit Yes proceeds; every other answer returns before any conversion work
            // starts.
            var result = TaskDialogMessageBox.EditorWindow_MessageBox_ConfirmReexportAynchron(window);

            if (result != TaskDialogMessageBox.Result.Yes) return;

            // RepopulateConversionState.On asks the workspace start to rebuild the conversion
            // state. Being async void, a failure here goes to the synchronization context, not to
            // a caller.
            await InitializeConversionAndWorkspaceAsync(viewModel, RepopulateConversionState.On);
        }

        /// <summary>
        /// Builds a plain-text summary of a template: its label, the templates it uses, and the
        /// names of its document and converter functions. The summary comes from visiting the
        /// template's meta file. It returns "No repository" when _repository does not implement
        /// IRepository.
        /// </summary>
        public string GetClipboardDFSummary(EditorWindowViewModel viewModel)
        {
            var repository = _repository as IRepository;
            if (repository != null)
            {
                var pipelineHostViewModel = viewModel.GetConversionStepViewModel();

                var pipeline = new ClientSideJalneTroPipeline(repository);
                var state = repository.State.FindState(viewModel.Template.Id);
                // Both resolvers are attached to the meta file before the tree is built and
                // visited, as the trailing comment states.
                var metaFile = state.MetaFile.SetBarcodeBookmarkResolver(BarcodeBookmarkManager.CreateForControlPanel(repository, pipeline)).SetMetaTemplatePlaceHolderResolver(MetaTemplatePlaceholderResolverFactory.CreateForBin(MetaTemplateDirectory.Instance, repository)); // Important, to trigger getting BarcodeParameter from DynamicDocumentValues
                // The tree is requested CacheFirstThenRemote for the current user's tenant, and
                // WaitToBeFinished blocks the calling thread until it is ready.
                var createTreeState = pipeline.CreateOrGetTreeFromTemplateAsync(metaFile.Id, CreationMode.CacheFirstThenRemote, PipelineVersion.V2, repository.CurrentUser.Tenant.Id);
                createTreeState.WaitToBeFinished();

                var visitor1 = new IMetaTemplatesVisitor();
                var visitor2 = new TemplateDocFunctionVisitor { Repository = repository };
                var visitor3 = new ConverterFunctionVisitor { Repository = repository };

                // One TreeVisitorVisitor runs all three visitors over the meta file in a single
                // pass. Wait blocks until the visit completes.
                var visitor =
                    new TreeVisitorVisitor(new ICommonDocumentFunctionVisitor[] { visitor1, visitor2, visitor3 });
                metaFile.Accept(visitor).Wait();

                // Templates found by the first visitor are resolved through a provider scoped to
                // the edited template, mapped to view models, null results dropped, and sorted by
                // Label then OutputFormat.
                var simpleTemplateViewModels = visitor1.MetaTemplates.Select(template =>
                    SimpleTemplateViewModel.MapFrom(_repository.WithProvider(new TemplateInternalTemplateProvider(viewModel.Template)).GetTemplate(TemplateIds.TemplateIdOnStoredOrInternal(template.TemplateId, template.TemplateInternalId), CreationMode.Cache, metaFile),  MetaTemplateDirectory.Instance)).Where(t => t != null).OrderBy(t => t.Label).ThenBy(t => t.OutputFormat);

                var templateDF = visitor2.TemplateDoc
                    .Select(templateDoc
                        => new DocumentFunctionViewModel(templateDoc)).ToArray();
                var converterDf = visitor3.TemplateDoc
                    .Select(templateDoc
                        => new DocumentFunctionViewModel(templateDoc)).ToArray();

                // Items are joined with "; ". For example, templates labelled Letter in pdf and
                // Annex in docx give "Annex.docx; Letter.pdf" after the sort.
                var templates = String.Join("; ",
                    simpleTemplateViewModels.Select(viewModel2 => $"{viewModel2.Label}.{viewModel2.OutputFormat}"));

                var templateDFS = String.Join("; ",
                    templateDF.Select(viewModel2 => $"{viewModel2.Name}"));

                var converterDFS = String.Join("; ",
                    converterDf.Select(viewModel2 => $"{viewModel2.Name}"));

                // Result is four lines: "Template: " with the label, then the three captions each
                // followed by their joined list; an empty list leaves just the caption on its
                // line.
                var builder = new StringBuilder();
                builder.Append("Template: ");
                builder.AppendLine(viewModel.Template.Label);

                builder.Append(Resource.MetaTemplate_Templates_Used_Caption + " ");
                builder.AppendLine(templates);

                builder.Append(Resource.MetaTemplate_DocumentFunctions_Used_Caption + " ");
                builder.AppendLine(templateDFS);

                builder.Append(Resource.MetaTemplate_ConverterFunctions_Used_Caption + " ");
                builder.AppendLine(converterDFS);
                return builder.ToString();
            }
            return "No repository";
        }

        /// <summary>
        /// Writes the editor state into saveIntoTemplate. If the template's tree item has a root
        /// conversion state, the meta file is saved into it. In remote mode the DocFunction
        /// relations are recomputed from the meta file. The sub-document relations and the
        /// parameter ids are then assigned to the template.
        /// </summary>
        public void SaveViewModelIntoTemplate(EditorWindowViewModel viewModel, Template saveIntoTemplate)
        {
            // SingleOrDefault yields null when no tree item has this Id and throws if more than
            // one does.
            var selectedTemplateTreeItem = viewModel.Template.MetaFile.TemplateTreeItems.SingleOrDefault(i => i.Id == saveIntoTemplate.Id);

            if (selectedTemplateTreeItem != null)
            {
                TemplateRootConversionState root = null;

                // Without a root conversion state on the context, no state save happens and only
                // the relations and parameters below are written.
                if(viewModel.ConversionContext.RootConversionState != null)
                {
                    root = viewModel.ConversionContext.RootConversionState.Find(selectedTemplateTreeItem.Id);
                }

                if(root != null)
                {
                    // save template
                    var state = root.Find(selectedTemplateTreeItem.Id);

                    root.MetaFile.SaveIntoState(state);
                }
            }

            // Works on a copy of the view model template's relations, so the edits below touch the
            // list and not the original array until it is assigned.
            var subDocumentRelations = viewModel.Template.SubDocumentRelations.ToList();

            // Only in remote mode with an IRepository are document function relations recomputed;
            // otherwise the existing relations are written back unchanged.
            if (_repository is IRepository repository && repository.GetCreationMode() == CreationMode.Remote)
            {
                // External users pass CreationMode.Caching; internal users pass null.
                var localSubDocumentRelations = new ClientSideJalneTroPipeline(_repository).GetSubDocumentsFromDocFunctions(
                    saveIntoTemplate.MetaFile as MetaFile, saveIntoTemplate.TargetLanguage,
                    repository.CurrentUser.IsExternal
                        ? (CreationMode?) CreationMode.Caching
                        : null);

                // A null result from the pipeline becomes an empty set, so the step below then
                // removes every DocFunction relation and adds none.
                var convertedSubDocumentRelations = new HashSet<TemplateRelation>(localSubDocumentRelations?
                    .Select(item => new TemplateRelation
                    {
                        SubTemplateId = item.TemplateId,
                        SubTemplateInternalId = item.InternalId
                    }) ?? new TemplateRelation[0]);
                // Exchange the document functions relations with the new ones (get "Preview" and "Export" methods)
                subDocumentRelations.RemoveAll(r => r.Type == "DocFunction");
                // Each replacement relation keeps only SubTemplateId and is typed "DocFunction";
                // the internal id collected above is not carried over.
                subDocumentRelations.AddRange(convertedSubDocumentRelations.Select(r =>
                    new TemplateRelation
                    {
                        SubTemplateId = r.SubTemplateId,
                        Type = "DocFunction"
                    }));
            }

            saveIntoTemplate.SubDocumentRelations = subDocumentRelations.ToArray();

            // Parameters are taken in the order of the Available list, one TemplateId per entry.
            var parameters = viewModel.ParametersTabViewModel.Available
                .Select(item => item.TemplateId)
                .ToArray();

            saveIntoTemplate.Parameters = parameters;
        }

        /// <summary>
        /// Opens the template editor in a new designer workspace tab and starts the conversion
        /// workspace. The task it returns completes with the step view model's root conversion
        /// state, after any failure has been reported through HandleExceptionInternal.
        /// </summary>
        private Task<TemplateRootConversionState> InitializeConversionAndWorkspaceAsync(EditorWindowViewModel viewModel, RepopulateConversionState repopulateConversionState)
        {
            var conversionStepViewModel = viewModel.GetConversionStepViewModel();

            // The designer window is read from application properties and cast directly; the
            // workspace tab and its lifetime hook are both attached to it.
            var designerWindow = (DesignerWindow)Application.Current.Properties[Helper.Constants.DesignerWindow];
            // The first callback names the tab. When OutputPathIsWWExe is set, it appends the
            // output path's extension to a name that lacks it and has no dot. For example,
            // "Invoice" with output path "out/x.pdf" becomes "Invoice.pdf", while "Invoice.v2" is
            // left as is.
            var designDocument = WorkspaceHelper.CreateFile(designerWindow, false, item =>
            {
                string extension = Path.GetExtension(item.OutputPath);

                if (extension != null && item.OutputPathIsWWExe)
                {
                    string newName = item.Name;

                    // GetExtension returns an empty string for a path without an extension, and
                    // IsNullOrWhiteSpace then leaves the name unchanged.
                    if (!string.IsNullOrWhiteSpace(extension) &&
                        !newName.EndsWith(extension, StringComparison.CurrentCultureIgnoreCase)
                        && !newName.Contains("."))
                    {
                        newName += extension;
                    }

                    return newName;
                }
                return item.Name;
            }, treeViewItem =>
            {
                var layoutContent = treeViewItem;

                if (layoutContent != null)
                {
                    // The second callback resizes the conversion step view model, re-fetched at
                    // call time, whenever a non-null tree view item is passed.
                    var conversionStepViewModelInner = viewModel.GetConversionStepViewModel();

                    if (conversionStepViewModelInner != null)
                    {
                        conversionStepViewModelInner.Resize();
                    }
                }
            });

            // single instance for internal and published view
            var conversionEditor = new TemplateEditorWindow
            {
                DataContext = viewModel,
                Title = LocalizationHelper.TranslateWithFormat("DesignerWindowsViewModel_Title_TemplateEditorWindow",
                        LocalizationHelper.Translate(viewModel.Template.Information))
            };

            // Remove the document only when closing/branching (blocks editor)
            designerWindow.EditorWindowDispose.CollectionChanged += (sender, args) =>
            {
                // The tab is removed only when this exact view model is added to
                // EditorWindowDispose; additions of other view models are ignored.
                if (args.Action == NotifyCollectionChangedAction.Add && args.NewItems.Contains(viewModel))
                {
                    designerWindow.RemoveTab(designDocument);
                }
            };

            // The editor window becomes the tab's content; the tab and the editor share the same
            // view model as DataContext.
            designDocument.Content = conversionEditor;

            var showConverterLogs = false;
            var showPipelineLogs = false;

            // Both log flags stay false if either configuration entry is missing or cannot be
            // converted to a boolean.
            try
            {
                showConverterLogs = Convert.ToBoolean(ConfigurationManager.Instance.Configuration["ShowConverterLogs"]);
                showPipelineLogs =
                    Convert.ToBoolean(ConfigurationManager.Instance.Configuration["ShowPipelineLogs"]);

            }
            catch
            {
                // Swallow if cannot read configuration
            }

            // The continuation runs even on failure and passes each inner exception to
            // HandleExceptionInternal. Reading task.Result on a faulted task then rethrows, so the
            // caller still sees the failure.
            return conversionStepViewModel.StartWorkspaceAsync(showConverterLogs, showPipelineLogs, _printerManager, repopulateConversionState)
                .ContinueWith(task =>
                {
                    if (task.IsFaulted)
                    {
                        foreach (var e in task.Exception.InnerExceptions)
                        {
                            HandleExceptionInternal(_logger, e);
                        }
                    }

                    return task.Result;
                });
        }

        /// <summary>
        /// Publish button click handler, which :
        /// - make current template published
        /// - display a dialog which indicates if other concerned draft templates should be published too
        /// </summary>
        /// <param name="viewModel"></param>
        /// <param name="window"></param>

        public void PublishButtonClick(EditorWindowViewModel viewModel, Window window)
        {
            // The template to publish is fetched from the server list by the editor's template Id.
            var publishThisTemplate = _repository.GetTemplatesFromServer().FirstOrDefault(t => t.Id == viewModel.Template.Id);

            var publishingWindowViewModel = new PublishingWindowViewModel();

            // The window is built lazily inside ShowDialogWithParent. The tree and the draft
            // lookups below run only when the dialog is actually shown.
            Func<Window> publishingWindow = () =>
            {
                var pipeline = new ClientSideJalneTroPipeline(_repository);

                // Builds the remote V2 tree for the template and flattens it with All(true) into a
                // list of nodes.
                var draftTemplatesInDraftNotPublished =
                    pipeline.CreateTreeFromTemplate(TemplateIds.TemplateIdOnStoredOrInternal(publishThisTemplate.TemplateId, publishThisTemplate.Id), CreationMode.Remote, PipelineVersion.V2)
                        .All(true).ToList();

                // The list always starts with a Guid.Empty placeholder carrying the select-title
                // text. The publish step skips that entry by its empty id.
                var draftTemplatesInDraftNotPublishedAsStrings =
                    new List<PublishingWindowViewModel.BasedOnTemplate>
                    {
                        new PublishingWindowViewModel.BasedOnTemplate
                        {
                            InternalId = Guid.Empty,
                            Name = Resource.PublishingWindow_Property_DoPublishedBasedOnDraftTemplates_SelectTitle
                        }
                    };

                if (draftTemplatesInDraftNotPublished.Count > 1)
                {
                    // The first node of the flattened list is skipped; each remaining node's Id
                    // string is parsed as a Guid, and Guid.Parse throws on text that is not one.
                    foreach (var draftTemplateInDraftNotPublished in draftTemplatesInDraftNotPublished.Skip(1).ToList())
                    {
                        var draftTemplate = _repository.GetTemplate(TemplateIds.Internal(Guid.Parse(draftTemplateInDraftNotPublished.Id)));

                        // Only templates not yet published are offered for publishing alongside
                        // this one.
                        if (!draftTemplate.IsPublished)
                        {
                            draftTemplatesInDraftNotPublishedAsStrings.Add(new PublishingWindowViewModel.BasedOnTemplate
                            {
                                InternalId = draftTemplate.Id,
                                Name = draftTemplate.GetName()
                            });
                        }
                    }
                }

                var view = new PublishingWindow();

                publishingWindowViewModel.Label = publishThisTemplate.Label;
                publishingWindowViewModel.Information = publishThisTemplate.Information;
                publishingWindowViewModel.BasedOnTemplatesInDraftNotPublished = draftTemplatesInDraftNotPublishedAsStrings;

                view.DataContext = publishingWindowViewModel;
                return view;
            };

            ShowDialogWithParent(publishingWindow, window, result =>
            {
                // True publishes this template and, if chosen in the dialog, every offered
                // template except the Guid.Empty placeholder. Any other result refreshes
                // IsPublished on the edited template.
                if (result == true)
                {
                    // publish draft
                    PublishTemplateInternal(publishThisTemplate);

                    // publish draft too concerned
                    if (publishingWindowViewModel.DoPublishedBasedOnDraftTemplates)
                    {
                        foreach (var basedOnTemplates in publishingWindowViewModel.BasedOnTemplatesInDraftNotPublished)
                        {
                            if (basedOnTemplates.InternalId != Guid.Empty)
                            {
                                var template = _repository.GetTemplate(TemplateIds.Internal(basedOnTemplates.InternalId));
                                PublishTemplateInternal(template);
                            }
                        }
                    }
                }
                else // cancelled
                {
                    viewModel.Template.Refresh(nameof(Template.IsPublished));
                }
            });
        }

        /// <summary>
        /// Publishes one template. Other published templates with the same TemplateId,
        /// TargetLanguage and OutputFormat, searched beyond memory, are first unpublished after the
        /// user confirms. A No answer aborts without publishing anything.
        /// </summary>
        private void PublishTemplateInternal(Template publishThisTemplate)
        {
            //multiple publishing
            //set other versions unpublished

            var allVersions =
                _repository.GetTemplates(
                        t => t.TemplateId == publishThisTemplate.TemplateId && t.TargetLanguage == publishThisTemplate.TargetLanguage &&
                             t.OutputFormat == publishThisTemplate.OutputFormat, onlyLoadInMemory: false).Where(t => t.Id != publishThisTemplate.Id && t.IsPublished);

            // allVersions is a deferred query; Any, the dialog argument and the loop each
            // enumerate it again.
            if (allVersions.Any())
            {
                var dialogResult = TaskDialogMessageBox.EditorWindow_PublishDialog_MultiVersion(allVersions);
                // Returning here also skips publishing publishThisTemplate itself.
                if (dialogResult == TaskDialogMessageBox.Result.No)
                {
                    return;
                }
                // Each previously published version is stamped with the current login and UTC time
                // and saved individually.
                foreach (var version in allVersions)
                {
                    version.IsPublished = false;
                    version.IsPublishedChangedBy = _repository.CurrentUser.LoginName;
                    version.IsPublishedChangedOn = DateTime.UtcNow;
                    _repository.Save(version);
                }
            }

            // A template with a non-empty PriceFunction has its ids added to the repository before
            // being published.
            if (publishThisTemplate.PriceFunction != Guid.Empty)
            {
                _repository.Add(publishThisTemplate.GetIds());
            }

            // Flag and change stamp are set together and persisted by the single Save below.
            publishThisTemplate.IsPublished = true;
            publishThisTemplate.IsPublishedChangedBy = _repository.CurrentUser.LoginName;
            publishThisTemplate.IsPublishedChangedOn = DateTime.UtcNow;

            _repository.Save(publishThisTemplate);
        }

        /// <summary>
        /// Marks the editor's template as draft after confirmation, stamping login and UTC time. A
        /// No answer only refreshes IsDraft on the edited template. Before marking, all versions
        /// are saved; when that succeeds the template is reloaded so the change lands on the saved
        /// copy.
        /// </summary>
        public void MarkAsDraftButtonClick(EditorWindowViewModel viewModel, Window window)
        {
            var markAsDraftThisTemplate = _repository.GetTemplatesFromServer().FirstOrDefault(t => t.Id == viewModel.Template.Id);

            var taskDialogResult = TaskDialogMessageBox.EditorWindow_ConfirmDialog_IsDraft();

            if (taskDialogResult == TaskDialogMessageBox.Result.No)
            {
                viewModel.Template.Refresh(nameof(Template.IsDraft));
                return;
            }

            // SaveAllVersions may block on its progress dialog in remote mode before this check is
            // evaluated.
            if (SaveAllVersions(markAsDraftThisTemplate.TemplateId))
            {
                markAsDraftThisTemplate = _repository.GetTemplate(markAsDraftThisTemplate.GetIds());
            }

            markAsDraftThisTemplate.IsDraft = true;
            markAsDraftThisTemplate.IsDraftChangedBy = _repository.CurrentUser.LoginName;
            markAsDraftThisTemplate.IsDraftChangedOn = DateTime.UtcNow;

            _repository.Save(markAsDraftThisTemplate);
        }

        /// <summary>
        /// Try to open the editor of the corresponding draft template.
        /// </summary>
        /// <param name="templateViewModel"></param>
        /// <param name="tabPart"></param>

        public void OpenDraftButtonClick(EditorWindowViewModel templateViewModel, EditorTabPart tabPart)
        {
            // Internal_Id of the edited template is the fallback opened when no single draft of
            // the selected sub-template is found.
            var draftVersion = templateViewModel.Template.Internal_Id;

            // The controller used to open editors comes from the designer window's
            // DesignerWindowsViewModel, not from this instance.
            var templateController = ((DesignerWindowsViewModel)((Window)Application.Current.Properties[Helper.Constants.DesignerWindow]).DataContext).TemplateEditorController;
            var selectedSubRelationVm = templateViewModel.EditorTabRelationsViewModel.SelectedRelation;

            // With a relation selected, drafts of its sub-template are looked for first. Exactly
            // one is opened, several show a message and stop, and none falls through to the
            // fallback below.
            if (selectedSubRelationVm != null)
            {
                var selectedSubTemplateId = selectedSubRelationVm.SubTemplate.TemplateId;
                // Drafts must match the selected sub-template's TemplateId and the edited
                // template's TargetLanguage and OutputFormat.
                var templates = _repository.GetTemplates(template =>
                    // get all versions of the select sub template id ...
                    template.TemplateId == selectedSubTemplateId
                    // and filter draft (non published) templates
                    && template.IsDraft
                    // and filter templates in target language
                    && template.TargetLanguage == templateViewModel.Template.TargetLanguage
                    // and filter templates in output format
                    && template.OutputFormat == templateViewModel.Template.OutputFormat);

                if (templates.Count > 1)
                {
                    var msg = TaskDialogMessageBox.EditorWindow_MessageBox_MultipleDraftVersions();
                    ((Window)msg).Show();
                    return;
                }
                else if (templates.Count == 1)
                {
                    // The editor is opened with both trailing arguments 0, as in the fallback
                    // below.
                    templateController.OpenTemplateEditor(templates.Single().Id, (Window)Application.Current.Properties[Constants.DesignerWindow], 0, 0);
                    return;
                }
            }

            // When there is no single draft, the Preview tab shows an unexpected-error dialog
            // instead of opening the fallback.
            if (tabPart == EditorTabPart.Preview)
            {
                // preview mode
                ((Window)TaskDialogMessageBox.ShowUnexpectedError(Guid.Empty, new InvalidOperationException())).Show();
            }
            else
            {
                templateController.OpenTemplateEditor(draftVersion, (Window)Application.Current.Properties[Helper.Constants.DesignerWindow], 0, 0);
            }
        }

        /// <summary>
        /// Creates a branch of the editor's template after the branch dialog is accepted. All
        /// versions are saved first, then the branch is created, filled with the dialog's label,
        /// information and draft choice plus fresh stamps, saved, and opened.
        /// </summary>
        public void BranchButtonClick(EditorWindowViewModel viewModel, EditorWindow window)
        {
            var template = _repository.GetTemplatesFromServer(filter: t => t.Id == viewModel.Template.Id).FirstOrDefault();

            var branchWindowViewModel = new BranchWindowViewModel();

            // The branch dialog starts from the current template's Information and Label, which
            // the user can edit.
            Func<Window> branchingWindow = () =>
            {
                var view = new BranchWindow();

                branchWindowViewModel.Information = viewModel.Template.Information;
                branchWindowViewModel.Label = viewModel.Template.Label;

                view.DataContext = branchWindowViewModel;
                return view;
            };

            ShowDialogWithParent(branchingWindow, window, result =>
            {
                if (result == true)
                {
                    // Its result is not checked; branching goes ahead either way.
                    SaveAllVersions(template.TemplateId);
                    // BranchTemplateInternal returns the new internal id, which is then loaded
                    // from the cache.
                    var branch = TemplateIds.Internal(_repository.BranchTemplateInternal(template.Id));
                    var newTemplate = _repository.GetTemplate(branch, CreationMode.Cache);

                    // The branch keeps the source's TemplateId, records the source Id in
                    // BranchedFrom, and always starts unpublished.
                    newTemplate.TemplateId = template.TemplateId;
                    newTemplate.IsPublished = false;
                    newTemplate.IsDirectlyBranchedFrom = true;
                    newTemplate.IsDraft = branchWindowViewModel.IsDraft;
                    newTemplate.BranchedFrom = template.Id;

                    // Chained assignment gives ModifiedBy, CreatedBy and IsPublishedChangedBy the
                    // same login, and the three dates one UTC time.
                    newTemplate.ModifiedBy = newTemplate.CreatedBy = newTemplate.IsPublishedChangedBy = _repository.CurrentUser.LoginName;
                    newTemplate.IsPublishedChangedOn = newTemplate.CreatedOn = newTemplate.ModifiedOn = DateTime.UtcNow;

                    newTemplate.Information = branchWindowViewModel.Information;
                    newTemplate.Label = branchWindowViewModel.Label;

                    _repository.Save(newTemplate);

                    // The branch opens in a new editor owned by the window the button was in.
                    OpenTemplateEditor(newTemplate.Id, window, 0, 0);
                }
            });
        }

        /// <summary>
        /// Reloads the page URL for the editor whose Guid matches the page's
        /// EditorWindowViewModelGuid, using that editor's request token. Being async void, errors
        /// are not returned to a caller.
        /// </summary>
        public async void RefreshPageButtonClick(GrapesPageViewModel grapesPageViewModel)
        {
            var viewModel = _editorWindowViewModels.FirstOrDefault(e => e.Guid == grapesPageViewModel.EditorWindowViewModelGuid);

            grapesPageViewModel.FullUrl = await grapesPageViewModel.LazyEditorImpl.Value.GetMetaFileJsonFullUrl(viewModel.RequestToken.Token);
        }

        /// <summary>
        /// Sets the context's template, then copies the template's fields onto its meta file
        /// through the overload below.
        /// </summary>
        private void initializeConversionContext(Template viewModelTemplate, ConversionContext converterPipelineContext)
        {
            converterPipelineContext.Template = viewModelTemplate;
            initializeConversionContext(converterPipelineContext);
        }

        /// <summary>
        /// With no template on the context nothing changes. Otherwise the user's internal flag and
        /// the template's fields are copied onto the template's meta file.
        /// </summary>
        private void initializeConversionContext(ConversionContext converterPipelineContext)
        {
            if (converterPipelineContext.Template != null)
            {
                converterPipelineContext.IsUserInternal = _repository.CurrentUser.IsInternal;
                // TargetLanguage and OutputFormat go to TargetLanguage and TargetOutputFormat,
                // while Language and Format go to Language and OutputFormat, so the two format
                // fields come from different template properties.
                converterPipelineContext.Template.MetaFile.TargetLanguage = converterPipelineContext.Template.TargetLanguage;
                converterPipelineContext.Template.MetaFile.TargetOutputFormat = converterPipelineContext.Template.OutputFormat;
                converterPipelineContext.Template.MetaFile.Place = converterPipelineContext.Template.Place;
                converterPipelineContext.Template.MetaFile.Language = converterPipelineContext.Template.Language;
                converterPipelineContext.Template.MetaFile.OutputFormat = converterPipelineContext.Template.Format;
                converterPipelineContext.Template.MetaFile.Phrase = converterPipelineContext.Template.Phrase;
                converterPipelineContext.Template.MetaFile.PhraseRevision = converterPipelineContext.Template.PhraseRevision;
            }
        }
    }
}
