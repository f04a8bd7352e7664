/*
 * Builds template trees from a template repository and turns them into executable creation chains
 * of document functions. Subclasses supply the repository side: template loading, template
 * content, disabled meta templates and document function activation. CreateTreeFromTemplate first
 * walks every dependency through GenerateTemplateGraph, AddNodeToGraph and AddEdgeToGraph to
 * reject cycles, then GetTemplate recursively builds Template nodes carrying document functions, a
 * merged base template and sub templates. CreateChain checks languages, prunes unavailable
 * document functions, hands the tree to ChainBuilder and, for legacy meta templates, reorders and
 * appends legacy steps. ExecuteDocumentFunctions reads creation mode and pipeline version back
 * from a document's custom XML part, rebuilds tree and chain, and runs them.
 */
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Documents.Outlook;
using JalneTro.DocumentEngine.Helpers;
using JalneTro.DocumentEngine.Pipeline.Infrastructure;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared;
using JalneTro.Shared.Connect;
using JalneTro.Shared.Document;
using JalneTro.Shared.Document.Pipeline;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.DocumentFunction.BuiltIn;
using JalneTro.Shared.NetStandard.Collections.Extensions;
using JalneTro.Shared.NetStandard.Infrastructure;
using JalneTro.Shared.Repository;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using static JalneTro.DocumentEngine.Pipeline.TemplatePipeline.FluentExtensions;
using IMetaTemplate = JalneTro.DocumentEngine.Pipeline.TemplatePipeline.IMetaTemplate;
using DocumentFunction = JalneTro.DocumentEngine.Pipeline.TemplatePipeline.DocumentFunction;
using Configuration = JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Configuration;
using Profile = JalneTro.Shared.DocumentFunction.Profile;

namespace JalneTro.DocumentEngine.PipelineComponents
{
    /// <summary>
    /// Implements ITemplateChainDependencyLoader; CreateChain passes this instance into
    /// ChainBuildingContext so chain building can call back into GetConfiguration,
    /// GetDefaultConfiguration and GetDocumentFunction.
    /// </summary>
    public abstract class JalneTroPipelineHelper : ITemplateChainDependencyLoader
    {
        /// <summary>
        /// Materialized array of every module handed to the constructor; lookups by id search it
        /// linearly each time.
        /// </summary>
        private readonly IEnumerable<IFunctionModule> _availableModules;

        /// <summary>
        /// Only modules flagged IsGlobal that also implement the preprocessor interface, sorted by
        /// ascending Priority; PreprocessConfiguration applies them in exactly this order.
        /// </summary>
        private readonly IDocumentFunctionConfigurationPreprocessor[] _globalFunctions;

        /// <summary>
        /// Each helper instance owns its own directory; GetMetaTemplate resolves every meta
        /// template id through it.
        /// </summary>
        private readonly MetaTemplateDirectory _metaTemplateDirectory = new JalneTro.DocumentEngine.Documents.MetaTemplateDirectory();

        /// <summary>
        /// Key for raw document bytes stored on a Template by CreateTreeFromExternalData;
        /// GetTemplateData's content callback and CreateChain read this key and prefer it over
        /// repository content.
        /// </summary>
        public const string ExternalDataPropertyKey = "ExternalData";
        /// <summary>
        /// Key under which GetTemplate stores the template's published id; CreateChain and
        /// GetDocumentFunctionArgs read it from the tree root.
        /// </summary>
        public const string PublishedTemplateIdPropertyKey = "TemplateId";
        /// <summary>
        /// Stored by GetTemplate only when the loaded template has a DocumentStaleDate value.
        /// </summary>
        public const string DocumentStaleDatePropertyKey = "DocumentStaleDate";
        /// <summary>
        /// Stored together with the stale date, never on its own.
        /// </summary>
        public const string DocumentStaleInformationPropertyKey = "DocumentStaleInformation";

        /// <summary>
        /// The sequence is enumerated once here, so a lazy or one-shot enumerable is not
        /// re-evaluated by later lookups.
        /// </summary>
        public JalneTroPipelineHelper(IEnumerable<IFunctionModule> availableModules)
        {
            // Both fields below are built from this single array.
            var modules = availableModules.ToArray();
            this._availableModules = modules;
            this._globalFunctions = modules
                .Where(f => f.IsGlobal).OrderBy(x => x.Priority)
                .OfType<IDocumentFunctionConfigurationPreprocessor>()
                .ToArray();
        }

        /// <summary>
        /// Repository-specific; implemented by the subclass.
        /// </summary>
        public abstract string GetMetaTemplateIdFor(Guid internalTemplateId);

        /// <summary>
        /// Loads the content of the template from the template repository.
        /// </summary>
        /// <param name="id">The id of the template.</param>
        /// <returns>Content of the template.</returns>
        public abstract byte[] LoadTemplateContent(string id);

        /// <summary>
        /// Checked by GetMetaTemplate before any lookup; returning true makes every use of that
        /// meta template throw.
        /// </summary>
        public abstract bool IsMetaTemplateDisabled(Guid id);
        /// <summary>
        /// Consulted by ValidateDfs to drop document functions from a tree and by
        /// PreprocessConfiguration to skip global preprocessors.
        /// </summary>
        public abstract bool IsDfActive(string dfId);

        /// <summary>
        /// Callers treat a null result as an unknown template; LoadTemplateWithModeFallback relies
        /// on that null to retry in published mode.
        /// </summary>
        public abstract ITemplate LoadTemplate(TemplateIds templateId, CreationMode mode);

