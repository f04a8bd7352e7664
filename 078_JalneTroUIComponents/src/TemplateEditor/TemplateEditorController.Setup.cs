/*
 * Builds and refreshes the template editor's view-model state for one template. That state covers
 * the list of versions with their published and draft flags, the preview image, the
 * document-function tab and the relations tab. Helpers also restore and focus the editor window.
 * ReloadBranches reads every version from the shared _repository, marks the edited version as the
 * selected branch and, when it is the published one, refreshes its published contents without
 * flagging the editor as changed. SetupDocumentFunctionConfig merges the template's assigned
 * functions with the active modules for its meta template and passes each through
 * UpdateDFViewModel, which adds module details and the per-function command list.
 */
using FontAwesome.WPF;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using Microsoft.Practices.ServiceLocation;
using JalneTro.Core.Extensions;
using JalneTro.Core.Interfaces;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.Core.Settings;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Pipeline;
using JalneTro.DocumentEngine.Pipeline.Infrastructure;
using JalneTro.Shared;
using JalneTro.Shared.Document.Pipeline;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Enum;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Collections.Extensions;
using JalneTro.Shared.Repository;
using JalneTro.Shared.Wpf;
using JalneTro.UI.Components.GlobalProviderViewer;
using JalneTro.UI.Components.Infrastructure;
using JalneTro.UI.Components.Localization;
using JalneTro.UI.Components.TemplateEditor.ViewModel;
using JalneTro.UI.Components.TemplateEditor.Views;
using JalneTro.UI.Resources;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using XamlColorSchemeGenerator;
using TreeViewItem = System.Windows.Controls.TreeViewItem;
using UiResources = JalneTro.UI.Components.Localization.Resource;

