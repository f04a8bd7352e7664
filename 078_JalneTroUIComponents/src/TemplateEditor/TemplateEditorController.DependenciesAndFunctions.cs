/*
 * Wires up the template editor's dependency view and its document-function configuration controls
 * as part of TemplateEditorController. GatherDependenciesAsync builds a template graph from the
 * repository on a worker thread and groups the edges found for the edited template by target
 * template. For each group it picks one representative version, lists every version, and hands the
 * list to the view model through the UI dispatcher. InitializeDocumentFunctionControl attaches
 * commands to a DocumentFunctionViewModel: module-specific configuration commands, a custom editor
 * window, a merged-configuration preview, and moving selected editor text into a new global
 * configuration entry. All of these commands share the same vm, window and _repository.
 */
using ICSharpCode.AvalonEdit;

using MorseCode.ITask;

using Newtonsoft.Json;

using JalneTro.Core;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.Core.WaitDialog;

using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.ServiceLocation;

using JalneTro.DocumentEngine;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Pipeline;
using JalneTro.DocumentEngine.PipelineComponents;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Infrastructure;
using JalneTro.UI.Components.Infrastructure;
using JalneTro.UI.Components.Localization;
using JalneTro.UI.Components.Shared.MessageBox;
using JalneTro.UI.Components.TemplateEditor.Events;
using JalneTro.UI.Components.TemplateEditor.ViewModel;
using JalneTro.UI.Components.TemplateEditor.Views;

using JalneTro.Shared.Repository;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using JalneTro.DocumentEngine.Pipeline.Infrastructure;
using JalneTro.Core.Settings;
using JalneTro.Shared.Document;
using JalneTro.Security.Cryptography;
using JalneTro.Shared;
using JalneTro.Shared.NetStandard.Collections;
using Template = JalneTro.Core.JalneTroService.Template;
using Resource = JalneTro.UI.Components.Localization.Resource;

namespace JalneTro.UI.Components.TemplateEditor
{
    public partial class TemplateEditorController
    {
        /// <summary>
        /// Gathers templates that are depending on the current template version
        /// </summary>
        public async Task GatherDependenciesAsync(EditorWindowViewModel viewModel, Dispatcher dispatcher)
        {
            // Graph construction and repository reads run off the UI thread; results reach the
            // view model only through the dispatcher call at the end.
            await Task.Run(() =>
            {
                // Declared outside the try so items gathered before an exception are still handed
                // to the view model.
                var result = new List<EditorTabDependenciesViewModel.Dependency>();
                try
                {
                    // Fetch all templated and build a graph
                    var graph = DocumentEngine.PipelineComponents.TemplateGraph.Create(_repository);

                    // Iterate all templates that depend on the currently loading template
                    var forwardDependencies = graph.Query(t => t.TemplateId == viewModel.Template.TemplateId).SelectEdges().Results;
                    // Groups every graph node by TemplateId, so all versions of a dependent
                    // template are listed, not only the versions reached by an edge.
                    var byTemplateLookup = graph.Nodes.ToLookup(t => t.TemplateId);
                    // One entry per distinct target TemplateId; e.g. two edges into versions of
                    // template T and one into template U give two entries.
                    foreach (var group in forwardDependencies.GroupBy(g => g.To.TemplateId))
                    {
                        var item = new EditorTabDependenciesViewModel.Dependency()
                        {
                            Id = group.Key.ToString(),
                            IsDraft = group.Any(t => t.To.IsDraft),
                            IsPublished = group.Any(t => t.To.IsPublished),
                            Versions = new List<EditorTabDependenciesViewModel.Version>()
                        };
                        // Flags the entry when any of its edges has the DraftSubTemplate relation.
                        item.IsDraftSubTemplateParent = group.Any(t => t.Edge == RelationType.DraftSubTemplate);
                        var byTemplatesTemplates = byTemplateLookup[group.Key];
                        // The representative version is chosen as published first, then draft,
                        // then current; if First finds no match it throws, the loop stops and the
                        // catch below logs it, keeping earlier entries.
                        if (item.IsPublished)
                        {
                            item.Template = (Template)byTemplatesTemplates.First(t => t.IsPublished);
                        }
                        else if (item.IsDraft)
                        {
                            item.Template = (Template)byTemplatesTemplates.First(t => t.IsDraft);
                        }
                        else
                        {
                            item.Template = (Template)byTemplatesTemplates.First(t => ((Template)t).IsCurrent);
                        }

                        // The content type is read from the repository for the chosen
                        // representative version only.
                        item.ContentType = _repository.GetTemplateDocumentContentType(item.Template.Id);
                        // The explicit Template loop variable casts each node in the lookup group.
                        foreach (Template version in byTemplatesTemplates)
                        {
                            // IsDependent is true only when some edge in this group points at this
                            // exact version Id.
                            item.Versions.Add(new EditorTabDependenciesViewModel.Version()
                            {
                                Id = version.Id.ToString(),
                                IsDependent = group.Any(d => d.To.Id == version.Id),
                                IsDraft = version.IsDraft,
                                IsPublished = version.IsPublished,
                                Name = version.GetName()
                            });
                        }
                        result.Add(item);
                    }

                }
                catch (Exception e)
                {
                    // Errors are only traced; the UI update below still runs.
                    System.Diagnostics.Trace.TraceError($"GatherDependenciesAsync Exception: {e.ToMessageStack()}");
                }

                // BeginInvoke queues the update without waiting, and IsLoading is cleared whether
                // or not gathering succeeded.
                dispatcher.BeginInvoke((Action)(() =>
                {
                    viewModel.Dependencies.IsLoading = false;
                    viewModel.Dependencies.Dependencies = result;
                }));
            });
        }

