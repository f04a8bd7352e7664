/*
 * Drives a batch of connect entries. HandleConnectAsync reads the batch flags, awaits
 * HandleSingleConnectAsync for each entry in order, and then hands every entry's context to the
 * batch commands. Each entry either updates an existing document through a subclass or creates
 * one. Creation resolves a profile, an organization unit and a template id, then picks the
 * creation mode and runs a template pipeline chain. If no template id is found and a not-found
 * callback was supplied, creation is handed to that callback and the entry is reported as Unknown.
 * Subclasses supply the commander, the lookups, the pipeline helper and the owner window.
 */
namespace JalneTro.DocumentEngine.Connect
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using JetBrains.Annotations;

    using JalneTro.DocumentEngine.PipelineComponents;
    using JalneTro.Shared.Connect;
    using JalneTro.Shared.Document;
    using JalneTro.Shared.Document.Pipeline;
    using JalneTro.Shared.DocumentFunction;
    using Profile = JalneTro.Shared.DocumentFunction.Profile;
    using JalneTro.Shared.NetStandard.Infrastructure;

    public abstract class ConnectExecuter
    {
        /// <summary>
        /// Handed to the not-found callback. Invoking it with the chosen template result, an
        /// optional replacement profile and an owner window creates the document, runs the entry's
        /// commands and returns the finished context.
        /// </summary>
        public delegate ConnectCommandContext CreateDocumentDelegate(ExecutionResult<TemplateIds> templateSelectionResult, Guid? profileToUse, IntPtr? ownerWindow);

        /// <summary>
        /// Null disables the fallback: CreateDocumentInternalAsync then returns an error whenever
        /// the arguments give no template id.
        /// </summary>
        private readonly Action<JalneTroConnectAnalyser.ConnectAnalysis, CreateDocumentDelegate> _onTemplateNotFound;

        protected ConnectExecuter([CanBeNull] Action<JalneTroConnectAnalyser.ConnectAnalysis, CreateDocumentDelegate> onTemplateNotFound)
        {
            this._onTemplateNotFound = onTemplateNotFound;
        }

        public async Task<ConnectCommandContext> HandleConnectAsync(JalneTroConnectAnalyser.ConnectBatchAnalysis analysis)
        {
            var commander = this.GetConnectCommander();
            var batch = new List<ConnectCommandContext>();

            var createConnectorResult = false;
            var createConnectorResultOnError = false;
            // bool.Parse ignores case and surrounding whitespace but throws on any other text. If
            // a key is repeated, the last value wins.
            foreach (var setting in analysis.BatchSettings)
            {
                switch (setting.Key)
                {
                    case "CreateConnectorResult":
                        createConnectorResult = bool.Parse(setting.Value);
                        break;
                    case "CreateConnectorResultOnError":
                        createConnectorResultOnError = bool.Parse(setting.Value);
                        break;
                    default: // ignore others
                        break;
                }
            }

            // Entries are awaited one at a time, so the batch array keeps the order of
            // ConnectAnalyses.
            foreach (var entry in analysis.ConnectAnalyses)
            {
                var connectCommandContext = await this.HandleSingleConnectAsync(analysis.InputFilePath, createConnectorResult, createConnectorResultOnError, commander, entry);
                batch.Add(connectCommandContext);
            }

            // Batch commands run only after every entry has finished, and they see all entry
            // contexts at once.
            return commander.Delegate(analysis.BatchCommands, batch.ToArray());
        }

        public async Task<ConnectCommandContext> HandleSingleConnectAsync(
            string inputFilePath,
            bool createConnectorResult,
            bool createConnectorResultOnError,
            ConnectCommander commander,
            JalneTroConnectAnalyser.ConnectAnalysis entry)
        {
            ExecutionResult<Pipeline.TemplatePipeline.CreationContext> result = null;
            switch (entry.Action)
            {
                case JalneTroConnectAnalyser.ConnectAnalysis.ConnectActions.UpdateExistingDocument:
                    result = await this.UpdateDocument(inputFilePath, commander, entry);
                    break;

                default:
                    result = await this.CreateDocumentInternalAsync(inputFilePath, entry, createConnectorResult, createConnectorResultOnError);
                    break;
            }

            // The context is built for every result, including the Unknown one returned when the
            // not-found callback took over.
            var connectCommandContext = commander.CreateConnectCommandContext(result, inputFilePath, entry.Action == JalneTroConnectAnalyser.ConnectAnalysis.ConnectActions.EditTemplate, entry.Connect.Arguments.TreatWarningsAsErrors, null, entry.EntryIndex, createConnectorResult, createConnectorResultOnError);
            // On Unknown, this entry's commands are not run here, because CreateDocumentOnCallback
            // runs them itself when the callback invokes the delegate.
            if (result.IsUnknown)
            {
                connectCommandContext.ConnectCommandResult = ExecutionResult.Unknown();
            }
            else
            {
                connectCommandContext = commander.Delegate(entry.Connect.Commands, connectCommandContext);
            }

            return connectCommandContext;
        }

        protected abstract Task<ExecutionResult<Pipeline.TemplatePipeline.CreationContext>> UpdateDocument(string inputFilePath, ConnectCommander commander, JalneTroConnectAnalyser.ConnectAnalysis entry);

        protected abstract ConnectCommander GetConnectCommander();

        protected abstract IntPtr? GetOwnerHandle();

        protected abstract int GetLanguageForTemplate(TemplateIds templateId, int? languageLcid, CreationMode mode);

        protected abstract JalneTroPipelineHelper GetPipelineHelper();

        /// <summary>
        /// Implement this in <see cref="ConnectExecuter"/> if you allow users to define the template id explicitly via command line option
        /// </summary>
        /// <param name="templateIds">
        /// The given template id
        /// </param>
        /// <returns>
        /// True if the id is valid in the current use case
        /// </returns>
        protected abstract bool ValidateTemplateId([NotNull] TemplateIds templateIds);

        private async Task<ExecutionResult<Pipeline.TemplatePipeline.CreationContext>> CreateDocumentInternalAsync(
            string inputFilePath,
            JalneTroConnectAnalyser.ConnectAnalysis entry,
            bool createConnectorResult,
            bool createConnectorResultOnError)
        {
            var executionResult = ExecutionResult.OK();
            var args = entry.Connect.Arguments;
            // Each lookup merges its messages into the same executionResult. Those messages then
            // travel with the template id, either through WithValue or through the Merge inside
            // the callback delegate.
            var profileId = this.GetProfile(executionResult, args);
            var organizationUnitId = await this.GetOrganizationUnitAsync(executionResult, args);
            var (needToCreateTemplateDocument, templateId) = await this.GetTemplateIdAsync(executionResult, args);
            if (templateId.HasValue)
            {
                // template id is known - create the document
                return this.CreateDocumentInternal(entry, profileId, organizationUnitId, executionResult.WithValue(templateId.Value), null);
            }

            // needToCreateTemplateDocument is false when an explicit TemplateId fails
            // ValidateTemplateId, or when ResolveTagFilterAsync returns false as its first value.
            // In both cases no callback is offered.
            if (this._onTemplateNotFound == null || !needToCreateTemplateDocument)
            {
                // nothing to do
                return ExecutionResult<Pipeline.TemplatePipeline.CreationContext>.Error("Connect.NoOrMoreThanOneMatchingTemplate.", "No or more than one matching template found.");
            }

            // The closure captures the resolved profile, the organization unit and the lookup
            // messages. A non-null newProfile from the callback replaces the resolved profile.
            this._onTemplateNotFound(
                entry,
                (templateSelectionResult, newProfile, owner) =>
                {
                    return this.CreateDocumentOnCallback(inputFilePath, entry, newProfile ?? profileId, organizationUnitId, templateSelectionResult.Merge(executionResult), owner, createConnectorResult, createConnectorResultOnError);
                });

            // A null value with Unknown status tells HandleSingleConnectAsync to skip command
            // delegation for this entry.
            return ExecutionResult<Pipeline.TemplatePipeline.CreationContext>.Unknown(null);
        }

        /// <summary>
        /// Text that parses as a GUID is used directly, and any other non-blank text goes to
        /// ResolveOrganizationIdAsync. A missing or blank organization gives null.
        /// </summary>
        private async Task<Guid?> GetOrganizationUnitAsync(ExecutionResult executionResult, Arguments args)
        {
            Guid? organizationUnitId = null;
            if (!string.IsNullOrWhiteSpace(args.Profile?.OrganizationId))
            {
                if (Guid.TryParse(args.Profile.OrganizationId, out var organizationGuid))
                {
                    organizationUnitId = executionResult.MergeAndReturnValue(ExecutionResult<Guid?>.OK(organizationGuid));
                }
                else
                {
                    organizationUnitId = executionResult.MergeAndReturnValue(await this.ResolveOrganizationIdAsync(args.Profile.OrganizationId));
                }
            }

            return organizationUnitId;
        }

        /// <summary>
        /// Unlike the organization, a GUID profile id is still checked through ValidateProfileId,
        /// while non-GUID text goes to ResolveProfile. Blank input gives null.
        /// </summary>
        private Guid? GetProfile(ExecutionResult executionResult, Arguments args)
        {
            Guid? profileId = null;
            if (!string.IsNullOrWhiteSpace(args.ProfileId))
            {
                if (Guid.TryParse(args.ProfileId, out var profileGuid))
                {
                    profileId = executionResult.MergeAndReturnValue(this.ValidateProfileId(profileGuid));
                }
                else
                {
                    profileId = executionResult.MergeAndReturnValue(this.ResolveProfile(args.ProfileId));
                }
            }

            return profileId;
        }

        protected abstract Task<ExecutionResult<Guid?>> ResolveOrganizationIdAsync(string organization);

        protected abstract ExecutionResult<Guid?> ValidateProfileId(Guid specifiedProfile);

        protected abstract ExecutionResult<Guid?> ResolveProfile(string profileId);

        /// <summary>
        /// An explicit TemplateId takes precedence over the tag filter, and the filter is used only
        /// when it has at least one tag. With neither, the method returns (true, null), which leads
        /// to the not-found callback when one exists. An invalid explicit id returns (false, null),
        /// which leads straight to the error.
        /// </summary>
        private async Task<(bool, TemplateIds? templateIds)> GetTemplateIdAsync(ExecutionResult executionResult, Arguments args)
        {
            if (args.TemplateId != null)
            {
                if (this.ValidateTemplateId(TemplateIds.Published(args.TemplateId.Value)))
                {
                    return (true, TemplateIds.Published(args.TemplateId.Value));
                }
                else
                {
                    return (false, null);
                }
            }

            if (args.TemplateTagFilter?.Any() == true)
            {
                return await this.ResolveTagFilterAsync(args.TemplateTagFilter, args.LanguageLcid);
            }

            return (true, null);
        }

        protected abstract Task<(bool didWork, TemplateIds? templateIds)> ResolveTagFilterAsync(List<string> templateTagFilter, int? lcid);

        /// <summary>
        /// Used only from the callback delegate. It creates the document and runs the entry's
        /// commands through a commander obtained again from GetConnectCommander.
        /// </summary>
        private ConnectCommandContext CreateDocumentOnCallback(string inputFilePath, JalneTroConnectAnalyser.ConnectAnalysis entry, Guid? profileId, Guid? organizationUnitId, ExecutionResult<TemplateIds> executionResult, IntPtr? owner, bool createConnectorResult, bool createConnectorResultOnError)
        {
            var result = this.CreateDocumentInternal(entry, profileId, organizationUnitId, executionResult, owner);

            return this.GetConnectCommander().Delegate(entry.Connect.Commands, result, inputFilePath, entry.Action == JalneTroConnectAnalyser.ConnectAnalysis.ConnectActions.EditTemplate, entry.Connect.Arguments.TreatWarningsAsErrors, null, entry.EntryIndex, createConnectorResult, createConnectorResultOnError);
        }

        private ExecutionResult<Pipeline.TemplatePipeline.CreationContext> CreateDocumentInternal(
            JalneTroConnectAnalyser.ConnectAnalysis entry,
            Guid? profileId,
            Guid? organizationUnitId,
            ExecutionResult<TemplateIds> templateId,
            IntPtr? owner)
        {
            // When the template selection is not OK, no pipeline runs. The result holds a null
            // context and carries the selection's messages through Merge.
            if (templateId.GetResultType(false) != ExecutionResultType.OK)
            {
                return ExecutionResult<Pipeline.TemplatePipeline.CreationContext>.OK(null).Merge(templateId);
            }

            // Decide the creation mode for executing the pipeline
            var mode = CreationModeEx.ParseCreationMode(entry.Connect.Arguments.Version, CreationMode.Published);
            TemplateIds templateIds;
            // Draft mode prefers the internal id and falls back to the published id, then to
            // Guid.Empty; other modes reverse the preference. For example, a selection holding
            // only TemplateId G with a draft version yields TemplateIds.Internal(G).
            if (mode.HasFlag(CreationMode.Draft))
            {
                templateIds = TemplateIds.Internal(templateId.Value.InternalTemplateId ?? templateId.Value.TemplateId ?? Guid.Empty);
            }
            else
            {
                templateIds = TemplateIds.Published(templateId.Value.TemplateId ?? templateId.Value.InternalTemplateId ?? Guid.Empty);
            }

            return ExecutionResult
                .OK(this.CreateDocument(entry, profileId, organizationUnitId, mode, templateIds, owner));
        }

        private Pipeline.TemplatePipeline.CreationContext CreateDocument(JalneTroConnectAnalyser.ConnectAnalysis entry, Guid? profileId, Guid? organizationUnitId, CreationMode mode, TemplateIds templateId, IntPtr? owner)
        {
            var args = entry.Connect.Arguments;
            var isDesignerModus = entry.Action == JalneTroConnectAnalyser.ConnectAnalysis.ConnectActions.EditTemplate;
            // The initial-data set picks the start data: template editing uses design data, which
            // takes precedence over the Silent command, and otherwise silent runs use their own
            // set.
            var silent = entry.Connect.Commands.Any(c => c.Name == "Silent");
            var initialData = "InitialData";
            if (isDesignerModus)
            {
                initialData = "DesignData";
            }
            else if (silent)
            {
                initialData = "SilentInitialData";
            }

            var profile = new Profile(profileId, organizationUnitId);

            // The same language value is passed twice, both to CreateChain and to
            // GetLegacyServices.
            var language = this.GetLanguageForTemplate(templateId, args.LanguageLcid, mode);

            var pipelineHelper = this.GetPipelineHelper();
            var tree = pipelineHelper.CreateTreeFromTemplate(templateId, mode, Pipeline.TemplatePipeline.PipelineVersion.V2);
            var chain = pipelineHelper.CreateChain(tree, profile, language, language, null, true, Pipeline.TemplatePipeline.PipelineVersion.V2, false, true, true, new[] { initialData });
            // The owner window is taken from the explicit owner first, then from GetOwnerHandle,
            // and finally from IntPtr.Zero.
            var context = pipelineHelper.GetLegacyServices(tree, chain, entry.Connect, owner ?? this.GetOwnerHandle() ?? IntPtr.Zero, profile, language, language, new Dictionary<string, bool>(), initialData);
            return this.ExecuteChain(chain, context);
        }

        /// <summary>
        /// Overridable hook; the default runs the chain synchronously on the given context and
        /// returns the context it produces.
        /// </summary>
        protected virtual Pipeline.TemplatePipeline.CreationContext ExecuteChain(Pipeline.TemplatePipeline.CreationChain chain, Pipeline.TemplatePipeline.CreationContext context)
        {
            return chain.Execute(context);
        }

        [ItemCanBeNull]
        public JalneTroConnectResult CreateResult(ConnectCommandContext result)
        {
            return new JalneTroConnectResult
            {
                InputFile = result.ConnectInputFilePath,
                Result = result.OverallResult.ToConnectResult(),
                Messages = result.DocumentCreationResult.GetAllMessages().Concat(result.ConnectCommandResult.GetAllMessages()).ToArray(),
                EntryIndex = result.EntryIndex,
            };
        }

        /// <summary>
        /// An ExecutionResultException that carries a result contributes all of its messages. Any
        /// other exception, or one without a result, becomes a single error entry holding
        /// ex.Message. EntryIndex stays unset.
        /// </summary>
        public JalneTroConnectResult CreateResultOnException(Exception ex, string inputFile)
        {
            var resultException = ex as ExecutionResultException;
            return new JalneTroConnectResult
            {
                InputFile = inputFile,
                Result = JalneTroConnectResult.ResultType.Error,
                Messages = resultException?.ExecutionResult?.GetAllMessages().ToArray() ?? new[] { new LogMessage(LogMessageType.Error, "Unexpected Error", ex.Message, null, ex, null) },
            };
        }
    }
}
