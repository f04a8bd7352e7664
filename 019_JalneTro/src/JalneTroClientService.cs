/*
 * Serves the client-side service contract that callers use to ask this process for templates,
 * profiles, snippets, previews and document processing, and passes many of these requests straight
 * to the imported repository proxy. Document-function commands arrive at CommandDelegate, which
 * picks handlers by command name. Each handler runs the document pipeline on a background task
 * through ExecuteCallbackAsync, sends serialized custom XML parts back over the caller's duplex
 * callback channel, and then closes or aborts that channel. GetDocumentBasicData and
 * AddSubTemplate run their pipelines synchronously and return the result directly. AddSubTemplate
 * splices a sub-template's content into a flat OPC document at a marker bookmark. One shared
 * instance holds the window, repository and module-register references, and the handlers pass data
 * to each other by changing the IDocumentFunctionArgs object they receive.
 */
using Fluent;
using MahApps.Metro.IconPacks;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Win32;
using JalneTro.Core;
using JalneTro.Core.Classes;
using JalneTro.Core.Extensions;
using JalneTro.Core.Interfaces;
using JalneTro.Core.Network;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Security.ViewModels;
using JalneTro.Core.Settings;
using JalneTro.CoreDocumentFunctions.GenericDMS;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.DocumentEngine.Helpers;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Collections.Extensions;
using JalneTro.UI.Components.Infrastructure;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Windows.Controls;
using JalneTro.Shared.Enum;
using BookmarkEnd = DocumentFormat.OpenXml.Wordprocessing.BookmarkEnd;
using BookmarkStart = DocumentFormat.OpenXml.Wordprocessing.BookmarkStart;
using Paragraph = DocumentFormat.OpenXml.Wordprocessing.Paragraph;
using Snippet = JalneTro.Core.JalneTroService.Snippet;

namespace JalneTro
{
    /// <summary>
    /// Exported to MEF as IJalneTroClientService with a shared creation policy, so the container
    /// gives every importer the same instance. Its imported fields, and any state reached through
    /// them, are therefore used by all concurrent requests and by the background tasks started
    /// here.
    /// </summary>
    [Export(typeof(IJalneTroClientService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class JalneTroClientService : IJalneTroClientService
    {

        /// <summary>
        /// Main window, injected by MEF. OpenMainWindow only touches it through its Dispatcher,
        /// because its visibility and window-state properties belong to the UI thread.
        /// </summary>
        [Import]
        private MainView shell;

        /// <summary>
        /// Repository proxy behind nearly every read and write in this class: templates, profiles,
        /// languages, snippets, blobs and sync state. Every ClientSideJalneTroPipeline created here
        /// is also built on it.
        /// </summary>
        [Import]
        private JalneTro.Core.Repository.IRepositoryProxy repositoryProxy;

        /// <summary>
        /// Module register that turns document-function ids from a template tree into metadata. An
        /// id with no registered module yields null, and the caller skips it.
        /// </summary>
        [Import]
        private JalneTro.Shared.DocumentFunction.IDocumentFunctionModuleRegister moduleRegister;

        #region Implement IJalneTroClientService interface

        /// <summary>
        /// Brings the main window to the front on the UI thread. A visible window is un-minimised
        /// and activated. A hidden window first gets its saved position restored, and is then
        /// un-minimised, shown, activated and put back in the taskbar. The call blocks until the
        /// dispatcher has run the delegate.
        /// </summary>
        public void OpenMainWindow()
        {
            Trace.TraceInformation("OpenMainWindow invoked.");
            try
            {
                shell.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {

                        // Visible and hidden windows take different paths. Only a hidden window
                        // needs its saved position restored and Show called, so re-activating an
                        // open window never moves it.
                        if (shell.IsVisible)
                        {
                            if (shell.WindowState == WindowState.Minimized)
                            {
                                shell.WindowState = WindowState.Normal;
                            }
                            shell.ActivateWithTopmost();
                        }
                        else
                        {
                            // The position is restored before Show, so the window appears where it
                            // was last placed instead of jumping after it is drawn.
                            shell.RestoreMainWindowsPosition();

                            if (shell.WindowState == WindowState.Minimized)
                            {
                                shell.WindowState = WindowState.Normal;
                            }
                            shell.Show();
                            shell.ActivateWithTopmost();
                            shell.ShowInTaskbar = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        // The error is logged on the UI thread and rethrown. Dispatcher.Invoke
                        // passes it on to the caller of OpenMainWindow, unless it is an
                        // InvalidOperationException, which the outer catch swallows.
                        Trace.TraceError(ex.ToString());
                        throw;
                    }
                }));
            }
            catch (InvalidOperationException) // is thrown when application is closing
            {
            }
        }

        /// <summary>
        /// Reports the repository as reachable once at least one sync has succeeded.
        /// DateTime.MinValue is the never-synced value, so a fresh proxy answers false until its
        /// first successful sync.
        /// </summary>
        public bool Ping()
        {
            return repositoryProxy.LastSucceededSyncTime != DateTime.MinValue;
        }

        /// <summary>
        /// Copies the repository languages into a new list. Any failure while enumerating is logged
        /// and turned into an empty list, so callers cannot tell an error from a repository with no
        /// languages.
        /// </summary>
        public List<Language> GetLanguages()
        {
            try
            {
                return repositoryProxy.Languages.ToList();
            }
            catch (Exception exception)
            {
                Trace.TraceError("GetLanguages throwed an Exception: " + exception.ToMessageStack());
                return new List<Language>();
            }
        }

        /// <summary>
        /// Returns up to a configured number of current campaign templates for a sender type,
        /// document language and profile, as a map from template id to the template's name in the
        /// default UI language. Any failure is logged and yields an empty dictionary. This includes
        /// two templates with the same id, which ToDictionary rejects.
        /// </summary>
        public Dictionary<Guid, string> GetCurrentCampaignTemplates(SenderType type, int docLcid, Guid profileId)
        {
            // A setting of 0 means not configured and selects five templates.
            int countTemplatesToShow = JalneTroSettingsProvider.Settings.NumberOfCampaignsInOutlookAddin;
            if (countTemplatesToShow == 0)
            {
                countTemplatesToShow = 5;
            }
            // Clamp examples: 0 becomes 5 above and stays 5; 250 becomes 100; -3 becomes 1. Take
            // then keeps at most that many, in the order the repository returns them.
            countTemplatesToShow = Math.Min(100, Math.Max(1, countTemplatesToShow)); // limit between 1 and 100 - should be enough

            try
            {
                var defaultUiLcid = repositoryProxy.GetDefaultUiLanguage().LCID;
                var templates = repositoryProxy.GetCurrentCampaignTemplates(type, docLcid, profileId).Take(countTemplatesToShow);
                // Names use the default UI language LCID, not docLcid. docLcid is passed only to
                // the repository query.
                return templates.ToDictionary(t => t.TemplateId, t => t.GetName(defaultUiLcid));
            }
            catch (Exception ex)
            {
                Trace.TraceError("GetCurrentCampaignTemplates throwed an Exception: " + ex.ToMessageStack());
                return new Dictionary<Guid, string>();
            }
        }

        /// <summary>
        /// Lists at most eight mail templates for the default mail profile and the stored e-mail
        /// language, favourites first and then by name. The UI LCID, language and profile are read
        /// at call time. The Select, sort and Take run only when the caller enumerates the result,
        /// so IsFavorite lookups and any repository errors happen then and are not caught here.
        /// </summary>
        public IEnumerable<(Guid id, string name, bool isFavorite)> GetCurrentEMailTemplates()
        {
            var defaultUiLcid = repositoryProxy.GetDefaultUiLanguage().LCID;
            var prefLanguageId = JalneTroSettingsProvider.Settings.CurrentEmailLanguageId;
            var profileId = repositoryProxy.GetDefaultMailProfileId();

            // OrderByDescending on a bool puts true before false, so favourites lead. ThenBy sorts
            // each group by the localized name before the first eight are taken. Example:
            // favourites B and D with non-favourites A and C come out as B, D, A, C.
            return repositoryProxy.GetCurrentMailTemplates(profileId, prefLanguageId)
                .Select(t => (id: t.TemplateId, name: t.GetName(defaultUiLcid), isFavorite: repositoryProxy.IsFavorite(t)))
                .OrderByDescending(t => t.isFavorite).ThenBy(t => t.name).Take(8);
        }

        /// <summary>
        /// Opens a published mail template as a new e-mail for the given window handle, using the
        /// stored e-mail language and the default mail profile. The template and settings are
        /// resolved on the calling thread. Document creation runs on a separate thread, and the
        /// method returns without waiting for it.
        /// </summary>
        public void OpenMailTemplate(Guid templateId, IntPtr windowHandle)
        {
            var template = repositoryProxy.GetTemplate(TemplateIds.Published(templateId), JalneTro.Shared.Document.Pipeline.CreationMode.Published);
            var languageId = JalneTroSettingsProvider.Settings.CurrentEmailLanguageId;
            var profile = new JalneTro.Shared.DocumentFunction.Profile(repositoryProxy.GetDefaultMailProfileId());

            // Creating the email must be in its own STA thread
            var strategyThread = new Thread(() => template.CreateDocument(languageId, windowHandle, null, profile));

            // The apartment state must be set before Start, because a thread that has already
            // started cannot change it.
            strategyThread.SetApartmentState(ApartmentState.STA);
            // As a background thread, it does not keep the process alive if the application exits
            // while the e-mail is still being created.
            strategyThread.IsBackground = true;
            strategyThread.Start();
        }

        /// <summary>
        /// Builds the data a client needs about a template-bound document: the template's document
        /// functions, the profiles allowed for the template, protection settings, document context,
        /// stale-date information, additional-content sub-templates and save locations. A missing
        /// template or any exception gives a fallback that holds only an empty function list and an
        /// empty profile list. Collecting protection settings and context runs further pipeline
        /// passes that replace args.Commands, and for protection also args.DocumentData.
        /// </summary>
        public DocumentBasicData GetDocumentBasicData(IDocumentFunctionArgs args)
        {
            try
            {
                // The culture is set on the current thread and stays there after this method
                // returns. Later work on the same thread also formats and localizes in the
                // repository UI language.
                var culture = new System.Globalization.CultureInfo(repositoryProxy.GetUILanguage().LCID);
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = culture;

                // The document's own JalneTro part, if present, chooses the creation mode and
                // pipeline version used to rebuild the tree. A document without that part is
                // treated as Published with pipeline V1.
                var ooDocPart = args.GetCxml<JalneTroDocumentPart>();
                var creationMode = ooDocPart?.TemplateTree?.CreationMode ?? JalneTro.Shared.Document.Pipeline.CreationMode.Published;
                var pipelineVersion = ooDocPart?.TemplateTree?.PipelineVersion ?? PipelineVersion.V1;

                var repoPipeline = new JalneTro.Core.Repository.ClientSideJalneTroPipeline(repositoryProxy);
                // TryCreateTreeFromTemplate reports a missing template as false instead of
                // throwing. That case returns the same minimal result as the error path.
                if (!repoPipeline.TryCreateTreeFromTemplate(args.TemplateId, creationMode, pipelineVersion, out var templateTree))
                {
                    Trace.TraceInformation("Template not found.");
                    return new DocumentBasicData()
                    {
                        AssignedTemplateDocumentFunctions = new List<DocumentFunctionMetaData>(),
                        ProfileList = new ProfileListChangeArgs()
                    };
                }

                // The function metadata is computed once and reused below to decide whether
                // protection settings and document context need their own pipeline runs.
                var docFuncsMetaData = GetDocumentFunctionsMetaDataFromTemplateTree(templateTree);

                var assignedSubTemplates = new Dictionary<Guid, string>();

                // Only sub-templates related as AdditionalContent are listed. Each one is loaded
                // in Specific mode by its internal id. A template reached twice in the tree is
                // added once and keeps its first name. A malformed id makes Guid.Parse throw,
                // which ends in the fallback result.
                foreach (var item in templateTree.All<JalneTro.DocumentEngine.Pipeline.TemplatePipeline.SubTemplate>(false))
                {
                    if (item.RelationType == "AdditionalContent")
                    {
                        var subTemplate = repositoryProxy.GetTemplate(TemplateIds.Internal(Guid.Parse(item.Template.Id)), JalneTro.Shared.Document.Pipeline.CreationMode.Specific);
                        if (!assignedSubTemplates.ContainsKey(subTemplate.TemplateId))
                        {
                            assignedSubTemplates.Add(subTemplate.TemplateId, subTemplate.GetName());
                        }
                    }
                }

                // Any template in the tree may carry a stale date with an information text.
                // Without a matching date, the result reports DocumentStaleDateConfigured as
                // false, with DateTime.MaxValue and an empty string.
                var staleDateKey = "DocumentStaleDate";
                var staleInfoKey = "DocumentStaleInformation";
                var documentStaleDateConfigured = false;
                var staleDate = DateTime.MaxValue;
                var staleInfo = string.Empty;
                // The templates that have a stale date, sorted earliest first, so the first match
                // found below is the nearest stale date.
                var staleDates = templateTree.All<JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Template>(true).Where(t => t.HasValue(staleDateKey)).OrderBy(t => t.GetValue<DateTime>(staleDateKey)).ToList();
                if (staleDates.Any())
                {
                    // A document whose Created value is DateTime.MinValue takes the earliest stale
                    // date. Otherwise the first date strictly after Created is used. Example: with
                    // dates D1 < D2 < D3 and Created between D1 and D2, D2 is chosen. If Created
                    // is after D3, none is chosen and nothing is configured.
                    var firstStaleDate = ooDocPart?.Created == DateTime.MinValue ? staleDates.First() : staleDates.FirstOrDefault(t => t.GetValue<DateTime>(staleDateKey) > ooDocPart.Created);
                    if (firstStaleDate != null)
                    {
                        documentStaleDateConfigured = true;
                        staleDate = firstStaleDate.GetValue<DateTime>(staleDateKey);
                        staleInfo = firstStaleDate.GetValue<string>(staleInfoKey);
                    }
                }

                // Document context is produced only when the caller asks for it and the template
                // contains the document-parameter function. Otherwise Context stays null and no
                // extra pipeline run happens.
                var emitDocContext = args.EmitDocumentContext;
                if (emitDocContext)
                {
                    if (!docFuncsMetaData.Any(func => func.Name == DocumentFunctionCommands.DocumentParameterFunctionName))
                    {
                        emitDocContext = false;
                    }
                }

                // The initializers run in written order. ProfileList comes first. The protection
                // pass follows and swaps args.Commands and args.DocumentData. The context pass
                // then replaces args.Commands again and runs on the updated document data. The
                // save configurations come last and read only the language ids from args.
                // Reordering these lines changes what each pass sees.
                return new DocumentBasicData()
                {
                    // client and repository side
                    AssignedTemplateDocumentFunctions = docFuncsMetaData,

                    // client side
                    ProfileList = GetProfileList(args.TemplateId.TemplateId),
                    ProtectionSettings = docFuncsMetaData.Any(func => func.Name == DocumentFunctionCommands.DocumentProtectionFunctionName) ?
                        GetDocumentProtectionSettings(RetrieveDocumentProtection(args) /* ->  Define an additional pipeline run, first*/) : null,
                    Context = emitDocContext ? RetrieveDocumentContext(args) /* -> doesn't impact GetDocumentBasicData */ : null,

                    // repository side
                    DocumentStaleDateConfigured = documentStaleDateConfigured,
                    DocumentStaleDate = staleDate,
                    DocumentStaleInformation = staleInfo,
                    AssignedSubTemplates = assignedSubTemplates,

                    // repository side
                    SaveConfigurations = GatherSaveConfigurations(templateTree, args.DocumentLanguageId, args.UILanguageId)
                };
            }
            catch (Exception exception)
            {
                Trace.TraceError("GetDocumentBasicData throwed an Exception: " + exception.ToMessageStack());
                return new DocumentBasicData()
                {
                    AssignedTemplateDocumentFunctions = new List<DocumentFunctionMetaData>(),
                    ProfileList = new ProfileListChangeArgs()
                };
            }
        }

        /// <summary>
        /// Reads the save locations configured on the first GenericDMS document function in the
        /// tree. The function's configuration is preprocessed for the document and UI language and
        /// then parsed, and each save location is copied into a SaveConfiguration. The list is
        /// empty when there is no GenericDMS function, when it is inactive, or when parsing does
        /// not give OK. Exceptions are left to the caller.
        /// </summary>
        private List<SaveConfiguration> GatherSaveConfigurations(TemplateTree templateTree, int documentLcid, int uiLanguageId)
        {
            var genericDMS = templateTree.All<JalneTro.DocumentEngine.Pipeline.TemplatePipeline.DocumentFunction>(true)
                .Where(c => c.Id == GenericDMSModule.ModuleId.ToString())
                .FirstOrDefault();

            var configs = new List<SaveConfiguration>(); // ensures that always a list is returned

            if (genericDMS != null)
            {
                // Single requires exactly one Configuration child under the GenericDMS node. None,
                // or several, throws and sends GetDocumentBasicData to its fallback result.
                var attachedFunctions = genericDMS.Children.OfType<JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Configuration>().Single().GetValue<IAttachedDocumentFunction>();
                // A null IsActive counts as active, so only an explicit false disables the save
                // locations.
                if (attachedFunctions.IsActive ?? true)
                {
                    var config = attachedFunctions.Configuration;

                    // The module is resolved through the global ServiceLocator, not through the
                    // imported moduleRegister field. PreprocessConfiguration then adapts the raw
                    // configuration to the given document and UI language before parsing.
                    var docFunc = ServiceLocator.Current.GetInstance<IDocumentFunctionModuleRegister>().GetDocumentFunctionModule(GenericDMSModule.ModuleId);
                    config = new JalneTro.Core.Repository.ClientSideJalneTroPipeline(repositoryProxy)
                        .PreprocessConfiguration(docFunc, config, documentLcid, uiLanguageId);

                    var callResult = GenericDMSModule.ParseConfiguration(config);

                    // Only an OK result adds entries. Any other result type leaves the list empty
                    // without logging.
                    if (callResult.GetResultType(false) == JalneTro.Shared.NetStandard.Infrastructure.ExecutionResultType.OK)
                    {
                        configs.AddRange(callResult.Value.SaveLocations.Select(d => new SaveConfiguration()
                        {
                            DisplayName = d.DisplayName,
                            Description = d.Description,
                            FileName = d.FileName,
                            FileNameElement = d.FileNameElement,
                            Icon = d.Icon,
                            Path = d.Path,
                            PathElement = d.PathElement
                        }));
                    }
                }
            }

            return configs;
        }

        /// <summary>
        /// Turns the protection settings returned by the protection pipeline pass into a
        /// DocumentProtectionSettings object. The result is null for a null dictionary, a missing
        /// 'protection' key, or XML that fails to deserialize; only the last case is logged.
        /// </summary>
        private Shared.Document.DocumentProtectionSettings GetDocumentProtectionSettings(IDictionary<string, string> settings)
        {
            if (settings is null || !settings.ContainsKey("protection"))
            {
                return null;
            }

            try
            {
                return XmlHelper.DeserializeNotStrict<Shared.Document.DocumentProtectionSettings>(settings["protection"]);
            }
            catch (Exception e)
            {
                Trace.TraceError("Error deserializing protection settings: {0}", e);
                return null;
            }
        }

        public JalneTro.Core.JalneTroService.Profile GetProfile(Guid profileId)
        {
            return repositoryProxy.GetProfile(profileId);
        }

        /// <summary>
        /// Returns the stored e-mail language when it is positive. Zero or a negative value means
        /// none was chosen, and the default document language LCID is returned instead.
        /// </summary>
        public int GetCurrentEmailLanguageId()
        {
            var emailLanguageId = JalneTroSettingsProvider.Settings.CurrentEmailLanguageId;
            Trace.TraceInformation("GetCurrentEmailLanguageId: " + emailLanguageId);
            if (emailLanguageId > 0)
            {
                return emailLanguageId;
            }
            else
            {
                return JalneTroSettingsProvider.Settings.DefaultDocumentLanguageLcid;
            }
        }

        /// <summary>
        /// Starts a new process of the executable in the application's base directory, passing
        /// '/uri' and then the URI as one quoted argument. QuoteArgument escapes quotes and
        /// trailing backslashes, so the URI reaches the new process as a single, unchanged argument
        /// even when it contains spaces.
        /// </summary>
        public void InvokeViaUriArgs(string uri)
        {
            Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "JalneTro.exe"), $"/uri {QuoteArgument(uri)}"); // new instance (hopefully)
        }