        /// <summary>
        /// Builds the TemplateData for a tree node once and caches it on the node, so later calls
        /// for the same Template object return the same instance.
        /// </summary>
        public TemplateData GetTemplateData(Template template)
        {
            // Cache hit: the value stored by an earlier call is returned unchanged.
            if (template.HasValue<TemplateData>())
                return template.GetValue<TemplateData>();
            var metaTemplate = GetMetatemplate(template);

            // Guid.Parse throws FormatException if the node's MetaTemplateId is not a Guid string.
            var metaTemplateConfig = TemplateHelper.GetMetaTemplateConfigurationForTemplate(Guid.Parse(template.MetaTemplateId), template.MetaTemplateConfiguration);
            // Content is supplied through a callback; when it runs it prefers bytes stored under
            // ExternalDataPropertyKey and otherwise loads the repository content by template.Id,
            // wrapping either in the meta template's content type.
            var data = new TemplateData(metaTemplate, metaTemplateConfig, template.Id, id => { var content = template.HasValue(ExternalDataPropertyKey) ? template.GetValue<byte[]>(ExternalDataPropertyKey) : LoadTemplateContent(template.Id); return new ContentContainer(content, metaTemplate.ContentType); });
            // Caching here lets AttachSubDocuments and AddNodeToGraph reuse the data instead of
            // building it again.
            template.StoreValue<TemplateData>(data);
            return data;
        }

        /// <summary>
        /// Parses the node's MetaTemplateId string and delegates to GetMetaTemplate, inheriting its
        /// disabled check and null result.
        /// </summary>
        private IMetaTemplate GetMetatemplate(Template template)
        {
            return GetMetaTemplate(Guid.Parse(template.MetaTemplateId));
        }

        /// <summary>
        /// Returns null for an id unknown to the directory, but throws for a disabled id or for an
        /// entry that does not implement the pipeline IMetaTemplate.
        /// </summary>
        public IMetaTemplate GetMetaTemplate(Guid metaTemplateId)
        {
            // The disabled check runs before the directory lookup, so a disabled id throws even
            // when the directory does not know it.
            if (IsMetaTemplateDisabled(metaTemplateId))
            {
                throw new NotSupportedException($"The MetaTemplate with Id '{metaTemplateId}' was manually disabled via MetaTemplatePolicy.");
            }

            var mt = _metaTemplateDirectory.Get(metaTemplateId);

            if (mt == null)
            {
                return null;
            }

            // A directory entry of another type throws instead of returning null, so null always
            // means the id was not found.
            return mt as IMetaTemplate ?? throw new NotSupportedException("Something went horribly wrong. Encountered a metatemplate that is not an instance of the (new) IMetaTemplate");
        }

        /// <summary>
        /// The DocumentFunction node's string Id must be a Guid; it is parsed by the private
        /// overload below.
        /// </summary>
        public IDocumentFunction GetDocumentFunction(DocumentFunction df)
        {
            return GetDocumentFunction(df.Id);
        }

        /// <summary>
        /// Finds the module whose Id equals dfId; SingleOrDefault throws InvalidOperationException
        /// if two modules share that id.
        /// </summary>
        private IDocumentFunctionModule GetDocumentFunctionModule(Guid dfId)
        {
            var docFuncModule = (from d in this._availableModules.OfType<IDocumentFunctionModule>()
                                 where ((IFunctionModule)d).Id == dfId
                                 select d).SingleOrDefault();

            // A missing module is replaced by an UnknownDocumentFunctionModule carrying the
            // requested id, so callers always receive a non-null module.
            if (docFuncModule == null)
            {
                var unknownModule = new UnknownDocumentFunctionModule();
                unknownModule.SetId(dfId);
                docFuncModule = unknownModule;
            }

            return docFuncModule;
        }

        /// <summary>
        /// Direct cast: a module that does not implement IDocumentFunction raises
        /// InvalidCastException here.
        /// </summary>
        private IDocumentFunction GetDocumentFunction(string dfId)
        {
            return (IDocumentFunction)GetDocumentFunctionModule(Guid.Parse(dfId));
        }

        /// <summary>
        /// Takes both language ids from the IDocumentFunctionArgs service that CreateChain
        /// registers on the ChainBuildingContext.
        /// </summary>
        public string GetConfiguration(Configuration config, ChainBuildingContext context)
        {
            var documentFunctionArgs = context.GetService<IDocumentFunctionArgs>();
            int documentLcid = documentFunctionArgs.DocumentLanguageId;
            int uiLanguageId = documentFunctionArgs.UILanguageId;

            return GetConfiguration(config, documentLcid, uiLanguageId);
        }

        /// <summary>
        /// The Configuration node carries the attached document function stored by TrackConfig; its
        /// configuration string may be null, in which case PreprocessConfiguration falls back to
        /// the module's global or default configuration.
        /// </summary>
        public virtual string GetConfiguration(Configuration config, int documentLanguageId, int uILanguageId)
        {
            var attachedDF = config.GetValue<IAttachedDocumentFunction>();
            var dfm = GetDocumentFunctionModule(attachedDF.DocumentFunctionId);

            var preprocessedConfig = PreprocessConfiguration(dfm, attachedDF.Configuration, documentLanguageId, uILanguageId);

            return preprocessedConfig;
        }

        /// <summary>
        /// Unlike GetDocumentFunctionModule there is no placeholder: Single throws if no module, or
        /// more than one, matches df.Id.
        /// </summary>
        public string GetDefaultConfiguration(DocumentFunction df, ChainBuildingContext context)
        {
            // Compares Guid.ToString() with df.Id; GetTemplate builds that Id with the same
            // ToString call, so both sides use the same format.
            var dfm = (from d in _availableModules.OfType<IDocumentFunctionModule>()
                           where d.Id.ToString() == df.Id
                           select d).Single();

            var documentFunctionArgs = context.GetService<IDocumentFunctionArgs>();

            // The global configuration wins over the default one; the result still passes through
            // every active global preprocessor.
            return PreprocessConfiguration(
                dfm, 
                dfm.GlobalConfiguration ?? dfm.DefaultConfiguration,
                documentFunctionArgs.DocumentLanguageId, 
                documentFunctionArgs.UILanguageId);
        }

