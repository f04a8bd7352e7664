/*
 * Keeps one editor window per internal template Id and wires each window's view model to the
 * repository, the document handler and the event aggregator. OpenTemplateEditor runs on the UI
 * dispatcher and either creates, sizes and shows a new window or hands the existing one to
 * BringEditorToFront. SetupViewModelActions binds every command to closures that capture the view
 * model, the window and the template, and subscribes to template, tag and dialog events. Template
 * update events then reload the editor, refresh branches and dependencies, or raise conflict
 * prompts when the user has unsaved edits. A non-null Window.Tag, set after a successful save,
 * lets Window_Closing close the window without asking about changes.
 */
using FontAwesome.WPF;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Win32;
using JalneTro.Core;
using JalneTro.Core.Interfaces;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.Core.Settings;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Documents.Outlook;
using JalneTro.DocumentEngine.Pipeline.Infrastructure.MimeType;
using JalneTro.Shared;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Enum;
using JalneTro.Shared.Events;
using JalneTro.Shared.Repository;
using JalneTro.UI.Components.Infrastructure;
using JalneTro.UI.Components.Localization;
using JalneTro.UI.Components.Shared.MessageBox;
using JalneTro.UI.Components.TemplateEditor.Events;
using JalneTro.UI.Components.TemplateEditor.ViewModel;
using JalneTro.UI.Components.TemplateEditor.Views;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using LocalResources = JalneTro.UI.Components.Localization.Resource;
using DocumentEngine = JalneTro.DocumentEngine;
using JalneTro.DocumentEngine.Pipeline;

namespace JalneTro.UI.Components.TemplateEditor
{
    /// <summary>
    /// Controls/handles external access to the TemplateEditor.
    /// </summary>
    public partial class TemplateEditorController
    {
        /// <summary>
        /// Maps each internal template Id to its editor window. OpenTemplateEditor goes through
        /// AddOrUpdate, so one Id gets one window on that path. ReloadPreviewImage looks the window
        /// up here to own its dialog.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, EditorWindow> _openEditors = new ConcurrentDictionary<Guid, EditorWindow>();


        /// <summary>
        /// These services are resolved once in the private constructor and shared by every editor
        /// window this controller opens.
        /// </summary>
        private readonly IRepositoryProxy _repository;
        private readonly IDocumentFunctionModuleRegister _moduleLoader;
        private readonly IDocumentHandler _documentHandler;
        private readonly IEventAggregator _eventAggregator;

        ///<summary>
        /// private Constructor
        ///</summary>
        private TemplateEditorController()
        {
            // The locator must have all four services registered before construction, because
            // GetInstance fails when a type cannot be resolved.
            _repository = ServiceLocator.Current.GetInstance<IRepositoryProxy>();
            _moduleLoader = ServiceLocator.Current.GetInstance<IDocumentFunctionModuleRegister>();
            _documentHandler = ServiceLocator.Current.GetInstance<IDocumentHandler>();
            _eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
        }

        /// <summary>
        /// Opens a new TemplateEditorWindow.
        /// If there is already an open TemplateEditorWindow for the given template this 
        /// Editor is brought to front.
        /// </summary>
        /// <param name="internalTemplateId">The template to load.</param>
        /// <param name="sender">correct sender Window for parent window display, from where the 
        /// this method is called.</param>
        public void OpenTemplateEditor(Guid internalTemplateId, Window sender, double left = 0, double top = 0)
        {
            // An empty Id is rejected before any UI work is done. The exception carries no
            // message.
            if (internalTemplateId == Guid.Empty)
            {
                throw new ArgumentException();
            }

            // Invoke runs synchronously on the application's UI thread, so windows are created on
            // the thread that owns them. A caller on a background thread waits until the window
            // exists or has been brought forward.
            Application.Current.Dispatcher.Invoke(() =>
            {
                double setLeft, setTop;
                // The sender's position wins over the explicit coordinates. For example, a sender
                // at Left 100, Top 200 gives a new editor at 130, 230 in CreateNewEditor. With a
                // null sender and the default arguments, both values are 0 and no offset is
                // applied.
                if (sender != null)
                {
                    setLeft = sender.Left;
                    setTop = sender.Top;
                }
                else
                {
                    setLeft = left;
                    setTop = top;
                }
                // When the Id is absent, the factory creates and shows a new window. When it is
                // present, BringEditorToFront gets the Id and the existing window, and its return
                // value is what gets stored.
                _openEditors.AddOrUpdate(internalTemplateId, tId => CreateNewEditor(tId, setLeft, setTop), BringEditorToFront);
            }
            );
        }

        /// <summary>
        /// Builds the window, attaches the view model from GetViewModel as DataContext, hooks
        /// Closed and Closing, positions and sizes the window, and shows it. The returned window is
        /// what _openEditors stores.
        /// </summary>
        private EditorWindow CreateNewEditor(Guid internalTemplateId, double left, double top)
        {
            var window = new EditorWindow();
            var viewModel = GetViewModel(internalTemplateId, window);
            window.DataContext = viewModel;
            window.Closed += Window_Closed;

            // Window_Closing is where the save, discard or cancel prompt for unsaved edits is
            // raised.
            window.Closing += Window_Closing;

            // The 30-pixel cascade is applied only when both coordinates are nonzero. Left 0 with
            // Top 200 leaves WPF's default placement, and so does a call without a sender.
            if (left != 0 && top != 0)
            {
                window.Left = left + 30;
                window.Top = top + 30;
            }

            // The size comes from the shared settings on every creation, independent of the
            // position chosen above.
            var setting = JalneTroSettingsProvider<JalneTroSettings>.Settings;
            window.Height = setting.TemplateEditorWindowHeight;
            window.Width = setting.TemplateEditorWindowWidth;

            // Show is non-modal, so this returns at once and the dictionary stores a visible
            // window.
            window.Show();

            return window;
        }