namespace JalneTro.UI.Components.TemplateEditor
{
    public partial class TemplateEditorController
    {
        /// <summary>
        /// Rebuilds the version list for templateId and syncs the edited template's published and
        /// draft flags, the selected branch and the enabled state of the versioning commands.
        /// </summary>
        private void ReloadBranches(Guid templateId, EditorWindowViewModel currentViewModel)
        {
            MetaTemplateDirectory metaTemplateDirectory = new MetaTemplateDirectory();
            // Versions are listed newest first by CreatedOn, each wrapped in a list item that is
            // later marked active if it is the one being edited.
            currentViewModel.Versioning.Branches = _repository
                .GetAllVersions(templateId)
                .OrderByDescending(t => t.CreatedOn)
                .Select(t => new ConnectedListItem<SimpleTemplateViewModel>(SimpleTemplateViewModel.MapFrom(t, metaTemplateDirectory)))
                .ToList();

            // SingleOrDefault allows at most one published version; two published versions would
            // throw InvalidOperationException here.
            ConnectedListItem<SimpleTemplateViewModel> publishedTemplate = currentViewModel.Versioning.Branches.SingleOrDefault(t => t.Item.IsPublished);
            if (publishedTemplate != null)
            {
                if (currentViewModel.Template.Id == publishedTemplate.Item.Id)
                {
                    // Only when the edited version has just become published are its published
                    // contents fetched again, so an already-published view model is not reloaded
                    // on every refresh.
                    if (!currentViewModel.Template.IsPublished)
                    {
                        // Remembers the dirty flag so that the updates below, which come from
                        // storage rather than from the user, do not leave the editor marked as
                        // changed.
                        bool currentChangeState = currentViewModel.Changed;
                        var contentsAndUpdates = this._repository.GetTemplate(TemplateIds.Published(templateId), CreationMode.Published);
                        currentViewModel.Template.State = (TemplateState)contentsAndUpdates.TemplateState;
                        currentViewModel.Template.IsSubDocument = contentsAndUpdates.IsSubDocument;
                        // A stale date switches stale watching on with that date and information;
                        // without one the options go back to disabled.
                        if (contentsAndUpdates.DocumentStaleDate.HasValue)
                        {
                            currentViewModel.DocumentStaleOptions.IsStaleWatchEnabled = EditorTabDocumentStaleOptionsViewModelOptions.Enabled;
                            currentViewModel.DocumentStaleOptions.StaleDateTime = contentsAndUpdates.DocumentStaleDate.Value;
                            currentViewModel.DocumentStaleOptions.StaleInformation = contentsAndUpdates.DocumentStaleInformation;
                        }
                        else
                        {
                            currentViewModel.DocumentStaleOptions.ResetToDisabled();
                        }

                        // Resets only if the editor was clean before and these updates dirtied it;
                        // edits the user had already made stay flagged.
                        if(!currentChangeState && currentViewModel.Changed)
                        {
                            currentViewModel.ResetChanged();
                        }
                    }

                    // These flags are set whether or not the contents were reloaded, copying who
                    // published and when from the listed version.
                    currentViewModel.Template.IsPublished = true;
                    currentViewModel.Template.IsPublishedChangedOn = publishedTemplate.Item.IsPublishedChangedOn;
                    currentViewModel.Template.IsPublishedChangedBy = publishedTemplate.Item.IsPublishedChangedBy;
                }
                else
                {
                    // The edited version is not the published one, but the published version's
                    // change date and user are still copied so the view can show them.
                    currentViewModel.Template.IsPublished = false;
                    currentViewModel.Template.IsPublishedChangedOn = publishedTemplate.Item.IsPublishedChangedOn;
                    currentViewModel.Template.IsPublishedChangedBy = publishedTemplate.Item.IsPublishedChangedBy;

                    // Clamps the selected tab into 0..4, for example 6 becomes 4 and -1 becomes 0.
                    currentViewModel.SelectedTabIndex = Math.Max(0, Math.Min(currentViewModel.SelectedTabIndex, 4));
                }
            }

            // Same handling as for the published version: at most one draft may exist, and its
            // change date and user are copied either way.
            ConnectedListItem<SimpleTemplateViewModel> draftTemplate = currentViewModel.Versioning.Branches.SingleOrDefault(t => t.Item.IsDraft);
            if (draftTemplate != null)
            {
                if (currentViewModel.Template.Id == draftTemplate.Item.Id)
                {
                    currentViewModel.Template.IsDraft = true;
                    currentViewModel.Template.IsDraftChangedOn = draftTemplate.Item.IsDraftChangedOn;
                    currentViewModel.Template.IsDraftChangedBy = draftTemplate.Item.IsDraftChangedBy;
                }
                else
                {
                    currentViewModel.Template.IsDraft = false;
                    currentViewModel.Template.IsDraftChangedOn = draftTemplate.Item.IsDraftChangedOn;
                    currentViewModel.Template.IsDraftChangedBy = draftTemplate.Item.IsDraftChangedBy;
                }
            }

            // FirstOrDefault leaves SelectedBranch null if the edited Id is not among the
            // versions, and then no item is marked active.
            currentViewModel.Versioning.SelectedBranch = currentViewModel.Versioning.Branches.FirstOrDefault(t => t.Item.Id == currentViewModel.Template.Id);
            if (currentViewModel.Versioning.SelectedBranch != null)
            {
                currentViewModel.Versioning.SelectedBranch.IsActive = true;
            }

            // Publish, draft and authorization availability depend on the flags set above, so
            // their CanExecute is re-queried; commands that are not created yet are skipped.
            currentViewModel.AuthorizationCommand?.RaiseCanExecuteChanged();
            currentViewModel.PublishCommand?.RaiseCanExecuteChanged();
            currentViewModel.DraftCommand?.RaiseCanExecuteChanged();
        }
        
        /// <summary>
        /// Shows the stored preview blob of that template version, or the built-in empty-document
        /// image when the repository returns null.
        /// </summary>
        private BitmapSource LoadPreviewImage(Guid internalTemplateId)
        {
            var imageData = _repository.GetTemplateData(internalTemplateId, BlobTypeEnum.Preview);
            return JalneTro.Controls.Helper.GdiToWpfConverter.ConvertGdiToWpf((imageData != null) ? new System.Drawing.Bitmap(new MemoryStream(imageData)) : Core.Resources.EmptyDocument);
        }