        /// <summary>
        /// Returns a tree whose root is the template resolved with the published-mode fallback and
        /// whose mode is stored on the tree.
        /// </summary>
        public TemplateTree CreateTreeFromTemplate(TemplateIds templateId, CreationMode mode, PipelineVersion pipelineVersion)
        {
            // First, we make sure that we generate a graph with no cycles.
            var graph = this.GenerateTemplateGraph(templateId, mode, pipelineVersion);
            
            // GetTemplate recurses through base templates and sub templates without tracking
            // visited ids, so building the tree is only started once the graph is known to be
            // acyclic.
            if (graph.IsAcyclic())
            {
                // The root must be loadable; GenerateTemplateGraph dereferences the loaded
                // template, and TryCreateTreeFromTemplate checks this beforehand.
                var root = GetTemplate(templateId, mode, pipelineVersion);
                var templateTree = new TemplateTree(pipelineVersion, root);
                // Stored on the tree so later consumers can read the creation mode it was built
                // with.
                templateTree.StoreValue<CreationMode>(mode);
                return templateTree; 
            }
            else
            {
                throw new NotSupportedException("Cyclic template dependencies detected.");
            }
        }

        /// <summary>
        /// Loads the root with the same fallback CreateTreeFromTemplate uses; only when it exists
        /// is the full tree built, which loads the root again.
        /// </summary>
        public bool TryCreateTreeFromTemplate(TemplateIds templateId, CreationMode mode, PipelineVersion pipelineVersion, out TemplateTree templateTree)
        {
            if (LoadTemplateWithModeFallback(templateId, mode) == null)
            {
                templateTree = null;
                return false;
            }

            templateTree = CreateTreeFromTemplate(templateId, mode, pipelineVersion);
            return true;
        }

        /// <summary>
        /// Builds the template without the cycle check done by CreateTreeFromTemplate and attaches
        /// the given bytes to the root only.
        /// </summary>
        public TemplateTree CreateTreeFromExternalData(byte[] externalData, TemplateIds id, PipelineVersion pipelineVersion, CreationMode mode)
        {
            var template = this.GetTemplate(id, mode, pipelineVersion);
            // Stored after GetTemplate has run, so content reads performed during GetTemplate
            // itself do not see these bytes.
            template.StoreValue(ExternalDataPropertyKey, externalData);
            return new TemplateTree(pipelineVersion, template);
        }

        /// <summary>
        /// Recursively turns a repository template into a Template node; returns null, after
        /// tracing, when the template is unknown even after the published fallback.
        /// </summary>
        private Template GetTemplate(TemplateIds templateId, CreationMode mode, PipelineVersion pipelineVersion)
        {
            var template = LoadTemplateWithModeFallback(templateId, mode);

            if (template == null)
            {
                Trace.TraceInformation($"Couldn't load Template with Id '{templateId}' - the template is unknown in the current repository.");
                return null;
            }

            // Document functions with IsActive null count as active; the active ones are sorted by
            // Sort and each receives a Configuration that tracks its attached entry for
            // GetConfiguration.
            var result = Template.Create(template.Id.ToString(), template.MetaTemplateId.ToString(), template.Configuration)

                // first we create our document functions...
                .WithDocumentFunctions(template.TemplateDocumentFunctions.Where(tdf => tdf.IsActive ?? true)
                .OrderBy(tdf => tdf.Sort)
                .Select(tdf => new DocumentFunction(tdf.DocumentFunctionId.ToString(), tdf.Sort).WithConfigurations(TrackConfig(tdf)))
                .ToArray());

            //mode for dependencies must be a published template
            var subDocumentTreeCreationMode = CreationModeEx.GetModeForDependencies(mode);

            // Guid.Empty means no base template; otherwise the base is built recursively and
            // merged into this node.
            if (template.BaseTemplateId != Guid.Empty)
            {
                result.WithMergedTemplates(GetTemplate(TemplateIds.Published(template.BaseTemplateId), subDocumentTreeCreationMode, pipelineVersion));
            }

            // GetTemplateData builds and caches the node's data here, because the V1 path reads
            // sub document sections from the template content.
            this.AttachSubDocuments(result, template, this.GetTemplateData(result), subDocumentTreeCreationMode, pipelineVersion);

            // Ids of entries marked inactive; ToSet collapses duplicates.
            var dfsToPurge = template.TemplateDocumentFunctions.Where(tdf => !(tdf.IsActive ?? true)).Select(s => s.DocumentFunctionId.ToString()).ToSet();
            // Every DocumentFunction child of result whose id matches one of those inactive ids is
            // removed.
            if (dfsToPurge.Count > 0)
            {
                result.RemoveChildren<DocumentFunction>(x => dfsToPurge.Contains(x.Id));
            }

            result.StoreValue(PublishedTemplateIdPropertyKey, template.TemplateId);
            // Stale information is stored only alongside a stale date, so nodes without a date
            // carry neither key.
            if (template.DocumentStaleDate.HasValue)
            {
                result.StoreValue(DocumentStaleDatePropertyKey, template.DocumentStaleDate);
                result.StoreValue(DocumentStaleInformationPropertyKey, template.DocumentStaleInformation);
            }

            return result;
        }