        /// <summary>
        /// Decides whether a close may proceed. A non-null Tag marks the window as saved, and the
        /// close passes. Otherwise, unsaved edits the user may change cancel this close and open a
        /// dialog whose answer decides what happens next.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var window = (EditorWindow)sender;

            if (window.Tag != null)
            {
                return;
            }

            var viewModel = window.DataContext as EditorWindowViewModel;

            // All three conditions must hold. An unchanged editor, or one the user is not
            // permitted to edit, closes without a prompt.
            if (viewModel != null && viewModel.Changed && viewModel.IsEditOrChangePermitted)
            {
                // The close is cancelled first because the dialog answers through a callback.
                // Closing resumes only through commands run in that callback.
                e.Cancel = true;
                // Yes yields true, No yields false and Cancel yields null. The Yes button is
                // passed viewModel.IsValid as its last argument. Cancel does nothing, so the
                // window stays open because this close was already cancelled.
                GenericMessageBox.ShowDialog<bool?>(window,
                                                    LocalResources.TemplateEditorWindow_Closing_SaveChanges_Caption,
                                                    LocalResources.TemplateEditorWindow_Closing_SaveChanges_Text,
                                                    FontAwesomeIcon.ExclamationTriangle)
                                 .WithButton(LocalResources.TemplateEditorWindow_Closing_SaveChanges_ButtonYes, true, false, false, FontAwesomeIcon.None, null, null, viewModel.IsValid)
                                 .WithButton(LocalResources.TemplateEditorWindow_Closing_SaveChanges_ButtonNo, false)
                                 .WithButton(Core.Resources.ButtonCancel, null, true, true)
                                 .Show(result =>
                                 {
                                     // SaveCommand does not close the window. It sets Tag, so the
                                     // user's next close passes straight through without a prompt.
                                     if (result == true)
                                     {
                                         viewModel.SaveCommand.Execute(null);
                                     }
                                     else if (result == false)
                                     {
                                         // Clearing Changed and setting Saved before
                                         // CloseCommand makes the repeated Closing call skip
                                         // this prompt instead of asking again.
                                         viewModel.Changed = false;
                                         viewModel.Saved = true;
                                         viewModel.CloseCommand.Execute(null);
                                     }
                                 });
            }
        }

