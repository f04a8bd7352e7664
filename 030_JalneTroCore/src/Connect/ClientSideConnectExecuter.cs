/*
 * Supplies the client-side answers that the ConnectExecuter base class asks for: organization,
 * profile and template lookups go through a repository proxy, the pipeline helper and connect
 * commander are client-side types, and the owner window handle is the one given to the
 * constructor. The constructor stores the proxy and handle and passes the template-not-found
 * callback on to the base class. Most lookups report a missing item as an OK result holding null,
 * sometimes with a warning, rather than as an error. UpdateDocument is the one method here that
 * returns an Error, when the parsed document carries no template id.
 */
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.PipelineComponents;
using JalneTro.DocumentEngine.Connect;
using JalneTro.DocumentEngine.Helpers;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using TemplatePipeline = JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.Shared.Connect;
using JalneTro.Shared.Document.Pipeline;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.NetStandard.Infrastructure;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Practices.ServiceLocation;
using JalneTro.DocumentEngine;
using JalneTro.Shared.Helper;
using JalneTro.Core.Helper;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;

namespace JalneTro.Core.Connect
{
    public class ClientSideConnectExecuter : ConnectExecuter
    {
        /// <summary>
        /// Backs the profile lookups, the template lookups, the tag filter and the pipeline helper;
        /// the organization lookup fetches its own proxy from the service locator instead.
        /// </summary>
        private readonly IRepositoryProxy _repositoryProxy;
        /// <summary>
        /// Handed back unchanged by GetOwnerHandle; it may be null.
        /// </summary>
        private readonly IntPtr? _windowHandle;

        public ClientSideConnectExecuter(IRepositoryProxy repositoryProxy, IntPtr? windowHandle,
            Action<JalneTroConnectAnalyser.ConnectAnalysis, CreateDocumentDelegate> onTemplateNotFound = null)
            : base(onTemplateNotFound)
        {
            _repositoryProxy = repositoryProxy;
            _windowHandle = windowHandle;
        }

        protected override async Task<ExecutionResult<Guid?>> ResolveOrganizationIdAsync(string organization)
        {
            // The query string is split into a field id and a value, and each organization unit
            // container is searched for a field matching both, ignoring case.
            var (queryField, queryValue) = JalneTroConnectAnalyser.AnalyseConnectQuery(organization);
            if (!string.IsNullOrWhiteSpace(queryField))
            {
                var repositoryProxy = ServiceLocator.Current.GetInstance<IRepositoryProxy>();
                var organizations = new List<Guid>();
                foreach (var ouContainer in repositoryProxy.GetOrganizationUnitContainers(
                    repositoryProxy.GetAllOrganizationUnits(false).Select(ou => ou.Id)))
                {
                    if (ouContainer.Fields
                        .Where(x => x.Field != null &&
                                    x.Field.Text != null &&
                                    x.Field.FieldId.ToLowerInvariant() == queryField.ToLowerInvariant() &&
                                    x.Field.Text.ToLowerInvariant() == queryValue.ToLowerInvariant()).ToList().Any())
                    {
                        organizations.Add(ouContainer.OrganizationUnit.Id);
                    }
                }

                // Every outcome is OK. With exactly one match its id is returned; with two or more
                // matches the first id is returned plus a warning; with none, null is returned
                // plus a warning.
                if (organizations.Count == 1)
                    return ExecutionResult.OK((Guid?)organizations.First());
                else if (organizations.Count > 1)
                    return ExecutionResult.OK((Guid?)organizations.First()).AddWarning("ConnectQuery", "Connect Query returned multiple OEs. First one is used.");
                else
                    return ExecutionResult.OK((Guid?)null).AddWarning("ConnectQuery", "Connect Query returned no OE.");
            }

            // Reached when the query yields no field id, for example a blank organization string.
            return ExecutionResult.OK((Guid?)null).AddWarning("ConnectQuery", "Invalid connect query for OU");
        }

        protected override ExecutionResult<Guid?> ResolveProfile(string profileId)
        {
            return ExecutionResult.OK(_repositoryProxy.GetProfileByTitle(profileId)?.Id);
        }