        /// <summary>
        /// V1 reads sub documents from a custom XML part inside the template content; V2 reads them
        /// from the repository's TemplateRelations; any other version throws.
        /// </summary>
        private void AttachSubDocuments(Template result, ITemplate template, TemplateData templateData, CreationMode mode, PipelineVersion pipelineVersion)
        {
            if (pipelineVersion == PipelineVersion.V1)
            {
                // attach subdocuments.
                JalneTroDocumentSubDocumentPart subDocumentPart = null;
                // Any exception while reading the content or the part is swallowed, leaving
                // subDocumentPart null so the template gets no sub documents.
                try
                {
                    subDocumentPart = templateData.Data.GetCurrentTemplateData<ICustomXmlStore>(false)?.GetCustomXmlPart<JalneTroDocumentSubDocumentPart>();
                }
                catch { }

                if (subDocumentPart != null)
                {
                    // Only visible sections are attached, each loaded as a published template with
                    // sort value 0.
                    foreach (var section in subDocumentPart.Sections.Where(s => s.IsVisible))
                    {
                        result.WithSubTemplates(new SubTemplate(section.Id.ToString(), this.GetTemplate(TemplateIds.Published(section.Id), mode, pipelineVersion), 0));
                    }
                }
            }
            else if (pipelineVersion == PipelineVersion.V2)
            {
                // attach new sub templates
                foreach (var subTemplate in template.TemplateRelations.Where(t => t.IsActive).OrderBy(t => t.Sort))
                {
                    // A blank or whitespace condition forces SubTemplateConditionType.None
                    // whatever type the relation declares.
                    var conditionType = string.IsNullOrWhiteSpace(subTemplate.Condition) ? SubTemplateConditionType.None : subTemplate.ConditionType;
                    result.WithSubTemplates(new JalneTro.DocumentEngine.Pipeline.TemplatePipeline.SubTemplate(subTemplate.TargetTemplateId.ToString(), this.GetTemplate(TemplateIds.Published(subTemplate.TargetTemplateId), mode, pipelineVersion), subTemplate.Sort, subTemplate.RelationType, subTemplate.Condition, conditionType));
                }
            }
            else
            {
                // Reached for any version other than V1 and V2.
                throw new NotSupportedException($"{nameof(JalneTroPipelineHelper)}.{nameof(AttachSubDocuments)}: Pipeline version {pipelineVersion} is unknown.");
            }
        }

        /// <summary>
        /// The configuration is keyed by the attached entry's own Id and keeps the entry itself,
        /// which GetConfiguration later retrieves to find the module and configuration string.
        /// </summary>
        private Configuration TrackConfig(IAttachedDocumentFunction tdf)
        {
            var config = new Configuration(tdf.Id.ToString());
            config.StoreValue<IAttachedDocumentFunction>(tdf);
            return config;
        }

        /// <summary>
        /// Runs a configuration string through every active global preprocessor that accepts the
        /// target module, each output feeding the next.
        /// </summary>
        public string PreprocessConfiguration(JalneTro.Shared.DocumentFunction.IDocumentFunctionModule targetFunction, string config, int documentLcid, int uiLanguageId)
        {
            using (PerformanceStatistics.MeasureTime("Chain", $"factory.PreprocessConfiguration for {targetFunction.Id}"))
            {
                // A null configuration falls back to the target's global configuration, then to
                // its default.
                if (config == null)
                {
                    config = targetFunction.GlobalConfiguration ?? targetFunction.DefaultConfiguration;
                }

                // With nothing to preprocess, null is returned and no global preprocessor runs.
                if (config == null)
                {
                    return null;
                }

                // Applied in ascending Priority order; for preprocessors A (priority 1) and B
                // (priority 2) the result is B(A(config)).
                foreach (var globalDocFunction in this._globalFunctions)
                {
                    if (IsDfActive(globalDocFunction.Id.ToString()))
                    {
                        if (globalDocFunction.CanPreprocess(targetFunction.Id))
                        {
                            // The preprocessor's own settings come from its global configuration,
                            // or its default when that is null.
                            var gdfConfig = (globalDocFunction as IFunctionModule).GlobalConfiguration ?? (globalDocFunction as IFunctionModule).DefaultConfiguration;
                            // ThrowOnError(true) turns a failed preprocessing result into an
                            // exception, so the chain stops instead of continuing with a bad
                            // configuration.
                            config = globalDocFunction.Preprocess(config, gdfConfig, documentLcid, uiLanguageId)
                                                      .ThrowOnError(true).Value;
                        }
                    }
                    else
                    {
                        // A deactivated global preprocessor is skipped with a warning; later ones
                        // still run on the unchanged configuration.
                        Trace.TraceWarning($"The global document function with id {globalDocFunction.Id} was deactivated and will not be executed!");
                    }
                }
            }

            return config;
        }

        /// <summary>
        /// Builds the arguments from the chain's source template content type and delegates to the
        /// overload below.
        /// </summary>
        public virtual CreationContext GetLegacyServices(TemplateTree templateTree, CreationChain chain, JalneTroConnect connect, IntPtr hwnd, Profile profile, int docLcid, int uiLcid, Dictionary<string, bool> shapeStates, string command)
        {
            var documentFunctionArgs = GetDocumentFunctionArgs(templateTree, hwnd, profile, docLcid, uiLcid, chain.SourceTemplate.Data.ContentType, shapeStates, command);
            return GetLegacyServices(templateTree, chain, connect, documentFunctionArgs);
        }