        /// <summary>
        /// Fills the document-function tab. Functions assigned to the template keep their stored
        /// order, configuration and active flag. Active modules for the template's meta template
        /// that are not assigned are added as unassigned entries.
        /// </summary>
        private void SetupDocumentFunctionConfig(Core.JalneTroService.Template template, EditorWindowViewModel viewModel, EditorWindow editorWindow)
        {
            var moduleRegister = ServiceLocator.Current.GetInstance<IDocumentFunctionModuleRegister>();
            // ToDictionary throws if two registered modules share an Id; only modules listed for
            // this template's meta template are kept.
            var allAvailableDFs = moduleRegister.GetDocumentFunctionModules(includeInactive: false).Where(df => df.MetaTemplateIds.Contains(template.MetaTemplateId)).ToDictionary(df => df.Id);

            // The functions are ordered by Sort before insertion; Add below throws if the template
            // assigns the same function Id twice.
            IOrderedEnumerable<TemplateDocumentFunction> documentFunctions = template.DocumentFunctions.OrderBy(x => x.Sort);
            Dictionary<Guid, DocumentFunctionViewModel> allDocumentFunctionsAsViewModel = new Dictionary<Guid, DocumentFunctionViewModel>();
            documentFunctions.ForEach(df =>
            {
                allDocumentFunctionsAsViewModel.Add(df.DocumentFunctionId, new DocumentFunctionViewModel
                {
                    Id = df.DocumentFunctionId,
                    Config = df.Configuration,
                    IsAssignedToTemplate = true,
                    Sort = df.Sort,
                    IsActive = df.IsActive ?? true,
                    IsDocumentFunctionActive = _repository.IsDocumentFunctionActive(df.DocumentFunctionId)
                });
            });

            // Assigned functions take priority, so a module already added from the template is not
            // added again as unassigned.
            allAvailableDFs.Values.ForEach(df =>
            {
                if (!allDocumentFunctionsAsViewModel.ContainsKey(df.Id))
                {
                    allDocumentFunctionsAsViewModel.Add(df.Id, new DocumentFunctionViewModel
                    {
                        Id = df.Id,
                        IsAssignedToTemplate = false,
                        IsDocumentFunctionActive = _repository.IsDocumentFunctionActive(df.Id),
                        CustomUi = df as IHaveCustomUI
                    });
                }
            });

            // Assigned functions whose module is inactive or not registered for this meta template
            // get a null module and end up as placeholder entries.
            allDocumentFunctionsAsViewModel.ForEach(vm =>
            {
                var knownDf = allAvailableDFs.GetOrDefault(vm.Key);
                UpdateDFViewModel(template, editorWindow, viewModel, vm.Value, knownDf);
            });

            // The false and true flags load the global and the default provider configuration for
            // the current user; both are shown read-only next to the functions.
            GlobalProviderConfigurationViewModel globalConfigurationViewModel = GlobalConfigurationController.Instance.LoadConfigurationViewModel(false, editorWindow, this._repository.CurrentUser.LoginName);
            GlobalProviderConfigurationViewModel defaultConfigurationViewModel = GlobalConfigurationController.Instance.LoadConfigurationViewModel(true, editorWindow, this._repository.CurrentUser.LoginName);
            globalConfigurationViewModel.IsReadOnly = true;
            defaultConfigurationViewModel.IsReadOnly = true;
            viewModel.DocumentFunctionConfiguration.GlobalConfigurations.Add(globalConfigurationViewModel);
            viewModel.DocumentFunctionConfiguration.GlobalConfigurations.Add(defaultConfigurationViewModel);
            globalConfigurationViewModel.SetUiDispatcher(editorWindow.Dispatcher);
            defaultConfigurationViewModel.SetUiDispatcher(editorWindow.Dispatcher);

            viewModel.DocumentFunctionConfiguration.TemplateInternalId = template.Id;
            // The list is sorted by DisplayName, which UpdateDFViewModel sets above, so this
            // ordering relies on that pass running first.
            viewModel.DocumentFunctionConfiguration.DocumentFunctions.AddRange(allDocumentFunctionsAsViewModel.Values.OrderBy(x => x.DisplayName));
            // Re-applies the chooser's current filter so the visible list includes the newly added
            // functions.
            viewModel.DocumentFunctionConfiguration.ReboundAllOrFilteredDocumentFunctions(viewModel.DocumentFunctionConfiguration.ChooserViewModel.Filter);
        }