        /// <summary>
        /// Binds every command of the view model and its sub-view models, and subscribes to three
        /// aggregator events whose tokens are kept on the view model. The template parameter is a
        /// captured variable shared by all these closures. When SaveCommand reassigns it to the
        /// reloaded template, export, publish, draft, branch and TemplateUpdated all see the
        /// reloaded one from then on.
        /// </summary>
        private void SetupViewModelActions(EditorWindowViewModel viewModel, EditorWindow window, Template template)
        {
            // The blob type chosen here is captured by the third-party import and raw export
            // commands. A null meta template leaves it at Document.
            var relevantDocumentBlobType = BlobTypeEnum.Document;
            var meta = MetaTemplateDirectory.Instance.Get(template.MetaTemplateId);
            if (meta != null && meta.Application is MicrosoftOutlook)
            {
                if (meta.Id == OutlookThemeTemplate.ID)
                {
                    relevantDocumentBlobType = BlobTypeEnum.Document;
                }
                else
                {
                    relevantDocumentBlobType = BlobTypeEnum.Document;
                }

                relevantDocumentBlobType = BlobTypeEnum.Document;
            }

            // Saving runs in this order: convert a pending preview change to bytes, enforce the
            // test case rule, write the view model into the template, read it back, copy identity
            // fields, mark the window saved, and raise the update event. It can run only when
            // there are changes, edits are permitted and the view model is valid.
            viewModel.SaveCommand = new DelegateCommand<object>(d =>
             {
                 // The pending preview image is turned into bytes before SaveViewModelIntoTemplate
                 // runs.
                 if (viewModel.Template.PreviewImageChange != null)
                 {
                     viewModel.Template.PreviewImageAsByteFromChange = viewModel.Template.PreviewImageChange.GetAsByteArray();
                 }

                 var sharedTemplateSettings = JalneTroSettingsProvider<JalneTroSettings>.Settings.SharedTemplateSettings;
                 // When the shared settings force test cases and the template has none, saving
                 // stops with a message and nothing is written. Null settings skip this rule.
                 if (sharedTemplateSettings != null && sharedTemplateSettings.IsTestCaseForced && viewModel.Template.TestCases.Count == 0)
                 {
                     window.ShowMessageAsync(LocalResources.Dialog_DocumentCreator_CaptionError,
                                             LocalResources.TemplateEditorWindow_Test_MissingTestCasesWhenTestCasesAreRequiredError,
                                             FontAwesomeIcon.QuestionCircle);
                     // Returning here leaves Changed set, so the command stays enabled for a
                     // retry.
                     return;
                 }

                 // This call sits before the try, so only the reload and the steps after it fall
                 // under the catch below.
                 SaveViewModelIntoTemplate(viewModel, template);

                 try
                 {
                     // The draft flag is captured before the reload, because the reload may reset
                     // it. It is restored further down.
                     var isDraft = viewModel.Template.IsDraft;
                     // The template is read back from the repository, so the identity and version
                     // fields below reflect what was stored.
                     template = _repository.GetTemplate(viewModel.Template.CombinedIds, JalneTro.Shared.Document.Pipeline.CreationMode.Specific);
                     // Only identity, versioning, publication and XLF fields are copied from the
                     // stored template. All other view model state is kept as the user left it.
                     viewModel.Template.Id = template.Id;
                     viewModel.Template.TemplateId = template.TemplateId;
                     viewModel.Template.Version = template.Version;
                     viewModel.Template.Revision = template.Revision;
                     viewModel.Template.IsPublished = template.IsPublished;
                     viewModel.Template.XlfId = template.XlfId;
                     // The preview is rebuilt from the stored bytes, resized with a limit of 1024.
                     // Null bytes give a null preview, and the pending change fields are cleared
                     // after this.
                     viewModel.Template.PreviewImage = viewModel.Template.PreviewImageAsByte != null ? Utilities.Resize(viewModel.Template.PreviewImageAsByte, 1024) : null;
                     viewModel.Template.PreviewImageChange = null;
                     viewModel.Template.PreviewImageAsByteFromChange = null;
                     viewModel.Template.Changed = false;
                     viewModel.Saved = true;
                     // Setting Tag to 1 marks the window as saved for Window_Closing. The React
                     // handler below sets it back to null on the next edit.
                     window.Tag = 1;

                     if (isDraft)
                     {
                         viewModel.Template.IsDraft = true;
                     }


                     // The event goes out with the reloaded internal Id and the template Id.
                     // TemplateUpdate subscribers, such as the TemplateUpdated handler subscribed
                     // below, can react to this save.
                     _eventAggregator.RaiseTemplateUpdate(template.Id, viewModel.Template.TemplateId, TemplateUpdateEventArgs.EventType.InsertedOrUpdated);
                 }
                 catch (Exception ex)
                 {
                     // Any failure from the reload onward is traced and reported in a chooser
                     // dialog that has only a Cancel button. The continuation on the UI scheduler
                     // ignores the answer.
                     Trace.TraceError(ex.ToString());

                     window.ShowMessageAsync(Core.Resources.MainViewTitle,
                                             LocalResources.DocumentManager_Message_Save_Failed,
                                             FontAwesomeIcon.QuestionCircle,
                                             buttons: new IGenericMessageBoxButton[]
                                                         {
                                                             new ResultMessageBoxButton(Core.Resources.ButtonCancel, 0, isDefault: true)
                                                         },
                                             mode: GenericMessageBoxMode.Chooser)
                         .ContinueWith(r => {}, TaskScheduler.FromCurrentSynchronizationContext());
                 }
             }
                ,d => viewModel.Changed && viewModel.IsEditOrChangePermitted && viewModel.IsValid);

            // An edit after a save clears the saved mark, so Window_Closing asks about it again.
            viewModel.React(nameof(viewModel.Changed), () => { if (viewModel.Changed) window.Tag = null; });

            // Closing through this command still passes through Window_Closing and its
            // unsaved-changes prompt.
            viewModel.CancelCommand = new DelegateCommand<object>(d =>
                                                                    {
                                                                        window.Close();
                                                                    }
                                                                 , d => true);

            // This only shows the help desk message and changes no state.
            viewModel.AuthorizationCommand = new DelegateCommand<object>(d => window.ShowMessageAsync(Core.Resources.MainViewTitle, LocalResources.Template_Authorization_Helpdesk, FontAwesomeIcon.QuestionCircle),
                                                                         d => true);

            // The dependency is resolved to a template through GetDependencyTemplate, starting
            // with an empty list. Its editor is opened without a sender, so it takes default
            // placement. An unresolved dependency gets a not-found message.
            viewModel.EditTemplateCommand = new DelegateCommand<EditorTabDependenciesViewModel.Dependency>(d =>
                                          {
                                              var result = GetDependencyTemplate(d.Id, new List<EditorTabDependenciesViewModel.Dependency>(), _repository);
                                              if (result != null)
                                              {
                                                  OpenTemplateEditor(result.Id, null);
                                              }
                                              else
                                              {
                                                  window.ShowMessageAsync(LocalResources.TemplateEditorWindow_Authorization_OpenDocument_TemplateNotFoundCaption, LocalResources.TemplateEditorWindow_Authorization_OpenDocument_TemplateNotFound,
                                                                        FontAwesomeIcon.QuestionCircle);
                                              }
                                          }, d => d != null);


            // Can run only when testing is permitted and the dependency category is neither
            // "Cannot_Be_Mocked" nor the name of DependencyCategory.Indicated. For example, a
            // dependency whose category is the Indicated name stays disabled.
            viewModel.TestCommand = new DelegateCommand<EditorTabDependenciesViewModel.Dependency>(d =>
                                          {
                                              try
                                              {
                                                  // The call blocks the UI thread until OpenMock
                                                  // completes.
                                                  _documentHandler.OpenMock(d.Id).GetAwaiter().GetResult();
                                              }
                                              catch (Exception ex)
                                              {
                                                  Trace.TraceError(ex.ToString());
                                                  // The localized open-failed text is followed by the
                                                  // exception message on a new line.
                                                  window.ShowMessageAsync(Core.Resources.MainViewTitle, LocalResources.DocumentManager_Message_Open_Failed + "\n" + ex.Message,
                                                                        FontAwesomeIcon.QuestionCircle);
                                              }
                                          }, d => viewModel.IsTestPermitted
                                                  && !(d.Category == "Cannot_Be_Mocked" || d.Category == DependencyCategory.Indicated.ToString())
                );

            // Test case features count as configured only when the test case directory setting is
            // neither null nor empty.
            viewModel.TestCasesConfigured = !string.IsNullOrEmpty(JalneTroEnvironment.ConfigValueForTestCaseDirectory);

            // Enabled only when the argument is an EditorTabTestCaseViewModel of
            // BrowserDocumentFunctionViewModel. It starts OpenMock for the template Id and does
            // not await it.
            viewModel.CreateTestCaseCommand = new DelegateCommand<object>((arg) =>
            {
                var testCase = viewModel.Template.CurrentTestCase as EditorTabTestCaseViewModel<BrowserDocumentFunctionViewModel>;
                _documentHandler.OpenMock(viewModel.Template.TemplateId.ToString()).ConfigureAwait(false);
            }, arg => arg is EditorTabTestCaseViewModel<BrowserDocumentFunctionViewModel>);

            viewModel.ExecuteTestCaseCommand = new DelegateCommand<object>((arg) => { }, (arg) => true);

            // Reads the whole chosen file and stores its path, bytes and the captured blob type as
            // the pending document data. Cancelling the dialog changes nothing, and a read error
            // is shown in a message. It needs edit permission.
            viewModel.Import3rdPartyCommand = new DelegateCommand<object>(arg =>
            {
                var openFileDialog = new OpenFileDialog();
                if (openFileDialog.ShowDialog() == true)
                {

                    try
                    {
                        var bytes = System.IO.File.ReadAllBytes(openFileDialog.FileName);
                        viewModel.Template.DocumentDataFromChange = Tuple.Create(openFileDialog.FileName, bytes, relevantDocumentBlobType);
                    }
                    catch (Exception ex)
                    {
                        window.ShowMessageAsync(LocalResources.TemplateEditorWindow_RibbonTemplateGroup_ExportReplace_ErrorCaption,
                                                string.Format(LocalResources.TemplateEditorWindow_RibbonTemplateGroup_ExportReplace_ErrorText, ex),
                                                FontAwesomeIcon.ExclamationCircle);
                    }
                }
            }, arg => viewModel.IsEditOrChangePermitted);

            // The chosen file's raw bytes become the preview image bytes, with no format check
            // made here. Read errors are shown, and a cancelled dialog leaves the preview
            // unchanged.
            viewModel.LoadPreviewImageCommand = new DelegateCommand<object>(arg =>
            {
                var openFileDialog = new OpenFileDialog();
                if (openFileDialog.ShowDialog() == true)
                {

                    try
                    {
                        var bytes = System.IO.File.ReadAllBytes(openFileDialog.FileName);
                        viewModel.Template.PreviewImageAsByte = bytes;
                    }
                    catch (Exception ex)
                    {
                        window.ShowMessageAsync(LocalResources.TemplateEditorWindow_RibbonTemplateGroup_ExportReplace_ErrorCaption,
                                                string.Format(LocalResources.TemplateEditorWindow_RibbonTemplateGroup_ExportReplace_ErrorText, ex),
                                                FontAwesomeIcon.ExclamationCircle);
                    }
                }
            }, arg => viewModel.IsEditOrChangePermitted);

            // Like CancelCommand, this closes through Window_Closing, so unsaved edits still
            // trigger the prompt.
            viewModel.CloseCommand = new DelegateCommand<object>(o => window.Close(), o => true);

            // A minimized main window is restored first in both branches. A visible one is then
            // activated, and a hidden one is shown.
            viewModel.OpenMainWindowCommand = new DelegateCommand<object>(o =>
            {
                if (Application.Current.MainWindow.IsVisible)
                {
                    if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                    {
                        Application.Current.MainWindow.WindowState = WindowState.Normal;
                    }
                    Application.Current.MainWindow.Activate();
                }
                else
                {
                    if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                    {
                        Application.Current.MainWindow.WindowState = WindowState.Normal;
                    }
                    Application.Current.MainWindow.Show();
                }
            }, o => true);

            // Opens the selected base template with this window as sender, so the new editor
            // cascades 30 pixels from this one unless this window sits at 0 on either axis. A null
            // base or an empty Id does nothing.
            viewModel.Template.OpenBaseTemplateCommand = new DelegateCommand<object>(
                o =>
                {
                    if (viewModel.Template.SelectedBaseTemplate == null || viewModel.Template.SelectedBaseTemplate.Id == Guid.Empty)
                    {
                        return;
                    }

                    OpenTemplateEditor(viewModel.Template.SelectedBaseTemplate.Id, window);
                },
                o =>
                {
                    // The same null and empty-Id guard disables the command. Otherwise each
                    // evaluation queries the repository for the base template's group and requires
                    // it to exist and be authorized.
                    if (viewModel.Template.SelectedBaseTemplate == null || viewModel.Template.SelectedBaseTemplate.Id == Guid.Empty)
                    {
                        return false;
                    }

                    var tempCheck = _repository.GetTemplateGroup(viewModel.Template.SelectedBaseTemplate.TemplateGroup_Id);

                    return tempCheck != null && tempCheck.IsTemplateAuthorized();
                });

            viewModel.Dependencies.RefreshCommand = new DelegateCommand<object>((o) =>
                                                                            {
                                                                                // IsLoading is set before gathering starts, which
                                                                                // disables this command until the gathering is
                                                                                // finished.
                                                                                viewModel.Dependencies.IsLoading = true;
                                                                                // Gathering is started without being awaited, and
                                                                                // the window's dispatcher is passed so the results
                                                                                // can reach this editor's UI thread.
                                                                                GatherDependenciesAsync(viewModel, window.Dispatcher);
                                                                            },
                                                                          (o) => !viewModel.Dependencies.IsLoading);

            // Works like EditTemplateCommand, except that an unresolved dependency is ignored
            // without a message.
            viewModel.Dependencies.OpenDependency = new DelegateCommand<EditorTabDependenciesViewModel.Dependency>(d =>
                                          {
                                              var result = GetDependencyTemplate(d.Id, new List<EditorTabDependenciesViewModel.Dependency>(), _repository);
                                              if (result != null)
                                              {
                                                  OpenTemplateEditor(result.Id, null);
                                              }
                                          }, d => d != null);

            // The branch is loaded by the internal identifier built from its Id, in Specific mode,
            // and a null result opens nothing.
            viewModel.Versioning.OpenBranch = new DelegateCommand<SimpleTemplateViewModel>(st =>
            {
                var openTemplate = _repository.GetTemplate(JalneTroEnvironment.TemplateRepository.CreateInternalIdentifier(st.Id), JalneTro.Shared.Document.Pipeline.CreationMode.Specific);
                if (openTemplate != null)
                {
                    OpenTemplateEditor(openTemplate.Id, null);
                }
            }, st => st != null);

            // Deletion is offered only with edit permission, for a non-null branch that is a
            // current version and not a sub-document.
            viewModel.Versioning.DeleteBranch = new DelegateCommand<SimpleTemplateViewModel>(st =>
            {
                var openTemplate = _repository.GetTemplate(JalneTroEnvironment.TemplateRepository.CreateInternalIdentifier(st.Id), JalneTro.Shared.Document.Pipeline.CreationMode.Specific);

                if (openTemplate != null)
                {
                    // The version is deleted by its internal Id. The branch list is reloaded
                    // afterwards, even if nothing was found.
                    _repository.DeleteTemplateInternal(openTemplate.Id);
                }

                ReloadBranches(viewModel.Template.TemplateId, viewModel);

            }, st => viewModel.IsEditOrChangePermitted && st != null && st.CurrentVersion && !st.IsSubDocument);

            // Publishing is carried out only when the selected branch is the version loaded in
            // this editor, that is, when the Ids are equal. Any other branch gets a message
            // instead. The can-execute rule also requires edit permission and a current-version
            // branch, and it excludes a draft editor showing its own family.
            viewModel.Versioning.PublishBranch = new DelegateCommand<SimpleTemplateViewModel>(st =>
            {
                if (viewModel.Template.Id == st.Id)
                {
                    PublishCommand(viewModel, window, template);
                }
                else
                {
                    window.ShowMessageAsync(Core.Resources.MainViewTitle,
                                            LocalResources.TemplateEditorWindow_RibbonTemplateGroup_Paste_Cannot_Publish_other_BranchVersion,
                                            FontAwesomeIcon.QuestionCircle);
                }

            }, st =>
                viewModel.IsEditOrChangePermitted
                && st != null
                && (!viewModel.Template.IsDraft
                   || viewModel.Template.TemplateId != st.TemplateId)
                && st.CurrentVersion);

            // Unlike PublishBranch, this does not require a current version. A draft editor may
            // still draft a branch of its own family when that branch is not published.
            viewModel.Versioning.DraftBranch = new DelegateCommand<SimpleTemplateViewModel>(st =>
            {
                if (viewModel.Template.Id == st.Id)
                {
                    DraftCommand(viewModel, window, template);
                }
                else
                {
                    window.ShowMessageAsync(Core.Resources.MainViewTitle,
                                            LocalResources.TemplateEditorWindow_RibbonTemplateGroup_Paste_Cannot_Draft_other_BranchVersion,
                                            FontAwesomeIcon.QuestionCircle);
                }
            }, st =>
                viewModel.IsEditOrChangePermitted
                && st != null
                && (!viewModel.Template.IsDraft
                   || viewModel.Template.TemplateId != st.TemplateId
                   || !st.IsPublished));

            // Opens the branch dialog prefilled from this template's label and information.
            viewModel.CreateBranchCommand = new DelegateCommand<object>(o => CreateBranch(viewModel, window, template), o => viewModel.IsEditOrChangePermitted);

            // For a draft template, publishing stays off only when the selected branch has the
            // same TemplateId and is published. A null SelectedBranch gives a null TemplateId, so
            // the inequality is true and the command is enabled, and the short circuit skips the
            // IsPublished access.
            viewModel.PublishCommand = new DelegateCommand<object>(o => PublishCommand(viewModel, window, template),
                o =>
                viewModel.IsEditOrChangePermitted
                && viewModel.CurrentVersion
                && (!viewModel.Template.IsDraft
                   || viewModel.Template.TemplateId != viewModel.Versioning.SelectedBranch?.Item.TemplateId
                   || !viewModel.Versioning.SelectedBranch.Item.IsPublished));

            // Same as PublishCommand's rule without the published clause. A draft template whose
            // selected branch shares its TemplateId cannot be drafted again.
            viewModel.DraftCommand = new DelegateCommand<object>(
                o => DraftCommand(viewModel, window, template),
                o =>
                viewModel.IsEditOrChangePermitted
                && viewModel.CurrentVersion
                && (!viewModel.Template.IsDraft
                   || viewModel.Template.TemplateId != viewModel.Versioning.SelectedBranch?.Item.TemplateId));



            // Exports the captured template's blob of the captured type, which after a save is the
            // reloaded template.
            viewModel.ExportRawCommand = new DelegateCommand<object>(o => ExportRawTemplate(template, window, relevantDocumentBlobType), o => true);

            // A pending preview change is preferred over the stored preview. Any export error is
            // shown with the exception text.
            viewModel.ExportPreviewCommand = new DelegateCommand<object>(o =>
            {
                try
                {
                    if (viewModel.Template.PreviewImageAsByteFromChange != null)
                    {
                        viewModel.Template.PreviewImageAsByteFromChange.ExportImage();
                    }
                    else
                    {
                        viewModel.Template.PreviewImage.ExportImage();
                    }
                }
                catch (Exception ex)
                {
                    window.ShowMessageAsync(LocalResources.TemplateEditorWindow_RibbonTemplateGroup_ExportPreview_ErrorCaption,
                                            string.Format(LocalResources.TemplateEditorWindow_RibbonTemplateGroup_ExportPreview_ErrorText, ex),
                                            FontAwesomeIcon.ExclamationCircle);
                }
            }, o => true);

            // A relation opens the published version of the related template, looked up by
            // TemplateId in Published mode. A null result opens nothing.
            viewModel.Relations.OpenRelation = new DelegateCommand<SimpleTemplateViewModel>(st =>
            {
                var openTemplate = _repository.GetTemplate(TemplateIds.Published(st.TemplateId), JalneTro.Shared.Document.Pipeline.CreationMode.Published);
                if (openTemplate != null)
                {
                    OpenTemplateEditor(openTemplate.Id, null);
                }
            }
            , arg => true);

            // PublisherThread runs the handler on whatever thread raised the event. The false
            // argument means the subscription does not keep the subscriber alive. The token is
            // stored so the subscription can be removed later.
            viewModel.TemplateUpdateSubscriptionToken = _eventAggregator.GetEvent<TemplateUpdateEvent>().Subscribe(args => TemplateUpdated(args, template, viewModel, window), ThreadOption.PublisherThread, false);

            // Delivered on the UI thread, and shown only by the editor whose native window handle
            // matches the target. Every other editor ignores it.
            viewModel.OpenDialogSubscriptionToken = _eventAggregator.GetEvent<OpenDialogOnEditorUiThreadEvent>().Subscribe(eventArgs =>
            {
                if (eventArgs.TargetWindowHandle == new System.Windows.Interop.WindowInteropHelper(window).Handle)
                {
                    window.ShowMessageAsync(eventArgs.Title, eventArgs.Message, eventArgs.Icon);
                }
            }, ThreadOption.UIThread, false);

            // This subscription uses the default thread option, so the work is moved to the
            // application dispatcher with InvokeAsync. The payload's Tag is cast to TagItem.
            viewModel.TagUpdateSubscriptionToken = _eventAggregator.GetEvent<TagUpdateEvent>().Subscribe(o =>
            {
                Application.Current.Dispatcher.InvokeAsync((() =>
                {
                    // The changed tag replaces its entry in the editor's tag list; a deleted one
                    // leaves it.
                    if (o.Event == TagUpdateEventArgs.EventType.Deleted)
                    {
                        DeleteTagFromList(viewModel, (TagItem)o.Tag);
                    }
                    else
                    {
                        UpdateTagList(viewModel, (TagItem)o.Tag);
                    }
                }));
            });
        }