        /// <summary>
        /// This method takes a document function, show its UI and saves the result
        /// </summary>
        public void InitializeDocumentFunctionControl(IDocumentFunctionModule knownDf, EditorWindowViewModel editorWindowViewModel, Template template, DocumentFunctionViewModel vm, EditorWindow window)
        {
            // Opens a modal showing the module's validation of vm.MergedConfig; the cast requires
            // knownDf to derive from BaseDocumentFunctionModule, and the dialog result is ignored.
            Action<string> previewCommandAction = delegate (string config)
            {
                vm.DialogHelper.ShowModal(() => new ProcessedMergedConfigWindow()
                {
                    DataContext = new ProcessedMergedConfigViewModel(((BaseDocumentFunctionModule)knownDf).ValidateConfiguration(vm.MergedConfig), vm.MergedConfig, vm.Name)
                }, result => { });
            };

            // The command parameter is ignored; preview is possible only while the function is
            // active.
            Func<string, bool> canChangeCustomConfig = delegate (string param)
            {
                return vm.IsActive;
            };

            // Apply custom configuration commands
            vm.CustomConfigCommands = knownDf.ConfigurationCommands?.ToArray();

            // Each module command becomes a UiCommand that can always execute; it runs through
            // ExecuteDFCommandSafely, and the module's callback writes its new configuration into
            // vm.Config. The list is null when the module has no commands.
            vm.ConvertedCustomConfigCommands = vm.CustomConfigCommands?.Select(cc => new UiCommand<string>(
                config => DocumentFunctionHelper.ExecuteDFCommandSafely(window, knownDf.Name, knownDf.Id, cc.Text, () => cc.Execute(GetServices(window), config, newConfig =>
                {
                    vm.Config = newConfig;
                })),
                config => true
                )
            {
                // The module's icon value is cast to the FontAwesome enum used by the UI.
                Icon = (FontAwesome.WPF.FontAwesomeIcon)cc.FontAwesomeIcon,
                Text = cc.Text,
                ToolTip = cc.Tooltip
            }
            ).ToList();

            // Not stored on vm; it is reachable only as the fallback of ToggleCustomUiCommand
            // below.
            UiCommand<string> previewCommand = new UiCommand<string>(previewCommandAction, canChangeCustomConfig);

            // Handle custom UI (if available for the particular DF)
            vm.ConfigurationUiCommand = new UiCommand<object>(
                (object o) =>
                {
                    try
                    {
                        // When the custom editor cannot handle the current config, custom UI mode
                        // is left instead of opening the editor.
                        if (vm.CustomUi.CanShowEditor(vm.Config))
                        {
                            // Captured so the result callback can read the view model created
                            // inside the window factory.
                            object viewModel = null;
                            vm.DialogHelper.ShowModal(
                                () =>
                                {
                                    var res = vm.CustomUi.GetEditor(vm.Config, _repository, _eventAggregator);
                                    Window editorWindow = res.Item1;
                                    viewModel = res.Item2;
                                    editorWindow.DataContext = viewModel;
                                    return editorWindow;
                                },
                                result =>
                                 {
                                     // Only a true result writes the editor's XML back and
                                     // refreshes the preview; false or null leaves vm.Config
                                     // unchanged.
                                     if (result == true)
                                     {
                                         vm.Config = vm.CustomUi.GetXml(viewModel);
                                         vm.RefreshPreviewImage();
                                     }
                                 }
                            );
                        }
                        else
                        {
                            vm.IsInCustomUiMode = false;
                        }
                    }
                    catch (Exception e)
                    {
                        // Any failure while opening or applying the editor shows the error text
                        // and, once closed, leaves custom UI mode.
                        GenericMessageBox.ShowDialog<bool>(
                           window,
                           Resource.TemplateEditor_DocumentFunctions_CustomUiFailed_Title,
                           Resource.TemplateEditor_DocumentFunctions_CustomUiFailed + "\r\n" + e.Message,
                           FontAwesome.WPF.FontAwesomeIcon.None
                       ).WithButton(Resource.TemplateEditor_DocumentFunctions_CustomUiFailed_Ok, true, true, true).InvokeCallbackOn(window.Dispatcher).Show(
                           res =>
                           {
                               vm.IsInCustomUiMode = false;
                           }
                       );
                    }
                });

            // Replaces the selected text of the TextEditor passed as parameter with a placeholder
            // and stores the original text, optionally encrypted, as a new global configuration
            // entry.
            void moveToGlobalCommandAction(object parameter)
            {
                var editor = (TextEditor)parameter;
                // Checked each time the command runs; when no symmetric key is available the
                // encrypt checkbox is disabled with an explanation.
                var canEncrypt = KeyContainerEx.IsAvailable(KeyContainerEx.SymmetricKey);

                var fluentInterface = GenericMessageBox.ShowDialog<bool>(
                    window,
                    Localization.Resource.DocumentFunctionConfig_MoveToGlobal,
                    Localization.Resource.DocumentFunctionConfig_MoveToGlobalDescription,
                    FontAwesome.WPF.FontAwesomeIcon.Globe
                ).WithTextInput("name", Localization.Resource.DocumentFunctionConfig_MoveToGlobalVarName, "", "", null, val =>
                {
                    // Split with count 2 cuts at the first dot only: "a.b.c" passes as "a" and
                    // "b.c", while "a", ".b" and "a." fail. Returning null marks the name as
                    // valid.
                    var dotSplit = val.Split(new[] { '.' }, 2);
                    if (dotSplit.Length != 2 || dotSplit[0].Length == 0 || dotSplit[1].Length == 0)
                    {
                        return Localization.Resource.DocumentFunctionConfig_MoveToGlobalVarFormatError;
                    }

                    // The full name is rejected if it is already among the registered
                    // configuration provider keywords.
                    if (ServiceLocator.Current.GetInstance<IDocumentFunctionModuleRegister>().ConfigurationProviderKeywords.Contains(val))
                    {
                        return Localization.Resource.DocumentFunctionConfig_MoveToGlobalVarAlreadyExistsError;
                    }
                    return null;
                });
                // OK returns true, Cancel returns false, and closing without a button yields the
                // default false.
                fluentInterface
                .WithCheckBox("encrypt", Localization.Resource.DocumentFunctionConfig_MoveToGlobalVarEncrypt, false, canEncrypt ? null : Localization.Resource.DocumentFunctionConfig_MoveToGlobalVarEncryptionNotAvailable, canEncrypt)
                .WithButton(Localization.Resource.DocumentFunctionConfig_MoveToGlobalVarMoveOK, true, true, false, FontAwesome.WPF.FontAwesomeIcon.Check)
                .WithButton(Localization.Resource.DocumentFunctionConfig_MoveToGlobalVarCancel, false, false, true, FontAwesome.WPF.FontAwesomeIcon.Remove)
                .DefaultResult(false)
                .Show((result, options) =>
                {
                    if (result)
                    {
                        // The selection is read after the dialog closes, so it reflects the editor
                        // state at that moment.
                        var currentSelection = editor.SelectedText;
                        var varName = options.GetOption<string>("name");
                        var shouldEncrypt = options.GetOption<bool>("encrypt");

                        // Both conditions are required, so a checked box without an available key
                        // still stores plain text.
                        var doEncrypt = canEncrypt && shouldEncrypt;
                        if (doEncrypt)
                        {
                            // The unprotected key is disposed right after encrypting the
                            // selection.
                            using (var key = KeyContainerEx.SymmetricKey.GetUnprotected())
                            {
                                currentSelection = Secure.EncryptSecretString(key, currentSelection).Value;
                            }
                        }

                        // E.g. the name "db.password" puts "{[db.password]}" in place of the
                        // selection.
                        editor.SelectedText = "{[" + varName + "]}";

                        var now = DateTime.UtcNow;
                        var user = _repository.CurrentUser.Title;
                        // Each move adds an entry with a new Guid, with created and modified
                        // fields set to the same user and time.
                        _repository.AddOrUpdate(new[]
                        {
                            new GlobalConfiguration
                            {
                                Id = Guid.NewGuid(),
                                CreatedBy = user,
                                CreatedOnUtc = now,
                                Key = varName,
                                ModifiedBy = user,
                                ModifiedOnUtc = now,
                                Value = currentSelection
                            }
                        });
                    }
                });
            }
            // Moving to global is only enabled when the view model is not read-only.
            vm.MoveToGlobalCommand = new UiCommand<object>(
                moveToGlobalCommandAction,
               param =>
               {
                   return !vm.IsReadonly;
               }
                );

            // Toggles custom UI mode off if on; otherwise turns it on when the editor can handle
            // the config, and falls back to the preview when it cannot and the function is active.
            vm.ToggleCustomUiCommand = new UiCommand<string>(
                delegate
                {
                    if (vm.IsInCustomUiMode)
                    {
                        vm.IsInCustomUiMode = false;
                    }
                    else if (vm.CustomUi.CanShowEditor(vm.Config))
                    {
                        vm.IsInCustomUiMode = true;
                    }
                    else
                    {
                        if (previewCommand.CanExecute(null))
                        {
                            previewCommand.Execute(null);
                        }
                    }
                });
        }
    }
}