        /// <summary>
        /// Registers the services that legacy document function steps expect on a new
        /// CreationContext for the chain's source template and version.
        /// </summary>
        public virtual CreationContext GetLegacyServices(TemplateTree templateTree, CreationChain chain, JalneTroConnect connect, IDocumentFunctionArgs documentFunctionArgs)
        {
            // we need to recreate all the services from the old pipeline here...
            var services = new CreationContext(chain.SourceTemplate, chain.Version);
            services.AddService<IDocumentFunctionArgs>(documentFunctionArgs);
            // The tree is registered in its serializable form as returned by
            // TemplateTreeConverter.
            services.AddService<OOTemplateTree>(TemplateTreeConverter.GetSerializeableTree(templateTree));

            var settings = new DocumentFunctionSettings();
            services.AddService<DocumentFunctionSettings>(settings);
            // The view registered under a null key holds the argument-level settings; per-function
            // views are added below.
            settings.AddViewFor(null, documentFunctionArgs.Settings);

            // Without a connect object only the base services above are registered.
            if (connect != null)
            {
                // Connect entries are matched to chain steps by comparing the Guid string with the
                // step's document function Id.
                foreach (var dfStep in chain.Steps.OfType<DocumentFunctionStep>())
                {
                    var connectDocumentFunction = connect.DocumentFunctions.FirstOrDefault(df => df.Id.ToString() == dfStep.DocumentFunction.Id);
                    if (connectDocumentFunction != null)
                    {
                        if (connectDocumentFunction.Arguments != null)
                        {
                            // Each function's arguments are registered under the name "Arguments_"
                            // followed by its id.
                            services.AddService("Arguments_" + dfStep.DocumentFunction.Id, connectDocumentFunction.Arguments);
                        }

                        if (connectDocumentFunction.Settings != null)
                        {
                            // Settings from connect become a per-function view keyed by the
                            // function id; duplicate keys would make ToDictionary throw.
                            settings.AddViewFor(dfStep.DocumentFunction.Id, connectDocumentFunction.Settings.ToDictionary(s => s.Key, s => s.Value));
                        }
                    }
                }
            }

            return services;
        }

        /// <summary>
        /// Turns a tree into a chain: validates language and document functions, builds arguments
        /// and a building context, calls ChainBuilder, then applies legacy step changes when the
        /// meta template asks for them.
        /// </summary>
        public CreationChain CreateChain(
            TemplateTree templateTree, 
            Profile profile, 
            int docLcid, 
            int uiLcid, 
            ContentContainer initialData, 
            bool attachSubdocuments = true, 
            PipelineVersion pipelineVersion = PipelineVersion.V2, 
            bool onlyData = false, 
            bool removeUnavailableModuleConfig = true,
            bool validateSupportedLanguages = true,
            params string[] commands)
        {
            // A document language id of 0 skips the language check entirely.
            if (docLcid != 0)
            {
                var rootTemplate = TemplateIds.Published(templateTree.Root.GetValue<Guid>(PublishedTemplateIdPropertyKey));
                var t = LoadTemplate(rootTemplate, CreationMode.Published);

                // The check also skips when it is disabled or when the published root template
                // cannot be loaded.
                if (validateSupportedLanguages && t != null && !t.SupportedLanguages.Contains(docLcid))
                {
                    throw new LanguageNotSupportedException(docLcid, t.SupportedLanguages, t.Id, t.TemplateId);
                }
            }

            if (removeUnavailableModuleConfig)
            {
                // Mutates the tree in place, removing document functions whose module is missing
                // or inactive before the chain is built.
                this.ValidateDfs(templateTree.Root);
            }

            var metaTemplate = this.GetMetatemplate(templateTree.Root);

            // Chains built here carry no window handle and an empty set of shape states.
            var documentFunctionArgs = this.GetDocumentFunctionArgs(templateTree, IntPtr.Zero, profile, docLcid, uiLcid, metaTemplate.ContentType, new Dictionary<string, bool>(), commands);

            // The arguments are registered as the IDocumentFunctionArgs service that
            // GetConfiguration and GetDefaultConfiguration read during chain building.
            var chainBuildContext = new ChainBuildingContext(this, pipelineVersion, new Tuple<Type, object>(typeof(IDocumentFunctionArgs), documentFunctionArgs));
            chainBuildContext.AddSubTemplateConditionEvaluator(new JavascriptSubDocumentConditonEvaluator());

            // Caller-supplied data wins; external bytes stored on the root are used only when no
            // initial data was given.
            if (initialData == null && templateTree.Root.HasValue(ExternalDataPropertyKey))
            {
                initialData = new ContentContainer(templateTree.Root.GetValue<byte[]>(ExternalDataPropertyKey), this.GetMetaTemplate(Guid.Parse(templateTree.Root.MetaTemplateId)).ContentType);
            }

            // onlyData is inverted before being passed on, so onlyData true asks ChainBuilder for
            // the opposite of its default behaviour.
            var chain = ChainBuilder.CreateChain(templateTree, chainBuildContext, !onlyData, initialData, attachSubdocuments);
            

            // When the chain has no source data yet, the meta template's empty template becomes
            // the starting document.
            if (chain.SourceData.IsNull())
            {
                chain.SourceData.SetCurrentTemplateData(chain.SourceTemplate.MetaTemplate.GetEmptyTemplate());
            }

            // Legacy adjustments run only when the meta template reports RunsThroughLegacySteps;
            // all other chains are returned as ChainBuilder built them.
            if (((JalneTro.DocumentEngine.Documents.IMetaTemplate)metaTemplate)?.RunsThroughLegacySteps == true)
            {
                //
                // Change the Chain here ...
                //
                if (initialData == null)
                {
                    // AddOODocPart goes right after the last MergeTemplateStep; for steps [Merge,
                    // Merge, DF1] the index is 1 + 1 = 2, giving [Merge, Merge, AddOODocPart,
                    // DF1].
                    var lastMergeTemplateStep = chain.Steps.LastOrDefault(x => x is MergeTemplateStep);
                    if (lastMergeTemplateStep != null)
                    {
                        var stepIndex = chain.Steps.IndexOf(lastMergeTemplateStep) + 1;
                        chain.Steps.Insert(stepIndex, new AddOODocPart());
                    }
                    else
                    {
                        // With no merge step it becomes the first step.
                        chain.Steps.Insert(0, new AddOODocPart());
                    }
                }

                // The legacy scripting step is appended after every step built so far.
                chain.Steps.Add(LegacyScriptingChainStep.CreateForChain(chain));

                //ThemesModule is executed before visibility, we have to execute it at last
                var themesdfStep = chain.Steps.OfType<DocumentFunctionStep>().FirstOrDefault(dfs => dfs.DocumentFunction.Id == KnownDocumentFunctions.ThemesModuleId.ToString());
                // Removing and re-adding moves the themes step to the end of the current list.
                if (themesdfStep != null)
                {
                    chain.Steps.Remove(themesdfStep);
                    chain.Steps.Add(themesdfStep);
                }

                //expression mapping should be executed after visibility df, because visibility df removes the condition
                var expressionMappingdfStep = chain.Steps.OfType<DocumentFunctionStep>().FirstOrDefault(dfs => dfs.DocumentFunction.Id == KnownDocumentFunctions.ExtendedBindingModuleId.ToString());
                // Moved after the themes step, so the tail becomes themes then expression mapping;
                // content-type steps added below still come after both.
                if (expressionMappingdfStep != null)
                {
                    chain.Steps.Remove(expressionMappingdfStep);
                    chain.Steps.Add(expressionMappingdfStep);
                }

                // Further legacy steps depend on the source data's content type; other content
                // types get none.
                switch (chain.SourceData.ContentType)
                {
                    //
                    // add new steps
                    //
                    case ContentTypes.WordTemplate:
                        if (initialData == null)
                        {
                            // Bookmark replacement is skipped whenever the design data command is
                            // among the commands.
                            if (!commands.Any(x => x == DocumentFunctionCommands.DesignDataCommand))
                                chain.Steps.Add(new LegacyReplaceBookmarksStep());

                            // Outlook signatures and design data runs bind images with evaluation
                            // turned off; every other Word document evaluates.
                            if (chain.SourceTemplate.MetaTemplate.Id == OutlookSignatureTemplate.ID.ToString())
                            {
                                //with the time we move all steps to the new pipeline as this is a special case use evaluateproperty false here
                                chain.Steps.Add(new LegacyImageBindingStep(false));
                            }
                            else if (commands.Any(x => x == DocumentFunctionCommands.DesignDataCommand))
                            {
                                chain.Steps.Add(new LegacyImageBindingStep(false));
                            }
                            else
                            {
                                chain.Steps.Add(new LegacyImageBindingStep(true));
                            }

                            // These three always follow the image binding step, in this order, and
                            // only when no initial data was given.
                            chain.Steps.Add(new LegacyAdjustContentControlsStep());
                            chain.Steps.Add(new LegacyAdjustStylesStep());
                            chain.Steps.Add(new LegacyInitDocSettingsStep());
                        }

                        break;
                    // PowerPoint and Excel binder steps are added whether or not initial data was
                    // given.
                    case ContentTypes.PowerpointTemplate:
                        chain.Steps.Add(new LegacyPowerPointBinderStep());
                        break;
                    case ContentTypes.ExcelTemplate:
                        chain.Steps.Add(new LegacyExcelBinderStep());
                        break;
                }
            }

            return chain;
        }