        /// <summary>
        /// Fetches a published template's preview image bytes. The template is resolved with the
        /// dependency mode derived from Published. The preview blob is then requested by the
        /// resolved template's Id, not by the published id passed in.
        /// </summary>
        public byte[] GetPreviewByPublishedId(Guid id)
        {
            var template = repositoryProxy.GetTemplate(TemplateIds.Published(id), JalneTro.Shared.Document.Pipeline.CreationModeEx.GetModeForDependencies(JalneTro.Shared.Document.Pipeline.CreationMode.Published));
            return repositoryProxy.GetTemplateData(template.Id, JalneTro.Shared.Enum.BlobTypeEnum.Preview);
        }

        /// <summary>
        /// Inserts a published sub-template into a document given as flat OPC XML, and returns the
        /// result as flat OPC XML. The sub-template and the document's main template each run
        /// through their own pipeline chain, and their custom XML parts are merged. The
        /// sub-template's first section then replaces the section holding an 'OOSub_' marker
        /// bookmark. Bookmarks that cross the edge of the marker section are moved to its
        /// neighbours so they are kept.
        /// </summary>
        public string AddSubTemplate(string document, Guid targetId)
        {
            // The flat OPC text becomes a package stream that stays open for the whole method. The
            // word-processing container works on it, and it is serialized again at the end.
            using (var mstream = DocumentEngine.Helpers.OpcHelper.FlatToOpc(XDocument.Parse(document)))
            {
                Trace.TraceInformation($"AddSubTemplate invoked for '{targetId}'");
                var wordDocContainer = new JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml.WordProcessingDocContainer(mstream);
                var wordDoc = wordDocContainer.Document;

                var ooDoc = wordDoc.GetCxml<JalneTroDocumentPart>();

                // Falls back to Published when the document has no stored tree.
                // GetModeForDependencies then derives the mode used to load both templates.
                var createMode = ooDoc?.TemplateTree?.CreationMode ?? JalneTro.Shared.Document.Pipeline.CreationMode.Published;

                // Here ooDoc is used without a null check, so the document must carry a JalneTro
                // document part or this throws.
                var ooProfile = new JalneTro.Shared.DocumentFunction.Profile(ooDoc.ProfileId);

                TemplateTree td = null;
                // One client-side pipeline instance builds and runs both chains, for the
                // sub-template and for the main template.
                var repPipe = new JalneTro.Core.Repository.ClientSideJalneTroPipeline(repositoryProxy);
                try
                {
                    Trace.TraceInformation("AddSubTemplate - try to create TemplateTree for SubTemplate");
                    // A failure here is only logged. td stays null and is still passed to
                    // CreateChain and GetLegacyServices below.
                    td = repPipe.CreateTreeFromTemplate(TemplateIds.Published(targetId), JalneTro.Shared.Document.Pipeline.CreationModeEx.GetModeForDependencies(createMode), PipelineVersion.V2);  // 0.x pipeline  version
                }
                catch (Exception e)
                {
                    Trace.TraceError($"AddSubTemplate - TemplateTree building failed with:{e.ToMessageStack()}");
                }

                var uiLanguageId = repositoryProxy.GetUILanguage().LCID;

                Trace.TraceInformation("AddSubTemplate - try to create Chain for SubTemplate");
                // The sub-template chain uses the document's profile and language with the current
                // repository UI language. It is executed only after the main-template chain.
                var chSub = repPipe.CreateChain(td, ooProfile, ooDoc.LCID, uiLanguageId, null);

                Trace.TraceInformation($"AddSubTemplate - try to create Tree & Chain for Main-Template '{ooDoc.TemplateId}'");
                var tdCmp = repPipe.CreateTreeFromTemplate(TemplateIds.Published(ooDoc.TemplateId), JalneTro.Shared.Document.Pipeline.CreationModeEx.GetModeForDependencies(createMode), PipelineVersion.V2);
                // The main-template chain is built with InitialDataCommand. Its output supplies
                // the JalneTro part that the sub-template content receives later.
                var chCmp = repPipe.CreateChain(tdCmp, ooProfile, ooDoc.LCID, uiLanguageId, null, false, commands: DocumentFunctionCommands.InitialDataCommand);
                chCmp.Steps.RemoveAll(s => s is JalneTro.DocumentEngine.PipelineComponents.LegacyImageBindingStep); // was not relevant in Main-Template - only needed on level of the SubTemplate
                
                // If the chain contains an AddOODocPart step, that step is given the part read
                // from the incoming document, so the main-template run works with the document's
                // current data. Without the step, nothing is preset.
                var addOODocStepForCmpDoc = chCmp.Steps.OfType<JalneTro.DocumentEngine.PipelineComponents.AddOODocPart>().FirstOrDefault();
                if (addOODocStepForCmpDoc != null)
                {
                    addOODocStepForCmpDoc.PreExistingDocumentPart = ooDoc;
                }

                Trace.TraceInformation("AddSubTemplate - run through chain for Main-Template.");
                // The main chain runs with no window handle and with InitialDataCommand. Its
                // result is used only for its custom XML store and as the target of the final part
                // merge, not for body content.
                var cntCmp = chCmp.Execute(repPipe.GetLegacyServices(td, chCmp, null, IntPtr.Zero, ooProfile, ooDoc.LCID, uiLanguageId, new Dictionary<string, bool>(), DocumentFunctionCommands.InitialDataCommand));

                JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml.WordProcessingDocContainer wordDocForCleanup = null;
                var resultData = cntCmp.ResultData.Data;
                if (resultData != null)
                {
                    // The main run's word-processing container is kept for the final
                    // MergeCustomXmlParts call. It stays null when the run produced no data.
                    wordDocForCleanup = resultData.GetCurrentTemplateData<JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml.WordProcessingDocContainer>(false);
                }

                Trace.TraceInformation("AddSubTemplate - run through chain for Sub-Template.");
                // The sub chain runs with document-function arguments built for the sub-template
                // tree and its source content type. Its result provides the sections that are
                // inserted into the document.
                var contentForAddedDoc = chSub.Execute(repPipe.GetLegacyServices(td, chSub, null, repPipe.GetDocumentFunctionArgs(td, IntPtr.Zero, ooProfile, ooDoc.LCID, uiLanguageId, chSub.SourceTemplate.Data.ContentType, new Dictionary<string, bool>())));

                if (resultData != null)
                {
                    Trace.TraceInformation("Merge JalneTroDocumentParts from Main & SubTemplate");
                    // Both runs expose their custom XML parts through ICustomXmlStore. The main
                    // store supplies the JalneTro part written into the sub store.
                    var currentMainCxcs = resultData.GetCurrentTemplateData<JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml.ICustomXmlStore>();
                    var currentSubCxcs = contentForAddedDoc.ResultData.Data.GetCurrentTemplateData<JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml.ICustomXmlStore>();

                    var mainCxpm = currentMainCxcs.GetCustomXmlPart<JalneTroDocumentPart>();
                    // The main document's JalneTro part overwrites the sub-template's, so the
                    // merged content keeps the main document's identity and data.
                    currentSubCxcs.UpdateOrCreateCustomXmlPart<JalneTroDocumentPart>(mainCxpm);
                    contentForAddedDoc.ResultData.Data.SetCurrentTemplateData<JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml.ICustomXmlStore>(currentSubCxcs);

                    TemplateHelper.UpdateImages(contentForAddedDoc.ResultData.Data);
                    // After the images in the sub content are updated, the sub-template's custom
                    // XML parts are merged into the main run's container.
                    JalneTro.DocumentEngine.Helpers.TemplateHelper.MergeCustomXmlParts(wordDocForCleanup, currentSubCxcs);
                    Trace.TraceInformation("Update images in SubTemplate.");
                }

                Trace.TraceInformation("Merge SubTemplate into actual document.");

                // The current body is split into sections before it is cleared. The sections keep
                // the original elements, which RemoveAllChildren then detaches from the body.
                var templateSectionSplit = WordTemplateSection.ReadSectionItemsAndSectionPropertiesFrom(wordDoc.MainDocumentPart.Document);

                // The body is rebuilt from finishedDocument after the loop. Nothing from the
                // original body comes back unless a section writes it back.
                wordDoc.MainDocumentPart.Document.Body.RemoveAllChildren();

                var finishedDocument = new List<WordTemplateSection>();
                var allSubSections = new List<(Guid templateId, ContentContainer contentContainer)> { (targetId, contentForAddedDoc.ResultData.Data) };
                // The sub content is parsed into sections with element ids made unique. Only the
                // first of these sections replaces the marker section.
                var sectionsForFinishedSubDocument = WordTemplateSection.ParseAndEnsureUniqunessOfIdsFrom(allSubSections).ToList();

                foreach (var section in templateSectionSplit.WithIndex()) // Always one payload-section and an odd number of property-sections (Input: Z Y Y Y Y Y Z)
                {
                    var currentSection = section.Item1;

                    // This compares by reference against the last entry of the split. In the last
                    // section, no bookmark start can be moved forward because no section follows.
                    var isLastSectionInMainDocument = templateSectionSplit.Last() == currentSection;

                    string markerBookmarkId = null;
                    // A section is a marker section when one of its bookmark starts has a name
                    // beginning with 'OOSub_'. Only direct children of the section's items are
                    // searched, so bookmarks nested deeper inside runs or tables are not found.
                    if (currentSection.Items.Any())
                    {
                        var bookMarkStarts = currentSection.Items.SelectMany(b => b).OfType<BookmarkStart>().ToList();
                        if (bookMarkStarts.Any())
                        {
                            var markerForSubDocuments = bookMarkStarts.FirstOrDefault(markerForSubDocuments => markerForSubDocuments.Name.ToString().StartsWith("OOSub_"));
                            if (markerForSubDocuments != null)
                            {
                                // The w:id value, not the name, links a bookmark start to its end,
                                // so the removal below matches on this id.
                                markerBookmarkId = markerForSubDocuments.GetAttribute("id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main").Value;
                            }
                        }
                    }

                    if (markerBookmarkId != null) // if we are on the marker page we need to remove its content
                    {
                        // contain the text of the TemplateEmbeddingMarkerDocument
                        currentSection.Items
                            .SelectMany(b => b)
                            .Where(b => (b is BookmarkStart || b is BookmarkEnd) && markerBookmarkId == b.GetAttribute("id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main").Value).ToList()
                            .ForEach(b => b.Remove());
                        // Section properties among the marker section's item children are removed
                        // too, so the marker section's own sectPr is not carried into the merged
                        // document.
                        currentSection.Items
                            .SelectMany(b => b)
                            .Where(b => b.LocalName == "sectPr").ToList()
                            .ForEach(b => b.Remove());

                        // we remember and remove bookmarks which identify the whole document - might not be there.
                        var bookMarkStartWithIdFromMarker = currentSection.Items.SelectMany(b => b).OfType<BookmarkStart>().ToArray();
                        // All other bookmark starts and ends in the marker section are collected
                        // and removed. Their ids are read afterwards from these arrays, so each
                        // bookmark can be put back next to the inserted content if its partner
                        // lies outside this section.
                        var bookMarkEndWithIdFromMarker = currentSection.Items.SelectMany(b => b).OfType<BookmarkEnd>().ToArray();
                        bookMarkStartWithIdFromMarker.ForEach(b => b.Remove());
                        bookMarkEndWithIdFromMarker.ForEach(b => b.Remove());
                        // An id that appears as both a start and an end here belongs to a bookmark
                        // wholly inside the marker section, and it is dropped. An id with only one
                        // side here belongs to a bookmark crossing the section edge. Example:
                        // starts {3, 7} and ends {3} give paired {3}, so bookmark 7 is moved.
                        var bookMarkIdsFromMarker = bookMarkStartWithIdFromMarker.Select(b => b.GetAttribute("id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main").Value).Intersect(
                                                    bookMarkEndWithIdFromMarker.Select(b => b.GetAttribute("id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main").Value)).ToSet();

                        if (!isLastSectionInMainDocument) // if we are not on the last page of the marker-content, we have to hope that we get his bookmarks
                        {
                            // Get bookmarks which identify the whole document
                            // and copy it out of the markerDocument
                            foreach (var b in bookMarkStartWithIdFromMarker)// the beginning of the pagenumber usually
                            {
                                var id = b.GetAttribute("id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main").Value;
                                if (!bookMarkIdsFromMarker.Contains(id))// if they are not removed copy them to the next page - it should be from the added document
                                {
                                    // section.Item2 is the index supplied by WithIndex. An
                                    // unpaired start is prepended to the first item of the
                                    // following section, so the bookmark now begins right after
                                    // the inserted content.
                                    var nextPage = templateSectionSplit[section.Item2 + 1].Items.FirstOrDefault() ?? new Paragraph();
                                    nextPage.PrependChild(b);  // at first position
                                }
                            }
                        }
                        // The first section is skipped here. End bookmarks are only moved from
                        // later sections, and they go into the preceding section.
                        if (section.Item2 > 0) // for every item in odd number 3, 5 ... > 0
                        {
                            // Example: a marker section at index 2 holding only end 9, whose start
                            // lies earlier, appends end 9 to the last item of section 1.
                            foreach (var b in bookMarkEndWithIdFromMarker)
                            {
                                var id = b.GetAttribute("id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main").Value;
                                if (!bookMarkIdsFromMarker.Contains(id)) // if they are not removed copy them to the next page  - it should be from the added document
                                {
                                    // This indexes Item2 - 1, which the guard above keeps in
                                    // range.
                                    var nextPage = templateSectionSplit[section.Item2 - 1].Items.LastOrDefault() ?? new Paragraph();// may use last page - but this is the one that will be is used
                                    // It is appended so the bookmark closes at the end of the
                                    // preceding section's last item.
                                    nextPage.AppendChild(b); // at the end
                                }
                            }
                        }

                        // The marker section is replaced by the sub content's first section. Any
                        // further sections produced by the sub content are not written.
                        finishedDocument.Add(sectionsForFinishedSubDocument[0]);
                    }
                    else
                        finishedDocument.Add(currentSection);
                }

                // Sections are written back in order, and only the final one is flagged as last to
                // WriteTemplateContent.
                finishedDocument.WithIndex().ForEach(sec =>
                {
                    TemplateHelper.WriteTemplateContent(wordDoc, sec.Item1, false, sec.Item2 == finishedDocument.Count - 1, false);
                });

                Trace.TraceInformation("Merging for SubTemplate into actual document done.");

                // FixIDApproach
                JalneTro.DocumentEngine.Documents.Word.WordProcessing.UpdateIds(wordDoc);

                // After the ids are renumbered, the main part is saved and the package flushed, so
                // the stream holds every change before it is converted back to flat OPC.
                wordDoc.MainDocumentPart.Document.Save();
                wordDoc.Package.Flush();

                Trace.TraceInformation("Return to Addin via FlatOpc Format");
                // DisableFormatting keeps indentation whitespace out of the returned XML.
                document = wordDoc.Package.OpcToFlatOpc().ToString(SaveOptions.DisableFormatting);
                return document;
            }
        }