        /// <summary>
        /// Handles an update for the same template family first. For this exact version: Deleted
        /// closes the editor, UpdatedPreview reloads the preview, and InsertedOrUpdated reloads the
        /// whole editor unless a save is running. Deleted and InsertedOrUpdated also reload the
        /// branch list. An update to another template recomputes possible bases and may clear
        /// relations. Dependencies are gathered again on every path that does not return early.
        /// </summary>
        private void TemplateUpdated(TemplateUpdateEventArgs args, Template template, EditorWindowViewModel viewModel, EditorWindow window)
        {
            if (args.TemplateId == template.TemplateId)
            {
                Trace.TraceInformation($"TemplateEditor - TemplateUpdateEvent: Update Current Template '{args.TemplateId}' ");

                if (args.Id == template.Id)
                {
                    if (args.Event == TemplateUpdateEventArgs.EventType.Deleted)
                    {
                        CloseEditorFor(args.Id, true);
                        // Returning here skips the branch reload and the dependency gathering for
                        // a window that is being closed.
                        return;
                    }

                    if (args.Event == TemplateUpdateEventArgs.EventType.UpdatedPreview)
                    {
                        ReloadPreviewImage(args.Id, viewModel);
                    }
                    else if (args.Event == TemplateUpdateEventArgs.EventType.InsertedOrUpdated)
                    {
                        if (!viewModel.Saving)
                        {
                            // True means a close and reopen is scheduled, so the rest is skipped.
                            // False means the user has unsaved edits and a conflict prompt is up,
                            // so branches and dependencies are still refreshed.
                            if (ReloadTemplate(template.Id, window, viewModel))
                            {
                                return;
                            }
                        }
                        else
                        {
                            // During this editor's own save, only the main relation entry is
                            // refreshed from the captured template.
                            viewModel.Relations.UpdateMain(SimpleTemplateViewModel.MapFrom(template, MetaTemplateDirectory.Instance));
                        }
                    }
                }

                if (args.Event == TemplateUpdateEventArgs.EventType.Deleted || args.Event == TemplateUpdateEventArgs.EventType.InsertedOrUpdated)
                {
                    ReloadBranches(args.TemplateId, viewModel);
                }
            }
            else
            {
                Trace.TraceInformation($"TemplateEditor - TemplateUpdateEvent: From Other Template '{args.Id}' ");

                // A null result gives Guid.Empty as the affected meta Id passed to
                // QueryPossibleBases.
                var affectedTemplate = _repository.GetTemplate(JalneTroEnvironment.TemplateRepository.CreateInternalIdentifier(args.Id), JalneTro.Shared.Document.Pipeline.CreationMode.Specific);
                var affectedMetaId = affectedTemplate != null ? affectedTemplate.MetaTemplateId : Guid.Empty;
                // The current base selection is passed by TemplateId, or as Guid.Empty when
                // nothing is selected.
                QueryPossibleBases(template, viewModel, MetaTemplateDirectory.Instance, template.GetMetaData(), affectedMetaId, viewModel.Template.SelectedBaseTemplate != null ? viewModel.Template.SelectedBaseTemplate.TemplateId : Guid.Empty);
                // Relations are cleared when the other template is a sub-document or was deleted.
                // An ordinary update to a non-sub-document keeps them.
                if ((affectedTemplate != null && affectedTemplate.IsSubDocument) || args.Event == TemplateUpdateEventArgs.EventType.Deleted)
                {
                    var relationsViewModel = viewModel.Relations;
                    relationsViewModel.SuppressChangeTracking(() => relationsViewModel.Relations.Clear());
                }
            }

            // Also reached for preview updates and for updates from other templates.
            GatherDependenciesAsync(viewModel, window.Dispatcher);
        }

