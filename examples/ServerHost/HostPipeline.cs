using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JalneTro.DocumentEngine.Connect;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.PipelineComponents;
using JalneTro.Shared.Connect;
using JalneTro.Shared.Document.Pipeline;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.NetStandard.Infrastructure;
using JalneTro.Shared.Repository;

namespace JalneTro.Examples.ServerHost
{
    /// <summary>
    /// The pipeline over the host's one template: every meta template and composed module is
    /// enabled, and the chain's services get the host's repositories.
    /// </summary>
    public class HostPipelineHelper : JalneTroPipelineHelper
    {
        private readonly HostTemplate _template;

        public HostPipelineHelper(IEnumerable<IFunctionModule> modules, HostTemplate template) : base(modules)
        {
            this._template = template;
        }

        public override string GetMetaTemplateIdFor(Guid internalTemplateId) => this._template.MetaTemplateId.ToString();

        public override byte[] LoadTemplateContent(string id) => this._template.Content;

        public override bool IsMetaTemplateDisabled(Guid id) => false;

        public override bool IsDfActive(string dfId) => true;

        /// <summary>
        /// The host keeps one published version of its template, so the mode does not matter.
        /// </summary>
        public override ITemplate LoadTemplate(TemplateIds templateId, CreationMode mode) =>
            (templateId.TemplateId ?? templateId.InternalTemplateId) == this._template.Id ? this._template : null;

        public override CreationContext GetLegacyServices(TemplateTree templateTree, CreationChain chain, JalneTroConnect connect, IDocumentFunctionArgs documentFunctionArgs)
        {
            var services = base.GetLegacyServices(templateTree, chain, connect, documentFunctionArgs);
            services.AddService<IDataRepositoryRegistration>(HostRepository.Instance);
            return services;
        }
    }

    /// <summary>
    /// Runs Connect requests that create documents from the host's template; the host has no
    /// saved documents, profiles, organisation units or template tags to resolve.
    /// </summary>
    public class HostConnectExecuter : ConnectExecuter
    {
        private readonly HostPipelineHelper _pipeline;

        public HostConnectExecuter(HostPipelineHelper pipeline) : base(null)
        {
            this._pipeline = pipeline;
        }

        protected override Task<ExecutionResult<CreationContext>> UpdateDocument(string inputFilePath, ConnectCommander commander, JalneTroConnectAnalyser.ConnectAnalysis entry) =>
            Task.FromResult(ExecutionResult<CreationContext>.Error("Connect.UpdateNotSupported", "This host only creates new documents."));

        protected override ConnectCommander GetConnectCommander() => new HostConnectCommander();

        protected override IntPtr? GetOwnerHandle() => null;

        protected override int GetLanguageForTemplate(TemplateIds templateId, int? languageLcid, CreationMode mode) =>
            languageLcid ?? HostRepository.Instance.DefaultDocumentLcid;

        protected override JalneTroPipelineHelper GetPipelineHelper() => this._pipeline;

        protected override bool ValidateTemplateId(TemplateIds templateIds) => this._pipeline.LoadTemplate(templateIds, CreationMode.Published) != null;

        protected override Task<ExecutionResult<Guid?>> ResolveOrganizationIdAsync(string organization) =>
            Task.FromResult(ExecutionResult<Guid?>.Error("Connect.UnknownOrganization", $"Unknown organisation unit '{organization}'."));

        protected override ExecutionResult<Guid?> ValidateProfileId(Guid specifiedProfile) =>
            ExecutionResult<Guid?>.Error("Connect.UnknownProfile", $"Unknown profile '{specifiedProfile}'.");

        protected override ExecutionResult<Guid?> ResolveProfile(string profileId) =>
            ExecutionResult<Guid?>.Error("Connect.UnknownProfile", $"Unknown profile '{profileId}'.");

        protected override Task<(bool didWork, TemplateIds? templateIds)> ResolveTagFilterAsync(List<string> templateTagFilter, int? lcid) =>
            Task.FromResult((false, (TemplateIds?)null));
    }

    /// <summary>
    /// The Connect commands of the document engine, as they stand.
    /// </summary>
    public class HostConnectCommander : ConnectCommander
    {
    }
}