        #endregion

        /// <summary>
        /// Builds the profile list offered for a template. Without a template id, or in template
        /// admin mode, every profile owned by the current user and every foreign profile is listed.
        /// Otherwise only profiles in organization units that can see the published template
        /// qualify. The current document and e-mail profile ids come from settings and from the
        /// repository.
        /// </summary>
        public ProfileListChangeArgs GetProfileList(Guid? templateId)
        {
            var defaultMailProfileId = repositoryProxy.GetDefaultMailProfileId();

            IEnumerable<Guid> possibleOuIds = new List<Guid>();

            // If the template is not found, possibleOuIds stays empty. With a template id and no
            // admin mode, the filter below then rejects every profile.
            if (templateId != null && !repositoryProxy.TemplateAdminMode)
            {
                var template = repositoryProxy.GetTemplate(TemplateIds.Published(templateId.Value),
                    JalneTro.Shared.Document.Pipeline.CreationMode.Published);
                if (template != null)
                {
                    possibleOuIds = template.GetAllOrganizationUnitsThatCanSee(repositoryProxy.GetAllOrganizationUnits());
                }
            }


            // Ordering by IsForeignProfile puts own profiles (false) before foreign ones (true),
            // and each group is sorted by title.
            var result = new ProfileListChangeArgs
            {
                Profiles = repositoryProxy.Profiles.Where(t =>
                {
                    if (templateId != null && !repositoryProxy.TemplateAdminMode)
                    {
                        if (!possibleOuIds.Contains(t.OrganizationUnitId ?? Guid.Empty))
                        {
                            return false;
                        }
                    }
                    // Both rules apply together. The organization-unit check runs first, and a
                    // profile that passes it is kept only if it belongs to the current user or is
                    // foreign.
                    return (t.UserId == repositoryProxy.CurrentUserId || t.IsForeignProfile());
                })
                    .OrderBy(t => t.IsForeignProfile()).ThenBy(t => t.Title).Select(x => new ProfileListChangeArgs.ProfileItem()
                    {
                        Id = x.Id,
                        Name = x.Title,
                        OrganizationUnitId = x.OrganizationUnitId,
                        IsForeignProfile = x.IsForeignProfile(),
                        CanUseAsAuthor = x.CanUseSharedProfileAsAuthor(),
                        UserName = x.UserName,
                        OrganisationUnitName = x.OrganizationUnitName
                    }
                    ).ToList(),

                CurrentProfileId = JalneTroSettingsProvider.Settings.DefaultProfileId,
                CurrentEmailProfileId = defaultMailProfileId,
            };

            Trace.WriteLine("JalneTroClientService::Response::SendProfileList");
            return result;
        }