        /// <summary>
        /// With unsaved edits, this shows a conflict dialog and returns false without touching the
        /// editor. Without them, it unsubscribes, schedules the close and reopen on the window's
        /// dispatcher, and returns true.
        /// </summary>
        private bool ReloadTemplate(Guid internalTemplateId, EditorWindow window, EditorWindowViewModel viewModel)
        {
            if (viewModel.Changed)
            {
                // The flag keeps repeated update events from stacking several conflict dialogs
                // while one is still open.
                if (!viewModel.IsBackgroundChangeQuestionVisible)
                {
                    viewModel.IsBackgroundChangeQuestionVisible = true;

                    // DisableClosing forces a choice between the two answers. The clipboard link
                    // copies a summary of the active document functions, so the user's
                    // configuration can be kept before the editor reloads.
                    GenericMessageBox.ShowDialog<bool>(window,
                                                       LocalResources.TemplateEditorController_TemplateChangedConflict_Caption,
                                                       LocalResources.TemplateEditorController_TemplateChangedConflict,
                                                       FontAwesomeIcon.ExclamationTriangle)
                       .WithButton(LocalResources.TemplateEditorController_TemplateChangedConflict_ResolveDeleteMine,
                                   true, false, false, FontAwesomeIcon.ExclamationCircle, null,
                                   LocalResources.TemplateEditorController_TemplateChangedConflict_ResolveDeleteMine_SecondaryText)
                       .WithButton(LocalResources.TemplateEditorController_TemplateChangedConflict_ResolveKeepMine,
                                   false, false, false, FontAwesomeIcon.ExclamationCircle, null,
                                   LocalResources.TemplateEditorController_TemplateChangedConflict_ResolveKeepMine_SecondaryText)
                       .WithLink(LocalResources.TemplateEditorController_TemplateChangedConflict_CopyToClipboard,
                                 () => Clipboard.SetText(GetClipboardDFSummary(viewModel)),
                                 FontAwesomeIcon.Clipboard,
                                 LocalResources.TemplateEditorController_TemplateChangedConflict_CopyToClipboardTooltip,
                                 false, true)
                       .ArrangeAsChooser()
                       .DisableClosing()
                       .WithMaxWidth(450)
                       .Show(result =>
                       {
                           if (result)
                           {
                               // On "delete mine", the category name is refreshed. Both answers
                               // then reopen the editor from the repository.
                               RefreshCategoryName(viewModel);
                               viewModel.Changed = false;
                               viewModel.Saved = true;
                               window.Close();
                               OpenTemplateEditor(internalTemplateId, null);
                           }
                           else
                           {
                               // Clearing Changed before Close makes Window_Closing skip its
                               // prompt, and the editor then reopens from the repository as on the
                               // other answer.
                               viewModel.Changed = false;
                               viewModel.Saved = true;
                               window.Close();
                               OpenTemplateEditor(internalTemplateId, null);
                           }

                           // The flag is reset only after the user answers, once the old window
                           // has been closed and the new one requested.
                           viewModel.IsBackgroundChangeQuestionVisible = false;
                       });
                }

                // Don't change the template
                return false;
            }

            // First unsubscribe from the event and then change the window.
            UnsubscribeFromEvents(viewModel);
            // Close and reopen run on the window's own dispatcher. The null result only satisfies
            // the helper's function signature.
            AsyncHelpers.InvokeWithCheckAccessAsync(window.Dispatcher, () =>
            {
                window.Close();
                OpenTemplateEditor(internalTemplateId, null);
                return (object)null;
            });

            return true;
        }