        /// <summary>
        /// Copies module details into one function view model and builds its command list; with no
        /// known module it becomes a placeholder named after its Id.
        /// </summary>
        private void UpdateDFViewModel(Core.JalneTroService.Template template, EditorWindow window, EditorWindowViewModel editorWindowViewModel, DocumentFunctionViewModel vm, IDocumentFunctionModule knownDf)
        {
            if (knownDf != null)
            {
                // Unassigned functions get a null Config because the template has no matching
                // entry.
                vm.Config = template.DocumentFunctions.FirstOrDefault(df => df.DocumentFunctionId == vm.Id)?.Configuration;
                // A module's global configuration takes precedence over its default one.
                vm.DefaultConfig = knownDf.GlobalConfiguration ?? knownDf.DefaultConfiguration;
                vm.Description = knownDf.Description;
                vm.IsReadonly = knownDf.IsGlobal;
                vm.Icon = (FontAwesomeIcon)knownDf.FontAwesomeIcon;
                vm.DisplayName = knownDf.DisplayName;
                vm.Name = knownDf.Name;
                // True whenever the template holds no configuration for this function, which
                // includes every unassigned function.
                vm.UseDefaultConfig = template.DocumentFunctions.FirstOrDefault(df => df.DocumentFunctionId == vm.Id)?.Configuration == null;
                vm.Schema = knownDf.ConfigurationSchema;

                // Each function gets its own dialog helper bound to this editor window, created by
                // GetServices.
                vm.DialogHelper = GetServices(window).GetService<IDialogHelper>();
                vm.CustomUi = knownDf as IHaveCustomUI;
                // Gives the configuration commands, the custom UI and the move to the global
                // configuration.
                InitializeDocumentFunctionControl(knownDf, editorWindowViewModel, template, vm, window);

                // The preview shows the merged configuration with the module's validation of it.
                var previewCommand = new UiCommand<String>(message => vm.DialogHelper.ShowModal(() => new ProcessedMergedConfigWindow
                {
                    DataContext = new ProcessedMergedConfigViewModel(knownDf.ValidateConfiguration(vm.MergedConfig), vm.MergedConfig, vm.Name)
                }, result => { }), args => vm.IsActive)
                {
                    // The preview can run only while the function is active, and the dialog result
                    // is ignored.
                    Icon = FontAwesomeIcon.Cog,
                    Text = JalneTro.Controls.Resources.PreviewText,
                    ToolTip = JalneTro.Controls.Resources.PreviewToolTip
                };

                // Read-only (global) modules get neither the custom configuration commands nor the
                // preview; the custom-UI toggle is still added when available.
                var commands = new List<UiCommand<String>>();
                if (!vm.IsReadonly)
                {
                    commands.AddRange(vm.ConvertedCustomConfigCommands ?? new List<UiCommand<String>>());
                    commands.Add(previewCommand);
                }

                if (vm.HasCustomUi)
                {
                    // Starts in the custom editor only if the module says it can show the current
                    // Config.
                    vm.IsInCustomUiMode = vm.CustomUi.CanShowEditor(vm.Config);
                    vm.OpenCustomUICommand = vm.ConfigurationUiCommand;
                    vm.ToggleViewCommand = new UiCommand<String>(message => vm.IsInCustomUiMode = !vm.IsInCustomUiMode)
                    {
                        Icon = FontAwesomeIcon.MousePointer,
                        Text = UiResources.TemplateEditor_DocumentFunctions_CustomUi
                    };
                    commands.Add(vm.ToggleViewCommand);
                }

                vm.CustomCommands = commands;
            }
            else
            {
                // Unknown functions show their raw Id as both name and display name, with a
                // question icon and a localized "unknown" description.
                vm.Name = vm.Id.ToString();
                vm.DisplayName = vm.Id.ToString();
                vm.Icon = FontAwesomeIcon.QuestionCircle;
                vm.Description = Localization.Resource.TemplateEditorWindowTabDocFuncs_UnkownDocFunc;
            }
        }


        private void SetupRelations(Core.JalneTroService.Template template, EditorWindowViewModel viewModel)
        {
            // Sets the template itself as the main template of the relations tab, then builds the
            // sub-template view model.
            viewModel.Relations.MainTemplate = SimpleTemplateViewModel.MapFrom(template, MetaTemplateDirectory.Instance);
            viewModel.Relations.InitSubTemplateViewModel();
        }

        /// <summary>
        /// Creates a new container on each call that holds only a modal dialog helper owned by the
        /// given window.
        /// </summary>
        private static ServiceContainer GetServices(EditorWindow window)
        {
            var services = new ServiceContainer();
            services.AddService<IDialogHelper>(new WpfModalDialogHelper(window));
            return services;
        }

        /// <summary>
        /// Restores a minimized window before activating and focusing it, so it comes to the front
        /// visibly; returns the same window.
        /// </summary>
        private EditorWindow BringEditorToFront(Guid internalTemplateId, EditorWindow window)
        {
            if (window.WindowState == WindowState.Minimized)
            {
                window.WindowState = WindowState.Normal;
            }

            window.Activate();
            window.Focus();

            return window;
        }


        /// <summary>
        /// Returns the controller stored in s_instance.
        /// </summary>
        public static TemplateEditorController Instance => s_instance;


    }
}