        /// <summary>
        /// Loads a template's mail signature blob on a background task and hands it to the caller
        /// through the duplex callback channel. The method returns before the data is read.
        /// </summary>
        public void GetSignaturePackage(Guid templateId)
        {
            Trace.WriteLine("JalneTroClientService::Request::GetSignaturePackage");

            // The callback channel must be taken from OperationContext.Current here, on the
            // request thread, because the context is not available on the task's thread.
            var callback = OperationContext.Current.GetCallbackChannel<IJalneTroClientServiceCallback>();
            Task.Factory.StartNew(() =>
            {
                var data = repositoryProxy.GetTemplateData(templateId, BlobTypeEnum.MailSignature);
                callback.OnGetSignaturePackage(data);
            });
        }

        /// <summary>
        /// Stores a blob for a template. Null data returns without saving, while an empty array is
        /// still passed to the repository.
        /// </summary>
        public void SaveTemplateData(Guid templateId, BlobTypeEnum blobType, string contentType, byte[] data)
        {
            Trace.WriteLine($"JalneTroClientService::Request::SaveTemplate {templateId} contentType:{contentType}");
            if (data == null)
            {
                return;
            }
            repositoryProxy.SaveTemplateData(templateId, blobType, contentType, data);
        }

        #region private document function invocation

        /// <summary>
        /// Runs the action in the background and afterwards invokes the callback on the client channel, then closes the channel
        /// </summary>
        private void ExecuteCallbackAsync(string name, Action method, Action<IJalneTroClientServiceCallback> callback)
        {
            // Captured on the request thread because OperationContext.Current is not available
            // inside the task. The method returns right after scheduling the task. The action, the
            // callback and the channel shutdown all run later on the thread pool.
            var callbackChannel = OperationContext.Current.GetCallbackChannel<IJalneTroClientServiceCallback>();
            Task.Factory.StartNew(() =>
            {
                // Records whether Close succeeded. The finally block aborts the channel in every
                // other case: an exception in the action or callback, a faulted channel, or a
                // failing Close.
                var channelClosed = false;
                var serviceChannel = callbackChannel as IServiceChannel;
                try
                {
                    Trace.TraceInformation("ExecuteCallbackAsync: Starting action execution ({0})", name);
                    // If the action throws, the callback never runs and the channel is aborted
                    // below. Most actions therefore catch their own errors.
                    method();
                    Trace.TraceInformation("ExecuteCallbackAsync: Action execution finished ({0})", name);
                    // The callback runs only when the channel implements IServiceChannel and is
                    // still open. A closed or faulted client receives nothing, and the channel is
                    // still closed or aborted below.
                    if (serviceChannel != null && serviceChannel.State == CommunicationState.Opened)
                    {
                        Trace.TraceInformation("ExecuteCallbackAsync: Starting callback execution ({0})", name);
                        callback(callbackChannel);
                        Trace.TraceInformation("ExecuteCallbackAsync: Callback execution finished ({0})", name);
                    }

                    // Close is attempted in any state except Faulted, because a faulted channel
                    // can only be aborted.
                    if (serviceChannel != null && serviceChannel.State != CommunicationState.Faulted)
                    {
                        serviceChannel.Close();
                        channelClosed = true;
                        Trace.TraceInformation("ExecuteCallbackAsync: Channel closed");
                    }
                }
                catch (Exception e)
                {
                    Trace.TraceError("ExecuteCallbackAsync error ({0}): {1}", name, e);
                }
                finally
                {
                    if (!channelClosed && serviceChannel != null)
                    {
                        serviceChannel.Abort();
                    }
                }

                Trace.TraceInformation("ExecuteCallbackAsync finished ({0})", name);
            });

            // This trace is written on the request thread, usually before the background task has
            // finished.
            Trace.WriteLine("JalneTroClientService::Request::" + name);
        }