        /// <summary>
        /// Builds plain text: the default name, template and version Ids, and the local time, then
        /// for each active document function a separator, its name, Id and two flags. The
        /// configuration text is added only when the function does not use its default
        /// configuration. For example, with two functions where only the second has its own
        /// configuration, only the second's configuration is printed.
        /// </summary>
        private string GetClipboardDFSummary(EditorWindowViewModel viewModel)
        {
            var sb = new StringBuilder();

            sb.AppendLine(viewModel.Template.DefaultName.Name);
            sb.AppendLine($"Template Id: {viewModel.Template.TemplateId}");
            sb.AppendLine($"Version Id: {viewModel.Template.Id}");
            sb.AppendLine("Date and Time: " + DateTime.Now);

            foreach (var model in viewModel.DocumentFunctionConfiguration.ActiveDocumentFunctions)
            {
                sb.AppendLine("--------------------------------------------");
                sb.AppendLine();
                sb.AppendLine(model.Name);
                sb.AppendLine(model.Id.ToString());
                sb.AppendLine($"IsActive: {model.IsActive}");
                sb.AppendLine($"UseDefaultConfig: {model.UseDefaultConfig}");

                if (!model.UseDefaultConfig)
                {
                    sb.AppendLine();
                    sb.AppendLine(model.Config);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Reloads this version by its internal identifier and copies its group name into Category
        /// inside SuppressChangeTracking. A missing template or group leaves Category as it was.
        /// </summary>
        private void RefreshCategoryName(EditorWindowViewModel viewModel)
        {
            var reloadedTemplate = _repository.GetTemplate(JalneTroEnvironment.TemplateRepository.CreateInternalIdentifier(viewModel.Template.Id), JalneTro.Shared.Document.Pipeline.CreationMode.Specific);

            if (reloadedTemplate != null)
            {
                viewModel.Template.SuppressChangeTracking(() =>
                {
                    var category = _repository.GetTemplateGroup(reloadedTemplate.TemplateGroup_Id);

                    if (category != null)
                    {
                        viewModel.Template.Category = category.GetName();
                    }
                });
            }
        }

        /// <summary>
        /// Writes the stored blob of the given type to a file the user picks. The dialog filter
        /// comes from the detected MIME type. Word, Excel and PowerPoint templates whose bytes
        /// detect as ZIP get "dotx", "xltx" or "potx". Anything else uses the MIME type's own
        /// extensions, or "*.*" when there are none.
        /// </summary>
        private void ExportRawTemplate(Template template, EditorWindow window, BlobTypeEnum type)
        {
            var sfd = new SaveFileDialog();
            var bytes = template.GetTemplateData(type);
            IEnumerable<string> exts = null;
            var mime = MimeTypeDetector.Detect(bytes);
            var app = MetaTemplateDirectory.Instance.Get(template.MetaTemplateId);

            if (app.Application is MicrosoftWord && mime == KnownMimeTypes.ZIP)
            {
                exts = new[] { "dotx" };
            }
            else if (app.Application is MicrosoftExcel && mime == KnownMimeTypes.ZIP)
            {
                exts = new[] { "xltx" };
            }
            else if (app.Application is MicrosoftPowerPoint && mime == KnownMimeTypes.ZIP)
            {
                exts = new[] { "potx" };
            }
            else
            {
                exts = mime.Extensions;
            }

            // Splitting at invalid file name characters and joining with "_" replaces each such
            // character. For example, "Q1/Q2 report" becomes "Q1_Q2 report".
            sfd.FileName = string.Join("_", template.GetName().Split(Path.GetInvalidFileNameChars()));

            if (exts == null)
            {
                sfd.Filter = "*.*|*.*";
            }
            else
            {
                // Each extension becomes a "*.x|*.x" pair, and the pairs are joined with "|". For
                // example, "htm" and "html" give "*.htm|*.htm|*.html|*.html".
                sfd.Filter = string.Join("|", exts.Select(s => "*." + s + "|*." + s));
            }

            var saveResult = sfd.ShowDialog();

            // Only a confirmed save writes anything. A cancelled dialog returns false and nothing
            // is written.
            if (saveResult != null && saveResult == true)
            {
                var filename = sfd.FileName;
                // WriteAllBytes replaces any existing file at that path with the exported bytes.
                File.WriteAllBytes(filename, bytes);

                // 0 is the result when the dialog closes without a button. 1 opens Explorer with
                // the file selected, and 2 opens the file with its associated application.
                GenericMessageBox.ShowDialog<int>(window,
                                                  Core.Resources.MainViewTitle,
                                                  LocalResources.TemplateEditorWindow_RibbonTemplateGroup_ExportTemplate_Success,
                                                  FontAwesomeIcon.None)
                                 .DefaultResult(0)
                                 .WithButton(LocalResources.TemplateEditorWindow_RibbonTemplateGroup_ExportTemplate_OpenInExplorer, 1, true, false, FontAwesomeIcon.FolderOpen)
                                 .WithButton(LocalResources.TemplateEditorWindow_RibbonTemplateGroup_ExportTemplate_Open, 2, false, false, FontAwesomeIcon.ExternalLink)
                                 .Show(res =>
                                 {
                                     if (res == 1)
                                     {
                                         // The path is quoted after "/select," so Explorer opens
                                         // the containing folder with the file highlighted, even
                                         // when the path has spaces.
                                         var args = "/select, \"" + filename + "\"";
                                         Process.Start("explorer.exe", args);
                                     }
                                     else if (res == 2)
                                     {
                                         Process.Start(filename);
                                     }
                                 });
            }
        }

        /// <summary>
        /// With a pending preview change, the user is asked whether to take the stored preview. Yes
        /// replaces it and drops the pending bytes, and No keeps the pending change. The dialog
        /// appears only when this Id's window is found in _openEditors. Without a pending change,
        /// the stored preview is loaded inside SuppressChangeTracking.
        /// </summary>
        private void ReloadPreviewImage(Guid internalTemplateId, EditorWindowViewModel viewModel)
        {
            if (viewModel.Template.PreviewImageAsByteFromChange != null)
            {
                if (_openEditors.TryGetValue(internalTemplateId, out var window))
                {
                    GenericMessageBox.ShowDialog<bool>(window,
                                                       LocalResources.TemplateEditorController_PreviewChangedConflict_Caption,
                                                       LocalResources.TemplateEditorController_PreviewChangedConflict,
                                                       FontAwesomeIcon.ExclamationTriangle)
                        .WithButton(Core.Resources.ButtonYes, true)
                        .WithButton(Core.Resources.ButtonNo, false, true, true)
                        .Show(result =>
                        {
                            if (result)
                            {
                                viewModel.Template.PreviewImage = LoadPreviewImage(internalTemplateId);
                                viewModel.Template.PreviewImageAsByteFromChange = null;
                            }
                        });
                }
            }
            else
            {
                viewModel.Template.SuppressChangeTracking(() => { viewModel.Template.PreviewImage = LoadPreviewImage(internalTemplateId); });
            }
        }

        /// <summary>
        /// Shows the branch dialog modally over the editor, prefilled with this template's label
        /// and information. On confirmation, the captured template is branched with the dialog's
        /// label, information and draft choice, and the result opens in its own editor.
        /// </summary>
        private void CreateBranch(EditorWindowViewModel viewModel, EditorWindow window, Template template)
        {
            var branchViewModel = new BranchWindowViewModel { Label = viewModel.Template.Label, Information = viewModel.Template.Information };
            WpfModalDialogHelper.ShowModal(() =>
            {
                var win = new BranchWindow
                {
                    DataContext = branchViewModel,
                    ShowActivated = true,
                    ResizeMode = System.Windows.ResizeMode.NoResize
                };
                // Making the editor the owner keeps the branch dialog above it.
                win.Owner = window;
                return win;
            }, window,
               r =>
               {
                   if (r == true)
                   {
                       // The copy becomes another, unpublished version of this template, branched
                       // from it, and is then opened in its own editor.
                       var branch = new TemplateVersions(_repository, _eventAggregator).Branch(template, branchViewModel.Label, branchViewModel.Information, branchViewModel.IsDraft);
                       OpenTemplateEditor(branch.Id, null);
                   }
               }, false);
        }

    }
}