        protected override async Task<(bool didWork, TemplateIds? templateIds)>
            ResolveTagFilterAsync(List<string> templateTagFilter, int? lcid)
        {
            var newFilter = new TemplateFilter(_repositoryProxy, true, templateTagFilter);
            if (lcid.HasValue)
                newFilter.SelectedDocumentLanguage = lcid.Value;
            // Filters templates by the tag list and, when given, by language; filterInformation is
            // not used further.
            var templates = newFilter.GetResults(out var filterInformation).Select(x => x.Template);
            var newTemplate = templates.SingleOrDefault(true);
            // A template is returned only when the SingleOrDefault overload yields one and it is
            // published. Otherwise the tuple only reports whether any template matched the filter.
            if (newTemplate?.IsPublished == true)
                return (TemplatesFound: true, SelectedTemplate: TemplateIds.Create(newTemplate.TemplateId, newTemplate.Id));
            return (TemplatesFound: templates.Any(), SelectedTemplate: null);
        }

        protected override ExecutionResult<Guid?> ValidateProfileId(Guid specifiedProfile)
        {
            // Keeps the given id only if the proxy knows that profile; otherwise the result is OK
            // with null.
            return ExecutionResult.OK(this._repositoryProxy.GetProfile(specifiedProfile) == null
                ? (Guid?) null
                : specifiedProfile);
        }

        protected override ConnectCommander GetConnectCommander()
        {
            return new ClientSideConnectCommander();
        }

        protected override IntPtr? GetOwnerHandle()
        {
            return _windowHandle;
        }

        protected override int GetLanguageForTemplate(TemplateIds templateId, int? languageLcid, CreationMode mode)
        {
            // An explicit LCID wins; without one, the first language the template lists as
            // supported is used.
            return languageLcid ?? _repositoryProxy.GetTemplate(templateId, mode).SupportedLanguages.First();
        }

        protected override JalneTroPipelineHelper GetPipelineHelper()
        {
            return new ClientSideJalneTroPipeline(this._repositoryProxy);
        }

        protected override async Task<ExecutionResult<TemplatePipeline.CreationContext>> UpdateDocument(
            string inputFilePath,
            ConnectCommander commander,
            JalneTroConnectAnalyser.ConnectAnalysis entry)
        {
            // Template, meta template, sender and data all come from parsing the document location
            // in the connect arguments, not from inputFilePath.
            var result = new DocumentParser().Parse(entry.Connect.Arguments.DocumentLocation);
            if (result.TemplateId == Guid.Empty)
            {
                return ExecutionResult<TemplatePipeline.CreationContext>.Error("UpdateDocument", "Template Id not found");
            }
            var pipeline = GetPipelineHelper();
            // An unknown meta template yields an empty content type instead of null.
            var metaTemplateContent = pipeline.GetMetaTemplate(result.MetaTemplateId)?.ContentType ?? string.Empty;
            var contentContainer = new ContentContainer(result.DocumentData, metaTemplateContent);
            // Runs the document functions with the single command "ConnectUpdate" against the
            // published ids of the parsed template.
            IDocumentFunctionArgs args = new DocumentFunctionArgs
            {
                DocumentData = result.DocumentData,
                TemplateId = TemplateIds.Published(result.TemplateId),
                Sender = result.SenderType,
                MetaTemplateId = result.MetaTemplateId,
                Commands = new[] { "ConnectUpdate" }
            };
            return ExecutionResult.OK(pipeline.ExecuteDocumentFunctions(contentContainer, args, entry.Connect));
        }
        protected override TemplatePipeline.CreationContext ExecuteChain(TemplatePipeline.CreationChain chain, TemplatePipeline.CreationContext context)
        {
            // The base chain runs inside ThreadHelper.ExecuteAsSTA rather than directly on the
            // calling thread.
            return ThreadHelper.ExecuteAsSTA(() => base.ExecuteChain(chain, context));
        }

        protected override bool ValidateTemplateId(TemplateIds templateIds)
        {
            // Only the published form of the template is checked, so an id that exists only in
            // another creation mode fails.
            return this._repositoryProxy.GetTemplate(templateIds, CreationMode.Published) != null;
        }
    }
}