        /// <summary>
        /// Walks the tree recursively, recursing into every child that is not a DocumentFunction
        /// and pruning document functions that cannot run.
        /// </summary>
        private void ValidateDfs(TemplateTreeItem item)
        {
            // A null item throws; GetTemplate returns null for unknown templates, which ends up as
            // a null node in the tree.
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item), "TemplateTree contains a 'null' object. Maybe Template-Hierarchy couldn't be loaded.");
            }

            // Removals are collected and applied after the loop, because removing while
            // enumerating Children would invalidate the enumeration.
            var childrenToRemove = new List<TemplateTreeItem>();
            foreach (var child in item.Children)
            {
                if (child is DocumentFunction)
                {
                    var dfId = child.Id;
                    var foundModule = (from d in _availableModules.OfType<IDocumentFunctionModule>()
                                       where (d as IFunctionModule).Id.ToString() == dfId
                                       select d).Any();

                    // A function with no matching module is dropped before its activation state is
                    // checked.
                    if (!foundModule)
                    {
                        childrenToRemove.Add(child);
                        Trace.TraceInformation("The document function with id " + dfId + " was not found and will not be executed!");
                        continue;
                    }

                    if (!this.IsDfActive(dfId))
                    {
                        childrenToRemove.Add(child);
                        Trace.TraceInformation("The document function with id " + dfId + " was deactivated and will not be executed!");
                    }
                }
                else
                {
                    this.ValidateDfs(child);
                }
            }

            childrenToRemove.ForEach((s => item.Children.Remove(s)));
        }

        /// <summary>
        /// Fills a fresh argument object from the tree root and the given values; DocumentId is
        /// always the empty Guid.
        /// </summary>
        public virtual IDocumentFunctionArgs GetDocumentFunctionArgs(TemplateTree templateTree, IntPtr hwnd, Profile profile, 
            int docLcid, int uiLcid, string contentType, Dictionary<string, bool> shapeStates, params string[] commands)
        {
            var documentFunctionArgs = new DocumentFunctionArgs();

            documentFunctionArgs.Commands = commands;
            documentFunctionArgs.DocumentId = default(Guid);
            documentFunctionArgs.DocumentLanguageId = docLcid;
            documentFunctionArgs.UILanguageId = uiLcid;
            documentFunctionArgs.MetaTemplateId = Guid.Parse(templateTree.Root.MetaTemplateId);
            // Combines the published id stored on the root with the root's own Id.
            documentFunctionArgs.TemplateId = TemplateIds.Create(templateTree.Root.GetValue<Guid>(PublishedTemplateIdPropertyKey), Guid.Parse(templateTree.Root.Id));
            documentFunctionArgs.Profile = profile;
            documentFunctionArgs.ShapeStates = shapeStates;

            documentFunctionArgs.WindowHandle = hwnd;
            // Maps the content type to the sender; any type other than Word, Excel or PowerPoint
            // yields SenderType.Unkown.
            switch (contentType)
            {
                case ContentTypes.WordTemplate:
                    documentFunctionArgs.Sender = SenderType.Word;
                    break;
                case ContentTypes.ExcelTemplate:
                    documentFunctionArgs.Sender = SenderType.Excel;
                    break;
                case ContentTypes.PowerpointTemplate:
                    documentFunctionArgs.Sender = SenderType.PowerPoint;
                    break;
                default:
                    documentFunctionArgs.Sender = SenderType.Unkown;
                    break;
            }

            return documentFunctionArgs;
        }

        /// <summary>
        /// Runs the document functions for existing content; with more than one command each
        /// command is run as its own pass on the previous pass's output.
        /// </summary>
        public virtual CreationContext ExecuteDocumentFunctions(ContentContainer currentContent, IDocumentFunctionArgs args, JalneTroConnect connect)
        {
            // Zero or one command, including a null command list, takes the single-pass path.
            if ((args.Commands?.Count() ?? 0) <= 1)
            {
                // Creation mode and pipeline version come from the document's
                // JalneTroDocumentPart, defaulting to Published and V2 when the part or its tree
                // is missing.
                var mode = currentContent.GetCurrentTemplateData<ICustomXmlStore>(false)
                            ?.GetCustomXmlPart<JalneTroDocumentPart>()?.TemplateTree?.CreationMode ?? CreationMode.Published;
                var templatePipelineVersion = currentContent.GetCurrentTemplateData<ICustomXmlStore>(false)
                            ?.GetCustomXmlPart<JalneTroDocumentPart>()?.TemplateTree?.PipelineVersion ?? PipelineVersion.V2;

                var tpl = LoadTemplateWithModeFallback(args.TemplateId, mode);
                CreationChain chainToExecute = null;
                CreationContext chainExecutionContext = null;

                // When the template is unknown, a chain for a document with an unknown template is
                // built from the bytes in args.DocumentData rather than from currentContent.
                if (tpl == null)
                {
                    var metaTemplate = this.GetMetaTemplate(args.MetaTemplateId);
                    var templateData = new TemplateData(metaTemplate, null, args.TemplateId.ToString(), new ContentContainer(args.DocumentData, metaTemplate.ContentType));
                    chainExecutionContext = new CreationContext(templateData, templatePipelineVersion);
                    chainToExecute = ChainBuilder.CreateChainForDocumentWithUnkownTemplate(templateData, chainExecutionContext.Version);
                }
                else
                {
                    var templateTree = this.CreateTreeFromTemplate(args.TemplateId, mode, templatePipelineVersion);

                    // A known template gets a full tree and chain with currentContent as initial
                    // data, sub documents attached, unavailable modules removed and the caller's
                    // language validation setting.
                    chainToExecute = this.CreateChain(templateTree, args.Profile, args.DocumentLanguageId, args.UILanguageId, currentContent, true, templatePipelineVersion, false, true, args.ValidateSupportedLanguages, args.Commands);
                    chainExecutionContext = this.GetLegacyServices(templateTree, chainToExecute, connect, args);
                }

                return chainToExecute.Execute(chainExecutionContext);

            }
            else
            {
                // For commands [A, B]: pass one runs with [A], its result data becomes
                // currentContent, pass two runs [B] on it, and the last context is returned.
                CreationContext result = null;
                foreach (var command in args.Commands.ToList())
                {
                    // args.Commands is overwritten for each pass and stays set to the last command
                    // afterwards.
                    args.Commands = new[] { command };
                    result = this.ExecuteDocumentFunctions(currentContent, args, connect);
                    currentContent = result.ResultData.Data;
                }

                return result;
            }
        }

        /// <summary>
        /// Runs the functions on the bytes held by the arguments and, on success, writes the
        /// resulting bytes back into them.
        /// </summary>
        public virtual ExecutionResult ExecuteDocumentFunctions(IDocumentFunctionArgs temporaryArgs)
        {
            var part = temporaryArgs.GetCxml<JalneTroDocumentPart>();
            var mode = part?.TemplateTree?.CreationMode ?? CreationMode.Published;
            var templatePipelineVersion = part?.TemplateTree?.PipelineVersion ?? PipelineVersion.V2;

            // If the argument's meta template id is unknown, the meta template of the loaded
            // template is used instead.
            var metaTemplate = this.GetMetaTemplate(temporaryArgs.MetaTemplateId)
                               ?? this.GetMetaTemplate(this.LoadTemplateWithModeFallback(temporaryArgs.TemplateId, mode).MetaTemplateId);
            
            var currentContent = new ContentContainer(temporaryArgs.DocumentData, metaTemplate.ContentType);
            // No connect object is passed, so only the base legacy services are registered.
            var context = ExecuteDocumentFunctions(currentContent, temporaryArgs, null);

            if (context.Result.GetResultType() == ExecutionResultType.OK)
            {
                // On any result other than OK, DocumentData keeps its original bytes.
                temporaryArgs.DocumentData = context.ResultData.Data.GetCurrentTemplateData<byte[]>(true);
            }

            return context.Result;
        }

        /// <summary>
        /// Loads in the requested mode and, if that yields nothing and the mode lacks the Published
        /// flag, retries in published mode.
        /// </summary>
        private ITemplate LoadTemplateWithModeFallback(TemplateIds templateId, CreationMode mode)
        {
            var tpl = this.LoadTemplate(templateId, mode);
            if (tpl == null && (mode.HasFlag(CreationMode.Published)) == false)
            {
                // Before the published retry, an empty InternalTemplateId is filled from
                // TemplateId.
                if (templateId.InternalTemplateId == null)
                {
                    templateId.InternalTemplateId = templateId.TemplateId;
                }
                
                tpl = this.LoadTemplate(templateId, CreationMode.Published); //requested template is not available, fall back to the default mode.
            }

            return tpl;
        }

        /// <summary>
        /// Builds a graph of the template and everything it depends on; CreateTreeFromTemplate uses
        /// it only for its acyclic check.
        /// </summary>
        public TemplateTreeTemplateGraph GenerateTemplateGraph(TemplateIds templateId, CreationMode mode, PipelineVersion pipelineVersion)
        {
            var graph = new TemplateTreeTemplateGraph();
            var template = this.LoadTemplateWithModeFallback(templateId, mode);
            // The root's mode is derived from whether the loaded template is published, not from
            // the requested mode.
            this.AddNodeToGraph(template, graph, template.IsPublished ? CreationMode.Published : CreationMode.Draft, pipelineVersion);
            return graph;
        }

        /// <summary>
        /// Adds a node and, only if it was new, walks its base template and sub templates; returns
        /// whether the node was added.
        /// </summary>
        private bool AddNodeToGraph(ITemplate template, TemplateTreeTemplateGraph graph, CreationMode mode, PipelineVersion pipelineVersion)
        {
            var node = new Template(template.Id.ToString(), template.MetaTemplateId.ToString(), template.Configuration);

            // AddNode returning false for a node already present stops the recursion, which is
            // what lets a cyclic dependency terminate here.
            if (graph.AddNode(node))
            {
                //mode for dependencies must be a published template
                var subDocumentTreeCreationMode = CreationModeEx.GetModeForDependencies(mode);

                // Guid.Empty means no base template, so no edge is added.
                if (template.BaseTemplateId != Guid.Empty)
                {
                    var baseTemplateId = template.BaseTemplateId;
                    this.AddEdgeToGraph(graph, subDocumentTreeCreationMode, pipelineVersion, node, TemplateIds.Published(baseTemplateId));
                }

                // This mirrors AttachSubDocuments. Under V2, though, inactive
                // relations are included too, so cycles are detected across every relation.
                if (pipelineVersion == PipelineVersion.V1)
                {
                    // attach subdocuments.
                    JalneTroDocumentSubDocumentPart subDocumentPart = null;
                    // As in AttachSubDocuments, any failure to load the meta template or read the
                    // part is swallowed and the node gets no section edges.
                    try
                    {
                        // load metatemplate
                        var metaTemplate = this.GetMetatemplate(node);

                        // GetTemplateData() -> Data -> GetCurrentTemplateData() -> GetCustomXmlPart()
                        subDocumentPart = this.GetTemplateData(node).Data.GetCurrentTemplateData<ICustomXmlStore>(false)?.GetCustomXmlPart<JalneTroDocumentSubDocumentPart>();
                    }
                    catch { /*not important*/ }

                    if (subDocumentPart != null)
                    {
                        foreach (var section in subDocumentPart.Sections.Where(s => s.IsVisible))
                        {
                            var sectionId = section.Id;
                            this.AddEdgeToGraph(graph, subDocumentTreeCreationMode, pipelineVersion, node, TemplateIds.Published(sectionId));
                        }
                    }
                }
                else if (pipelineVersion == PipelineVersion.V2)
                {
                    // attach new sub templates
                    foreach (var subTemplate in template.TemplateRelations.OrderBy(t => t.Sort))
                    {
                        // Every relation in ascending Sort order gets an edge, whether active or
                        // not.
                        var subtemplate = this.AddEdgeToGraph(graph, subDocumentTreeCreationMode, pipelineVersion, node, TemplateIds.Published(subTemplate.TargetTemplateId));
                    }
                }
                else
                {
                    // Reached for any version other than V1 and V2.
                    throw new NotSupportedException($"{nameof(JalneTroPipelineHelper)}.{nameof(AddNodeToGraph)}: Pipeline version {pipelineVersion} is unknown.");
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Loads the target, adds it as a node, recursing into its dependencies, and then adds the
        /// edge; returns the loaded target or null.
        /// </summary>
        private ITemplate AddEdgeToGraph(TemplateTreeTemplateGraph graph, CreationMode mode, PipelineVersion pipelineVersion, Template from, TemplateIds baseTemplateId)
        {
            var t = this.LoadTemplateWithModeFallback(baseTemplateId, mode);

            // Templates that cannot be loaded, even in the default-mode fallback, are left out of
            // the graph. GetTemplate would likewise get null for them.
            if (t != null)
            {
                var to = new Template(t.Id.ToString(), t.MetaTemplateId.ToString(), t.Configuration);
                // An edge that is already present is skipped along with the recursion, so repeated
                // relations add nothing.
                if (!graph.ContainsEdgeFromNodes(from, to))
                {
                    // The target node is added before the edge, so AddEdgeViaNodes always finds
                    // both ends in the graph.
                    this.AddNodeToGraph(t, graph, mode, pipelineVersion);
                    graph.AddEdgeViaNodes(from, to);
                }
            }

            return t;
        }
    }
}