        /// <summary>
        /// Wrapper for ExecuteCallbackAsync that checks if the document function module actually emits document data
        /// </summary>
        private void ExecuteOnCustomXmlPartChanged(
            IDocumentFunctionArgs args, 
            string callbackName = null, 
            bool updateDocumentPart = true, 
            bool updateContactsPart = false, 
            bool updateThemeData = false, 
            bool updateCustomFileProperties = false, 
            bool? finalizer = null
        )
        {
            // The action sets this on the background task, and the callback reads it afterwards on
            // the same task to report !success as its error flag.
            var success = false;

            // Introduced Asynchronous Callback pattern (see http://stackoverflow.com/posts/14617711/revisions).
            // On client-site (Addin) we must deactivate canceling on session channel (CanBeCanceled="False").
            // This ensures that GC keeps the channel alive until the callback is called.
            // In this case we will experience an asynchronous procedure and because of this no exception
            // is thrown even if we call methods such SetCustomDocumentXml after the session is closed.
            // After the callback ends everything will be cleand-up by the GC.
            ExecuteCallbackAsync(string.IsNullOrEmpty(callbackName) ? "SendCustomXmlPart" : callbackName, () =>
            {
                // A document without a language gets the default document language, and its
                // content is recreated and written back into args before the pipeline runs. These
                // steps sit outside the try below, so a failure in them reaches
                // ExecuteCallbackAsync and no callback is sent.
                var cxml = args.GetCxml<JalneTroDocumentPart>();
                cxml.CreateSections();
                if (cxml.LCID == 0)
                {
                    cxml.LCID = repositoryProxy.GetDefaultDocumentLanguage().LCID;
                    cxml.CreateContent();
                    args.UpdateCxml(cxml);
                }

                try
                {
                    var repPipe = new JalneTro.Core.Repository.ClientSideJalneTroPipeline(repositoryProxy);
                    var csData = repPipe.ExecuteDocumentFunctions(args);
                    // Only an OK result counts as success. Exceptions are logged and shown in a
                    // message box on this background thread, and success stays false.
                    success = csData.GetResultType() == JalneTro.Shared.NetStandard.Infrastructure.ExecutionResultType.OK;
                }
                catch (Exception e)
                {
                    Trace.TraceError("Error executing document functions: {0}", e);
                    MessageBox.Show(e.ToString());
                }
            }, callback =>
            {
                // Output parts are collected in a fixed order: document part, contacts part, theme
                // path document, then custom file properties. The client receives them in that
                // order.
                var documentFunctionsOutputXml = new List<string>();
                try
                {
                    if (updateDocumentPart)
                    {
                        Trace.TraceInformation("Update document part");
                        var cxmlDe = args.GetCxml<JalneTroDocumentPart>();
                        cxmlDe.CreateSections();
                        // finalizer true finalizes the document part. false reverts it, but only
                        // if it is currently finalized. null leaves the finalization state alone.
                        if (finalizer.HasValue)
                        {
                            if (finalizer.Value)
                            {
                                cxmlDe.FinalizeDocument();
                            }
                            else if (cxmlDe.IsFinalized)
                            {
                                cxmlDe.DeFinalizeDocument();
                            }
                        }

                        documentFunctionsOutputXml.Add(XmlHelper.Serialize(cxmlDe));
                    }

                    if (updateContactsPart)
                    {
                        var cxml = args.GetCxml<JalneTroContactsPart>();
                        documentFunctionsOutputXml.Add(XmlHelper.Serialize(cxml));
                    }

                    // The document bytes are copied into a writable memory stream and opened only
                    // when theme or custom property data is requested.
                    if (updateThemeData || updateCustomFileProperties)
                    {
                        using (var mstream = new MemoryStream())
                        {
                            mstream.Write(args.DocumentData, 0, args.DocumentData.Length);
                            mstream.Position = 0;

                            using (var wordDoc = DocumentFormat.OpenXml.Packaging.WordprocessingDocument.Open(mstream, true))
                            {
                                if (updateThemeData)
                                {
                                    var themeHandler = new ThemeHandler();
                                    // ThemeHandler maps the document's theme name to a theme path,
                                    // which is sent as a ThemeSwitcher/ThemePath element.
                                    var themeName = wordDoc.MainDocumentPart.ThemePart.Theme.Name;

                                    var outputThemeDoc = new XDocument(
                                        new XElement("ThemeSwitcher",
                                            new XElement("ThemePath", themeHandler.GetThemePath(themeName))));

                                    documentFunctionsOutputXml.Add(outputThemeDoc.ToString());
                                }

                                if (updateCustomFileProperties)
                                {
                                    // GetCustomFileProperties returns null for a document without
                                    // custom properties, and then nothing is added.
                                    var customPropertiesDoc = GetCustomFileProperties(wordDoc);
                                    if (customPropertiesDoc != null)
                                    {
                                        documentFunctionsOutputXml.Add(customPropertiesDoc.ToString());
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Trace.TraceError("Error on callback execution: {0}", e);
                }

                // The callback is sent even if building the output failed part-way. The client
                // then receives the parts collected before the error, together with the pipeline's
                // error flag.
                callback.OnCustomDocumentXmlPartChanged(documentFunctionsOutputXml.ToArray(), args.Commands, args.Settings, !success);
            });
        }

        /// <summary>
        /// Generates a document from a template in two pipeline passes on a background task, and
        /// sends the flat OPC result and a theme path to the client. The first pass runs the
        /// requested document functions. The second pass switches to SilentInitialDataCommand,
        /// merges custom XML parts from a run of the template without document functions, and runs
        /// the functions again. Snippet bookmarks and images are then updated. If an exception
        /// occurs before the flat OPC text is produced, the client receives a null document and the
        /// error flag.
        /// </summary>
        private void ExecuteOnGenerateDocument(IDocumentFunctionArgs args)
        {
            string outputXml = null;
            var success = false;
            string themePath = null;

            ExecuteCallbackAsync("GenerateDocument", () =>
            {
                try
                {
                    Trace.WriteLine("JalneTroClientService::Executing command");
                    var template = repositoryProxy.GetTemplate(args.TemplateId, JalneTro.Shared.Document.Pipeline.CreationMode.Published);

                    var uiLanguageId = repositoryProxy.GetUILanguage().LCID;

                    var legacyPipeline = new JalneTro.Core.Repository.ClientSideJalneTroPipeline(repositoryProxy);
                    // The content type lookup falls back in order: the meta template in args, then
                    // the template's own meta template, then the literal 'Unspecific Template'.
                    var contentType = legacyPipeline.GetMetaTemplate(args.MetaTemplateId)?.ContentType;
                    if (contentType == null)
                    {
                        contentType = legacyPipeline.GetMetaTemplate(template.MetaTemplateId)?.ContentType
                            ?? "Unspecific Template"; // fits to GetMetaTemplateForContent
                    }

                    var content = new ContentContainer(args.DocumentData, contentType);
                    args.DocumentData = legacyPipeline.ExecuteDocumentFunctions(content, args, null).ResultData.Data.GetCurrentTemplateData<byte[]>();

                    success = true;

                    if (success)
                    {
                        args.DocumentData = args.DocumentData;
                        // From here on args carries only SilentInitialDataCommand, so the second
                        // pass and anything else reading args.Commands later sees that command
                        // instead of the original.
                        args.Commands = new[] { DocumentFunctionCommands.SilentInitialDataCommand };

                        //Step Two create the CustomXml, Merge it and plug the metaTemplate - this time with full Data
                        legacyPipeline = new JalneTro.Core.Repository.ClientSideJalneTroPipeline(repositoryProxy);
                        content = new ContentContainer(args.DocumentData, contentType);
                        // Custom XML parts from a run without document functions are merged into
                        // content before the second pass, so that pass runs on content that
                        // already holds those parts.
                        CreateCustomXmlPartsAndMerge(args, legacyPipeline, content, uiLanguageId);

                        args.DocumentData = legacyPipeline.ExecuteDocumentFunctions(content, args, null).ResultData.Data.GetCurrentTemplateData<byte[]>();


                        success = true;

                        if (success)
                        {
                            // SnippetsHelper works on args directly, so it reads and replaces
                            // args.DocumentData. The image update below then works on its output.
                            DocumentEngine.Helpers.SnippetsHelper.ReplaceBookmarks(args, new JalneTro.Core.Repository.DataRepositoryRegistration(repositoryProxy));

                            var data = args.DocumentData;
                            // UpdateImages takes the bytes by ref, so the possibly replaced array
                            // is copied back into args.
                            TemplateHelper.UpdateImages(ref data, args.Sender);
                            args.DocumentData = data;

                            using (var wordDoc = DocumentFormat.OpenXml.Packaging.WordprocessingDocument.Open(new MemoryStream(args.DocumentData, 0, args.DocumentData.Length), false))
                            {
                                try
                                {
                                    var themeHandler = new ThemeHandler();
                                    // A failure while resolving the theme only loses the theme
                                    // path. themePath stays null and the document is still
                                    // returned.
                                    themePath = themeHandler.GetThemePath(wordDoc.MainDocumentPart.ThemePart.Theme.Name);
                                }
                                catch (Exception ex)
                                {
                                    Trace.TraceError("Error getting theme path: {0}", ex);
                                }

                                // The package is opened read-only and converted to flat OPC text,
                                // the format sent back through OnGenerateDocument.
                                var end = wordDoc.Package.OpcToFlatOpc();
                                outputXml = end.ToString();
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    success = false;
                    System.Windows.MessageBox.Show(exception.ToString());
                }
            }, callback =>
            {
                callback.OnGenerateDocument(outputXml, themePath, !success);

            });
        }

        /// <summary>
        /// Runs the template without any document functions and merges the resulting custom XML
        /// parts into target. The tree is built in Published mode with pipeline V2, and every
        /// DocumentFunction node under the root is removed. The chain is then executed with args
        /// and the given UI language.
        /// </summary>
        private static void CreateCustomXmlPartsAndMerge(IDocumentFunctionArgs args, JalneTro.Core.Repository.ClientSideJalneTroPipeline pipeline, ContentContainer target, int currentUiLanguage)
        {
            // cut away all document functions because we need a document without functions.
            var td = pipeline.CreateTreeFromTemplate(args.TemplateId, JalneTro.Shared.Document.Pipeline.CreationMode.Published, PipelineVersion.V2);
            td.RemoveAll<JalneTro.DocumentEngine.Pipeline.TemplatePipeline.DocumentFunction>(td.Root);

            var ch = pipeline.CreateChain(td, args.Profile, args.DocumentLanguageId, currentUiLanguage, null);
            var cnt = ch.Execute(pipeline.GetLegacyServices(td, ch, null, args));
            JalneTro.DocumentEngine.Helpers.TemplateHelper.MergeCustomXmlParts(target, cnt.ResultData.Data);
        }

        /// <summary>
        /// Address changes return both the document part and the contacts part. Custom file
        /// properties are added only for SenderType.Outlook senders.
        /// </summary>
        private void GetAddressAction(IDocumentFunctionArgs args)
        {
            ExecuteOnCustomXmlPartChanged(args, "GetAddressAction", 
                updateDocumentPart: true,
                updateContactsPart: true,

                updateThemeData: false,
                updateCustomFileProperties: args.Sender == SenderType.Outlook

                // finalizer = null => Do not touch the state, except creating sections (see implementation)
            );
        }

        /// <summary>
        /// Runs the document functions for a multi-letter save. The callback sends no XML parts and
        /// always passes true as the last argument, whether or not the pipeline succeeded. Errors
        /// are only shown in a message box.
        /// </summary>
        private void SaveAsMultiLetter(IDocumentFunctionArgs args)
        {
            ExecuteCallbackAsync("SaveAsMultiLetter", () =>
            {
                try
                {
                    var legacyPipeline = new JalneTro.Core.Repository.ClientSideJalneTroPipeline(repositoryProxy);
                    var content = new ContentContainer(args.DocumentData, legacyPipeline.GetMetaTemplate(args.MetaTemplateId).ContentType);
                    args.DocumentData = legacyPipeline.ExecuteDocumentFunctions(content, args, null).ResultData.Data.GetCurrentTemplateData<byte[]>();
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.ToString());
                }
            }, callback =>
            {
                callback.OnCustomDocumentXmlPartChanged(Array.Empty<string>(), args.Commands, args.Settings, true);
            });
        }


        /// <summary>
        /// Runs the label functions, then returns the document part with its sections created and
        /// the contacts part. The callback reads these parts outside any try, so a failure there is
        /// caught by ExecuteCallbackAsync and the client gets no callback.
        /// </summary>
        private void GetLabelAction(IDocumentFunctionArgs args)
        {
            var success = false;

            // Introduced Asynchronous Callback pattern (see http://stackoverflow.com/posts/14617711/revisions).
            // On client-site (Addin) we must deactivate canceling on session channel (CanBeCanceled="False").
            // This ensures that GC keeps the channel alive until the callback is called.
            // In this case we will experience an asynchronous procedure and because of this no exception
            // is thrown even if we call methods such SetCustomDocumentXml after the session is closed.
            // After the callback ends everything will be cleand-up by the GC.
            ExecuteCallbackAsync("EditLabelsAction", () =>
            {
                try
                {
                    var legacyPipeline = new JalneTro.Core.Repository.ClientSideJalneTroPipeline(repositoryProxy);
                    var content = new ContentContainer(args.DocumentData, legacyPipeline.GetMetaTemplate(args.MetaTemplateId).ContentType);
                    args.DocumentData = legacyPipeline.ExecuteDocumentFunctions(content, args, null).ResultData.Data.GetCurrentTemplateData<byte[]>();
                    success = true;
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.ToString());
                }
            }, callback =>
            {
                var cxmlDoc = args.GetCxml<JalneTroDocumentPart>();
                cxmlDoc.CreateSections();

                var cxmlContacts = args.GetCxml<JalneTroContactsPart>();
                var documentFunctionsOutputXml = new[] { XmlHelper.Serialize(cxmlDoc), XmlHelper.Serialize(cxmlContacts) };

                callback.OnCustomDocumentXmlPartChanged(documentFunctionsOutputXml, args.Commands, args.Settings, !success);
            });
        }

        /// <summary>
        /// Runs the law-settings functions and returns only the DataContainer part read from args.
        /// The error flag is set when the pipeline failed.
        /// </summary>
        private void GetLawSettingsDialogAction(IDocumentFunctionArgs args)
        {
            var success = false;

            // Introduced Asynchronous Callback pattern (see http://stackoverflow.com/posts/14617711/revisions).
            // On client-site (Addin) we must deactivate canceling on session channel (CanBeCanceled="False").
            // This ensures that GC keeps the channel alive until the callback is called.
            // In this case we will experience an asynchronous procedure and because of this no exception
            // is thrown even if we call methods such SetCustomDocumentXml after the session is closed.
            // After the callback ends everything will be cleand-up by the GC.
            ExecuteCallbackAsync("LawSettingsDialogAction", () =>
            {
                try
                {
                    var legacyPipeline = new JalneTro.Core.Repository.ClientSideJalneTroPipeline(repositoryProxy);
                    var content = new ContentContainer(args.DocumentData, legacyPipeline.GetMetaTemplate(args.MetaTemplateId).ContentType);
                    args.DocumentData = legacyPipeline.ExecuteDocumentFunctions(content, args, null).ResultData.Data.GetCurrentTemplateData<byte[]>();
                    success = true;
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.ToString());
                }
            }, callback =>
            {
                var documentFunctionsOutputXml = new[]
                {
                    XmlHelper.Serialize(args.GetCxml<JalneTro.Shared.Document.DataContainer>())
                };

                callback.OnCustomDocumentXmlPartChanged(documentFunctionsOutputXml, args.Commands, args.Settings, !success);
            });
        }

        /// <summary>
        /// Replaces the configuration string of one document function on a Specific-mode template,
        /// then saves the template. A missing template or function returns silently.
        /// SingleOrDefault throws if the template lists the function id more than once.
        /// </summary>
        public void UpdateTemplateConfiguration(TemplateIds templateId, Guid documentFunctionId, string configuration)
        {
            var template = repositoryProxy.GetTemplate(templateId, JalneTro.Shared.Document.Pipeline.CreationMode.Specific);
            if (template == null)
                return;

            var dFunc = template.DocumentFunctions.SingleOrDefault(x => x.DocumentFunctionId == documentFunctionId);
            if (dFunc == null)
                return;

            dFunc.Configuration = configuration;

            repositoryProxy.Save(template);
        }

        /// <summary>
        /// Same flow as GetLabelAction under a different callback name: the pipeline runs on the
        /// document, then the document part and the contacts part go back to the client.
        /// </summary>
        private void GetAddressCoverAction(IDocumentFunctionArgs args)
        {
            var success = false;

            // Introduced Asynchronous Callback pattern (see http://stackoverflow.com/posts/14617711/revisions).
            // On client-site (Addin) we must deactivate canceling on session channel (CanBeCanceled="False").
            // This ensures that GC keeps the channel alive until the callback is called.
            // In this case we will experience an asynchronous procedure and because of this no exception
            // is thrown even if we call methods such SetCustomDocumentXml after the session is closed.
            // After the callback ends everything will be cleand-up by the GC.
            ExecuteCallbackAsync("EditAddressCoverAction", () =>
            {
                try
                {
                    var legacyPipeline = new JalneTro.Core.Repository.ClientSideJalneTroPipeline(repositoryProxy);
                    var content = new ContentContainer(args.DocumentData, legacyPipeline.GetMetaTemplate(args.MetaTemplateId).ContentType);
                    args.DocumentData = legacyPipeline.ExecuteDocumentFunctions(content, args, null).ResultData.Data.GetCurrentTemplateData<byte[]>();
                    success = true;
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.ToString());
                }
            }, callback =>
            {
                var cxmlDoc = args.GetCxml<JalneTroDocumentPart>();
                cxmlDoc.CreateSections();

                var cxmlContacts = args.GetCxml<JalneTroContactsPart>();
                var documentFunctionsOutputXml = new[] { XmlHelper.Serialize(cxmlDoc), XmlHelper.Serialize(cxmlContacts) };

                callback.OnCustomDocumentXmlPartChanged(documentFunctionsOutputXml, args.Commands, args.Settings, !success);
            });
        }

        /// <summary>
        /// Print sends the document part and the print definition part. Unlike the label and
        /// address-cover actions, the language fix-up for a document without an LCID sits inside
        /// the try here, so a failure in it is shown in a message box and the client still receives
        /// a callback.
        /// </summary>
        private void GetPrintAction(IDocumentFunctionArgs args)
        {
            var success = false;

            // Introduced Asynchronous Callback pattern (see http://stackoverflow.com/posts/14617711/revisions).
            // On client-site (Addin) we must deactivate canceling on session channel (CanBeCanceled="False").
            // This ensures that GC keeps the channel alive until the callback is called.
            // In this case we will experience an asynchronous procedure and because of this no exception
            // is thrown even if we call methods such SetCustomDocumentXml after the session is closed.
            // After the callback ends everything will be cleand-up by the GC.
            ExecuteCallbackAsync("Print", () =>
            {
                try
                {

                    var cxml = args.GetCxml<JalneTroDocumentPart>();
                    cxml.CreateSections();
                    if (cxml.LCID == 0)
                    {
                        cxml.LCID = repositoryProxy.GetDefaultDocumentLanguage().LCID;
                        cxml.CreateContent();
                        args.UpdateCxml(cxml);
                    }

                    var legacyPipeline = new JalneTro.Core.Repository.ClientSideJalneTroPipeline(repositoryProxy);
                    var content = new ContentContainer(args.DocumentData, legacyPipeline.GetMetaTemplate(args.MetaTemplateId).ContentType);
                    args.DocumentData = legacyPipeline.ExecuteDocumentFunctions(content, args, null).ResultData.Data.GetCurrentTemplateData<byte[]>();
                    success = true;
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.ToString());
                }
            }, callback =>
            {
                var cxml = args.GetCxml<JalneTroDocumentPart>();
                cxml.CreateSections();
                // The print definition part is read from args after the pipeline has run, so it
                // holds whatever the print functions stored there.
                var printDefinition = args.GetCxml<JalneTro.Core.Print.JalneTroPrintDefinitionPart>();
                var documentFunctionsOutputXml = new[] { XmlHelper.Serialize(cxml), XmlHelper.Serialize(printDefinition) };

                callback.OnCustomDocumentXmlPartChanged(documentFunctionsOutputXml, args.Commands, args.Settings, !success);
            });
        }

        /// <summary>
        /// Sending e-mail uses the generic path: the document part only, with no contacts, theme or
        /// custom properties, and the finalization state left alone.
        /// </summary>
        private void GetSendEmailAction(IDocumentFunctionArgs args)
        {
            ExecuteOnCustomXmlPartChanged(args);
        }

        /// <summary>
        /// Applies the theme functions, then returns the document part together with a
        /// ThemeSwitcher element naming the theme path of the theme now in the document.
        /// </summary>
        private void GetThemeAction(IDocumentFunctionArgs args)
        {
            var success = false;

            // Introduced Asynchronous Callback pattern (see http://stackoverflow.com/posts/14617711/revisions).
            // On client-site (Addin) we must deactivate canceling on session channel (CanBeCanceled="False").
            // This ensures that GC keeps the channel alive until the callback is called.
            // In this case we will experience an asynchronous procedure and because of this no exception
            // is thrown even if we call methods such SetCustomDocumentXml after the session is closed.
            // After the callback ends everything will be cleand-up by the GC.
            ExecuteCallbackAsync("Themes", () =>
            {
                var cxml = args.GetCxml<JalneTroDocumentPart>();
                cxml.CreateSections();
                if (cxml.LCID == 0)
                {
                    cxml.LCID = repositoryProxy.GetDefaultDocumentLanguage().LCID;
                    cxml.CreateContent();
                    args.UpdateCxml(cxml);
                }

                try
                {
                    var legacyPipeline = new JalneTro.Core.Repository.ClientSideJalneTroPipeline(repositoryProxy);
                    var content = new ContentContainer(args.DocumentData, legacyPipeline.GetMetaTemplate(args.MetaTemplateId).ContentType);
                    args.DocumentData = legacyPipeline.ExecuteDocumentFunctions(content, args, null).ResultData.Data.GetCurrentTemplateData<byte[]>();
                    success = true;
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.ToString());
                }
            }, callback =>
            {
                using (var mstream = new MemoryStream())
                {
                    mstream.Write(args.DocumentData, 0, args.DocumentData.Length);
                    mstream.Position = 0;

                    using (var wordDoc = DocumentFormat.OpenXml.Packaging.WordprocessingDocument.Open(mstream, true))
                    {
                        var cxml = args.GetCxml<JalneTroDocumentPart>();
                        cxml.CreateSections();

                        // theme path
                        var themeHandler = new ThemeHandler();
                        // The theme name is read from the document bytes produced by the pipeline,
                        // not from the bytes the caller sent.
                        var themeName = wordDoc.MainDocumentPart.ThemePart.Theme.Name;

                        // Create XDocument with custom information
                        var customInformationDoc = new XDocument(
                            new XElement("ThemeSwitcher",
                                    new XElement("ThemePath", themeHandler.GetThemePath(themeName))
                                )
                            );

                        var documentFunctionsOutputXml = new[] { XmlHelper.Serialize(cxml), customInformationDoc.ToString() };

                        callback.OnCustomDocumentXmlPartChanged(documentFunctionsOutputXml, args.Commands, args.Settings, !success);
                    }
                }
            });
        }

        /// <summary>
        /// Document-parameter changes return the document part. Custom file properties are added
        /// only for SenderType.Outlook senders.
        /// </summary>
        private void GetDocumentParameterAction(IDocumentFunctionArgs args)
        {
            ExecuteOnCustomXmlPartChanged(args, "GetDocumentParameter", 
                updateDocumentPart: true,
                updateThemeData: false,
                updateCustomFileProperties: args.Sender == SenderType.Outlook
            );
        }

        /// <summary>
        /// Profile and signer changes return the document part together with the theme path and the
        /// custom file properties, for every sender type.
        /// </summary>
        private void GetChangeProfileDataAction(IDocumentFunctionArgs args)
        {
            ExecuteOnCustomXmlPartChanged(args, "ChangeProfile",
                updateDocumentPart: true,
                updateThemeData: true,
                updateCustomFileProperties: true
            );
        }

        #endregion

        #region Methods

        /// <summary>
        /// Wraps the document's custom file properties XML in an XDocument. A null document, a
        /// missing part, missing properties or an empty property list all give null.
        /// </summary>
        private static XDocument GetCustomFileProperties(DocumentFormat.OpenXml.Packaging.WordprocessingDocument wordDoc)
        {
            return wordDoc?.CustomFilePropertiesPart?.Properties != null && wordDoc.CustomFilePropertiesPart.Properties.Any()
                ? new XDocument(
                    new[]
                    {
                        XElement.Parse(wordDoc.CustomFilePropertiesPart.Properties.OuterXml)
                    })
                : null;
        }

        /// <summary>
        /// Quotes one command-line argument so that the receiving side's backslash and quote
        /// handling restores the original text. Backslashes are counted and held back until the
        /// next character. Before a quote they are doubled, and one more is added to escape the
        /// quote; before any other character they are written unchanged. Null or empty input
        /// becomes a pair of quotes.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return "\"\"";
            }

            var sb = new StringBuilder("\"");
            var backslashes = 0;
            foreach (var c in value)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }

                // Example: the input a, backslash, quote, b produces quote, a, three backslashes,
                // quote, b, quote. Two of the backslashes stand for the original one, and the
                // third escapes the quote.
                if (c == '"')
                {
                    sb.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    sb.Append('\\', backslashes);
                }

                backslashes = 0;
                sb.Append(c);
            }

            // Trailing backslashes are doubled because the closing quote follows them. Example:
            // dir followed by one backslash becomes quote, dir, two backslashes, quote, which the
            // receiver reads back as dir followed by one backslash.
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }

        #endregion

        /// <summary>
        /// Entry point for document-function commands. It sets the thread culture, then checks the
        /// command list against each known command in a fixed order. Every match starts its own
        /// asynchronous handler, so one request can trigger several callbacks. After that, every
        /// command not in IgnoredForGenericCommandDelegation triggers one more generic callback.
        /// Null args or a null command list return without any callback.
        /// </summary>
        public void CommandDelegate(IDocumentFunctionArgs args)
        {
            if (args?.Commands == null)
            {
                return;
            }

            // A non-zero UI language from the caller is used. 0 falls back to the repository UI
            // language. The culture stays set on this thread after the call.
            if (args.UILanguageId != 0)
            {
                var culture = new System.Globalization.CultureInfo(args.UILanguageId);
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = culture;
            }
            else
            {
                var culture = new System.Globalization.CultureInfo(repositoryProxy.GetUILanguage().LCID);
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = culture;
            }

            Trace.TraceInformation("Command delegate for:");
            args.Commands.ToList().ForEach(t => Trace.TraceInformation("  {0}", t));

            // Some handlers rewrite args.Commands before later checks run: GetDefaultDataAction
            // sets SilentInitialDataCommand, the ChangeProfileDataCommand branch sets
            // 'ProfileData', and GetCobraTemplateAction sets GenerateDocumentCommand. Later checks
            // and the generic loop below see the rewritten list. All started handlers share this
            // one args object.
            if (ContainsCommand(args, DocumentFunctionCommands.ChangeRecipientAddressCommand, "NextRecipientAddressAction", "PreviousRecipientAddressAction"))
            {
                GetAddressAction(args);
            }

            if (ContainsCommand(args, DocumentFunctionCommands.SaveAsMultiLetterCommand))
            {
                SaveAsMultiLetter(args);
            }

            if (ContainsCommand(args, DocumentFunctionCommands.PrintCommand))
            {
                GetPrintAction(args);
            }

            if (ContainsCommand(args, DocumentFunctionCommands.SendEmailCommand))
            {
                GetSendEmailAction(args);
            }

            if (ContainsCommand(args, "Themes"))
            {
                GetThemeAction(args);
            }

            if (ContainsCommand(args, DocumentFunctionCommands.ChangeDocumentParameterCommand))
            {
                GetDocumentParameterAction(args);
            }

            // Either 'ProfileData' or ChangeSignerCommand starts the profile-data handler.
            if (ContainsCommand(args, "ProfileData") || ContainsCommand(args, DocumentFunctionCommands.ChangeSignerCommand))
            {
                GetChangeProfileDataAction(args);
            }

            if (ContainsCommand(args, DocumentFunctionCommands.GetDefaultDataCommand))
            {
                GetDefaultDataAction(args);
            }

            if (ContainsCommand(args, DocumentFunctionCommands.ChangeProfileDataCommand))
            {
                // The command list is replaced by 'ProfileData' before the handler runs, so the
                // handler and every later check see only that command.
                args.Commands = new[]{"ProfileData"};
                GetChangeProfileDataAction(args);
            }

            if (ContainsCommand(args, DocumentFunctionCommands.GenerateDocumentCommand))
            {
                GetCobraTemplateAction(args);
            }

            if (ContainsCommand(args, DocumentFunctionCommands.EditLabelsCommand))
            {
                GetLabelAction(args);
            }

            if (ContainsCommand(args, DocumentFunctionCommands.EditAddressCoverCommand))
            {
                GetAddressCoverAction(args);
            }

            if (ContainsCommand(args, DocumentFunctionCommands.ChangeEMailSignature))
            {
                ChangeEMailSignatureDataAction(args);
            }

            if (ContainsCommand(args, DocumentFunctionCommands.SetDefaultEMailSignature))
            {
                SetDefaultEMailSignatureDataAction();
            }

            if (ContainsCommand(args, DocumentFunctionCommands.EditLawConfigurationCommand))
            {
                GetLawSettingsDialogAction(args);
            }

            if (ContainsCommand(args, DocumentFunctionCommands.Finalize))
            {
                ExecuteOnCustomXmlPartChanged(args, finalizer: true);
            }

            if (ContainsCommand(args, DocumentFunctionCommands.DeFinalize))
            {
                ExecuteOnCustomXmlPartChanged(args, finalizer: false);
            }

            // Even if actually nothing is to be done a callback has to take place to fill the CustomXML etc.
            if (args.Commands.Any())
            {
                // Runs once for each remaining command, so two such commands produce two generic
                // callbacks with the same args.
                foreach (var command in args.Commands)
                {
                    if (DocumentFunctionCommands.IgnoredForGenericCommandDelegation.Contains(command))
                    {
                        continue;
                    }

                    Trace.TraceInformation("Generic Command Delegation for '{0}'.", command);
                    ExecuteOnCustomXmlPartChanged(args);
                }
            }
        }

        // Are ALL commands in the enumeration commands, or is ANY command in the enumeration commands
        private bool ContainsCommand(IDocumentFunctionArgs args, params string[] commands)  // params ~ A variable length list of same type of attributes
        {
            // Are there any command at all
            if ((args == null) || (args.Commands == null) || (!args.Commands.Any()))
            {
                return false;
            }

            // For all the commands
            if ((commands.Any(command => args.Commands.Contains(command))))
            {
                // Any one match is enough. Example: args.Commands {Print} checked against (Themes,
                // Print) returns true. An empty command list returns false for every check.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Prepares args for a brand-new document and runs its initial data. A new document id, the
        /// current document and UI languages from settings, a fresh document part in NewDocument
        /// mode and the default profile are written into args before returning. The pipeline and
        /// the callback with the document and contacts parts then run on the background task.
        /// </summary>
        private void GetDefaultDataAction(IDocumentFunctionArgs args)
        {
            var documentLangId = JalneTroSettingsProvider.Settings.CurrentDocumentLanguageId;

            args.DocumentId = Guid.NewGuid();
            args.DocumentLanguageId = documentLangId;
            args.UILanguageId = JalneTroSettingsProvider.Settings.CurrentUiLanguageId;

                                // Is of type IDocumentFunctionArgs
            args.UpdateCxml(new JalneTroDocumentPart()
            {
                Name = "",
                BindingMode = JalneTro.Shared.Document.JalneTroDocumentModeEnum.NewDocument,
                Id = args.DocumentId,
                TemplateId = args.TemplateId.TemplateId ?? Guid.Empty,
                InternalTemplateId = args.TemplateId.InternalTemplateId ?? Guid.Empty,
                MetaTemplateId = args.MetaTemplateId,
                LCID = documentLangId
            });
  
            // set default profile
            args.Profile.ProfileId = repositoryProxy.DefaultProfileId;

            // Commands are reduced to SilentInitialDataCommand before the task starts, which also
            // changes what the rest of CommandDelegate sees.
            args.Commands = new[] { DocumentFunctionCommands.SilentInitialDataCommand };

            var success = false;

            // Introduced Asynchronous Callback pattern (see http://stackoverflow.com/posts/14617711/revisions).
            // On client-site (Addin) we must deactivate canceling on session channel (CanBeCanceled="False").
            // This ensures that GC keeps the channel alive until the callback is called.
            // In this case we will experience an asynchronous procedure and because of this no exception
            // is thrown even if we call methods such SetCustomDocumentXml after the session is closed.
            // After the callback ends everything will be cleand-up by the GC.
            ExecuteCallbackAsync("GetDefaultData", () =>
            {
                try
                {
                    // The part was just written with the LCID from settings. If that setting is 0,
                    // the repository's default document language is used here instead.
                    var cxml = args.GetCxml<JalneTroDocumentPart>();
                    cxml.CreateSections();
                    if (cxml.LCID == 0)
                    {
                        cxml.LCID = repositoryProxy.GetDefaultDocumentLanguage().LCID;
                        cxml.CreateContent();
                        args.UpdateCxml(cxml);
                    }

                    var legacyPipeline = new JalneTro.Core.Repository.ClientSideJalneTroPipeline(repositoryProxy);
                    var content = new ContentContainer(args.DocumentData, legacyPipeline.GetMetaTemplate(args.MetaTemplateId).ContentType);
                    args.DocumentData = legacyPipeline.ExecuteDocumentFunctions(content, args, null).ResultData.Data.GetCurrentTemplateData<byte[]>();
                    success = true;
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.ToString());
                }
            }, callback =>
            {
                var cxmlDoc = args.GetCxml<JalneTroDocumentPart>();
                cxmlDoc.CreateSections();

                var cxmlContacts = args.GetCxml<JalneTroContactsPart>();
                var documentFunctionsOutputXml = new[] { XmlHelper.Serialize(cxmlDoc), XmlHelper.Serialize(cxmlContacts) };

                callback.OnCustomDocumentXmlPartChanged(documentFunctionsOutputXml, args.Commands, args.Settings, !success);
            });
        }

        /// <summary>
        /// Asks the repository to update the mail signature, then reports a fixed, empty result to
        /// the client: no XML parts, the SetDefaultEMailSignature command, no settings and no error
        /// flag. An exception during the update skips the callback.
        /// </summary>
        private void SetDefaultEMailSignatureDataAction()
        {
            ExecuteCallbackAsync(nameof(SetDefaultEMailSignatureDataAction), () =>
            {
                repositoryProxy.UpdateMailSignature();
            }, callback =>
            {
                // This action does not do anything in the Word, therefor empty parameters
                callback.OnCustomDocumentXmlPartChanged(Array.Empty<string>(), new[] { DocumentFunctionCommands.SetDefaultEMailSignature }, null, false);
            });
        }

        /// <summary>
        /// All the work happens in the callback, so nothing runs unless the channel is still open.
        /// It reads these settings from args: 'showCampaign' (default true), 'preferredCampaign'
        /// (default Guid.Empty), 'orgId', 'domains' (default '*') and 'newMail' (default true). It
        /// saves the stored e-mail language and preferred campaign, distributes templates, and
        /// reports a built signature as a JalneTroEmailSignaturePart. Without a result, the client
        /// callback is not called.
        /// </summary>
        private void ChangeEMailSignatureDataAction(IDocumentFunctionArgs args)
        {
            ExecuteCallbackAsync(nameof(ChangeEMailSignatureDataAction), () =>
            {
            }, callback =>
            {
                var localeId = args.DocumentLanguageId; // this must be editor language - because of missing templates
                // GetSettingValues parses strings, so 'showCampaign' must be a value
                // Convert.ChangeType accepts for bool, such as 'True' or 'false'. Anything else
                // throws outside the try below, ExecuteCallbackAsync catches it, and the client
                // receives nothing.
                var couldUsePreferred = GetSettingValues<bool>(args.Settings, "showCampaign", true);
                var preferredCampaign = GetSettingValues(args.Settings, "preferredCampaign", Guid.Empty);

                // The e-mail language is always stored. A preferred campaign is stored only when
                // campaigns are allowed and one was given.
                JalneTroSettingsProvider.Settings.CurrentEmailLanguageId = localeId;
                if (couldUsePreferred && preferredCampaign != Guid.Empty)
                {
                    JalneTroSettingsProvider.Settings.PreferredEmailCampaignId = preferredCampaign;
                }
                JalneTroSettingsProvider.SaveSettings();

                // The profileservice is not initialised through the CurrentOutlookProfile - here the default profile is used as a fallback. - that is wrong
                args.Profile.OrganizationId = GetSettingValues(args.Settings, "orgId", Guid.Empty);

                // Distribute the Templates for Organisation of Addin-User because maybe we have no email-templates yet and WOML font
                repositoryProxy.DistributeTemplates(JalneTro.DocumentEngine.Documents.Outlook.OutlookThemeTemplate.ID, args.Profile.ProfileId);

                // When campaigns are allowed but none was given, the previously stored preferred
                // campaign is used for this build.
                if (couldUsePreferred && preferredCampaign == Guid.Empty)
                {
                    preferredCampaign = JalneTroSettingsProvider.Settings.PreferredEmailCampaignId;
                }

                Trace.TraceInformation($"ChangeEMailSignature: Try signature change for  orgId '{ args.Profile.OrganizationId}' and lcid '{localeId}'.");
                try
                {
                    // suppressCampaign is the inverse of 'showCampaign', so turning campaigns off
                    // also tells the distributor to leave them out.
                    var result = JalneTro.Core.Classes.OutlookSignatureDistributor.BuildAndPublishFor(repositoryProxy, localeId, args.Profile,
                            GetSettingValues(args.Settings, "domains", "*"),
                            GetSettingValues(args.Settings, "newMail", true), preferredCampaign,
                            suppressCampaign: !couldUsePreferred
                        );

                    if (result != null)
                    {
                        Trace.TraceInformation($"Signature change - extract result for TemplateId '{result.InternalTemplateId}' (named '{result.Name}')");
                        var documentFunctionsOutputXml = new[]
                        {
                            XmlHelper.Serialize(new Shared.Document.JalneTroEmailSignaturePart()
                            {
                                SignatureName = result.Name,
                                TemplateId = result.InternalTemplateId
                            })
                        };
                        callback.OnCustomDocumentXmlPartChanged(documentFunctionsOutputXml, new[] { DocumentFunctionCommands.ChangeEMailSignature }, null, false);
                    }
                    else
                    {
                        Trace.TraceWarning("ChangeEMailSignature invoked, but no signature found.");
                    }
                }
                catch (Exception e)
                {
                    Trace.TraceError("Couldn't create or extract Signature. Error: {0} \r\n {1}", e.ToMessageStack(), e.ToFullStackTrace());
                }
            });
        }

        /// <summary>
        /// Reads a setting as T, or returns defaultVal when settings is null or lacks the key. Guid
        /// goes through new Guid because Convert.ChangeType cannot produce a Guid from a string.
        /// Other types use Convert.ChangeType with the current thread culture. Malformed text
        /// throws. Example: 'newMail' set to 'False' gives false; a missing 'domains' gives '*'.
        /// </summary>
        private static T GetSettingValues<T>(IDictionary<string, string> settings, string name, T defaultVal = default(T))
        {
            var retVal = defaultVal;
            if ((settings != null) && settings.ContainsKey(name))
            {
                if (typeof(T) == typeof(Guid))
                {
                    retVal = (T)((object)new Guid(settings[name]));
                }
                else
                {
                    retVal = (T)Convert.ChangeType(settings[name], typeof(T));
                }
            }

            return retVal;
        }

        /// <summary>
        /// Runs the document functions once with only RetrieveDocumentProtectionSettings. It
        /// replaces args.Commands, and replaces args.DocumentData with the pipeline output, so
        /// GetDocumentBasicData's later context pass runs on that output.
        /// </summary>
        private IDictionary<string, string> RetrieveDocumentProtection(IDocumentFunctionArgs args)
        {
            args.Commands = new[] { DocumentFunctionCommands.RetrieveDocumentProtectionSettings };
            var repPipe = new JalneTro.Core.Repository.ClientSideJalneTroPipeline(repositoryProxy);
            var content = new ContentContainer(args.DocumentData, repPipe.GetMetaTemplate(args.MetaTemplateId).ContentType);
            args.DocumentData = repPipe.ExecuteDocumentFunctions(content, args, null).ResultData.Data.GetCurrentTemplateData<byte[]>(true);
            return args.Settings; // protection settings are stored in args.Settings["protection"]
        }

        /// <summary>
        /// Re-runs the pipeline with only DocumentContextCommand and returns the 'DocumentContext'
        /// setting it leaves in args.Settings. It returns null when there are no settings or no
        /// such key. args.Commands stays replaced afterwards.
        /// </summary>
        private string RetrieveDocumentContext(IDocumentFunctionArgs args)
        {
            Trace.TraceInformation($"DocumentContext is needed (XPathNodes + IsFileSaved)  - re-run through the pipeline for TemplateId '{args.TemplateId}'");

            args.Commands = new[] { DocumentFunctionCommands.DocumentContextCommand };
            (new JalneTro.Core.Repository.ClientSideJalneTroPipeline(repositoryProxy)).ExecuteDocumentFunctions(args); // args.DocumentData would be overwitten without addtional wordDocContainer
            
            if ((args.Settings == null) || (!args.Settings.ContainsKey("DocumentContext")))
            {
                return null;
            }

            return args.Settings["DocumentContext"];
        }
        /// <summary>
        /// Starts document generation with the repository's default profile and with
        /// GenerateDocumentCommand as the only command, replacing whatever profile and commands the
        /// caller sent.
        /// </summary>
        private void GetCobraTemplateAction(IDocumentFunctionArgs args)
        {
            args.Profile = new JalneTro.Shared.DocumentFunction.Profile(repositoryProxy.DefaultProfileId);
            args.Commands = new[] { DocumentFunctionCommands.GenerateDocumentCommand };
            ExecuteOnGenerateDocument(args);
        }

        /// <summary>
        /// Maps the DocumentFunction nodes returned by the tree to module metadata through
        /// moduleRegister. Nodes whose id names no registered module are left out, and an id that
        /// is not a Guid throws.
        /// </summary>
        private List<DocumentFunctionMetaData> GetDocumentFunctionsMetaDataFromTemplateTree(TemplateTree templateTree)
        {
            var docFuncs = templateTree.All<JalneTro.DocumentEngine.Pipeline.TemplatePipeline.DocumentFunction>(true);
            Trace.TraceInformation($"JalneTroClientService::Response::GetAssignedTemplateDocumentFunctions ({docFuncs.Count()})");

            return docFuncs
                .Select(x =>
                {
                    var docFuncModule = moduleRegister.GetDocumentFunctionModule(Guid.Parse(x.Id));

                    if (docFuncModule == null)
                        return null;

                    return DocumentFunctionMetaData.FromModule(docFuncModule);
                })
                .Where(x => x != null).ToList();
        }

        /// <summary>
        /// Returns the first current campaign template for the sender type and language, or null
        /// when there is none.
        /// </summary>
        public JalneTro.Core.JalneTroService.Template GetCurrentCampaignTemplate(SenderType application, int lcid)
        {
            return repositoryProxy.GetCurrentCampaignTemplates(application, lcid).FirstOrDefault();
        }

        public byte[] GetTemplateData(Guid id, BlobTypeEnum blobType)
        {
            return repositoryProxy.GetTemplateData(id, blobType);
        }

        /// <summary>
        /// True when the repository returns at least one current campaign template for the profile,
        /// sender type and language.
        /// </summary>
        public bool IsCampaignAvailable(Guid profileId, SenderType application, int lcid)
        {
            return repositoryProxy.GetCurrentCampaignTemplates(application, lcid, profileId).Any();
        }

        /// <summary>
        /// Works out which color modes the template's Themes module can serve for a profile.
        /// Without a profile id, or when the profile is not found, the answer is None. Otherwise a
        /// chain for the template is built with InitialDataCommand and the Themes function step is
        /// found by id. Black-and-white, grayscale and color are each added when
        /// FindApplicableThemeConfig finds a config for the profile's organization unit.
        /// </summary>
        public DocumentColorMode GetAvailableColorModes(TemplateIds templateId, Guid? profileId, JalneTro.Shared.Document.Pipeline.CreationMode mode)
        {
            var modes = DocumentColorMode.None;
            var profile = profileId.HasValue ? repositoryProxy.GetProfile(profileId.Value) : null;

            if (profile != null)
            {
                var repPipe = new JalneTro.Core.Repository.ClientSideJalneTroPipeline(repositoryProxy);
                var templateTree = repPipe.CreateTreeFromTemplate(templateId, mode, PipelineVersion.V2);

                // Both ids are lower-cased before comparison, so a stored id with upper-case hex
                // digits still matches the Themes module id.
                var themesModuleStep = repPipe.CreateChain(templateTree, null, 0, 0, null, true, commands: DocumentFunctionCommands.InitialDataCommand)
                    .Steps.OfType<JalneTro.DocumentEngine.Pipeline.TemplatePipeline.DocumentFunctionStep>()
                    .FirstOrDefault(dfs => dfs.DocumentFunction.Id.ToLower() == KnownDocumentFunctions.ThemesModuleId.ToString().ToLower());
                if (themesModuleStep != null && themesModuleStep.Configuration != null)
                {
                    var configDoc = XDocument.Parse(themesModuleStep.Configuration);

                    // Modes are flags combined with |=. Example: configs found for BlackWhite and
                    // Color but not for GrayScale give BlackWhite | Color. A missing step or
                    // configuration leaves None.
                    foreach (var checkMode in new[] { DocumentColorMode.BlackWhite, DocumentColorMode.GrayScale, DocumentColorMode.Color })
                    {
                        if (Themes.ThemesModule.FindApplicableThemeConfig(configDoc, profile.OrganizationUnitId, repositoryProxy, checkMode) != null)
                        {
                            modes |= checkMode;
                        }
                    }
                }
            }

            return modes;
        }

        /// <summary>
        /// Searches users and groups through the organization web service only while the repository
        /// is online. Offline, the result is an empty array and no search is made.
        /// </summary>
        public IEnumerable<SecurityAccount> FindJalneTroUserOrGroups(string searchTerm, int maxCount, bool includeUsers, bool includeGroups)
        {
            if (repositoryProxy.IsOnline)
            {
                return JalneTroPeoplePickerViewModel.SearchViaOrganizationWebServiceClient(searchTerm, maxCount, includeUsers, includeGroups);
            }
            return new SecurityAccount[] { };
        }

        public bool IsOnline()
        {
            return repositoryProxy.IsOnline;
        }

        public bool IsOnPremises()
        {
            return ConnectivityManager.IsOnPremises();
        }

        /// <summary>
        /// Loads the snippet container. Unless the caller asks for designer snippets or the
        /// repository is in template admin mode, it removes the Designer hierarchy before
        /// returning.
        /// </summary>
        public JalneTro.Shared.Repository.SnippetContainer<SnippetData, Snippet, SnippetGroup> GetAllSnippets(bool alwaysIncludeDesignerSnippets)
        {
            var result = repositoryProxy.GetSnippetContainer(true);

            // in case of adoof/global editing - we can use the designer-Snippets
            if (!alwaysIncludeDesignerSnippets && !repositoryProxy.TemplateAdminMode)
            {
                // The Designer root is looked up by the name of SnippetUsage.Designer as text.
                var root = result.GetRoot(JalneTro.Shared.Enum.SnippetUsage.Designer.ToString());
                result.RemoveHierarchy(root);
            }

            return result;
        }

        public byte[] GetSnippetData(Guid id)
        {
            return repositoryProxy.LoadSnippetData(id);
        }

        public void SaveSnippets(params Snippet[] snippets)
        {
            repositoryProxy.Save(snippets);
        }

        public void SaveSnippetGroups(params SnippetGroup[] groups)
        {
            repositoryProxy.Save(groups);
        }

        public User GetUser()
        {
            return repositoryProxy.CurrentUser;
        }

        public void SaveSnippetData(Guid id, SnippetType type, int lcid, byte[] data, string contentType, string encoding)
        {
            repositoryProxy.SaveSnippetData(id, type, lcid, data, contentType, encoding);
        }

        public void ClearSnippetData(Guid id)
        {
            repositoryProxy.ClearSnippetData(id);
        }

        public void DeleteSnippets(Guid[] ids)
        {
            repositoryProxy.DeleteSnippets(ids);
        }

        public void DeleteSnippetGroups(Guid[] ids)
        {
            repositoryProxy.DeleteSnippetGroups(ids);
        }

        public void SetSnippetFavorite(Guid snippetId, bool isFavorite)
        {
            repositoryProxy.SetSnippetFavorite(snippetId, isFavorite);
        }
    }
}
