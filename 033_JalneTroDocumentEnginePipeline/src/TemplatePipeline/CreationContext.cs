/*
 * Per-run state for executing a creation chain. It holds the source template and pipeline version
 * set at construction, plus the result and merged output that CreationChain.Execute fills in
 * through the internal setters. Being a ServiceContainer, it also carries services.
 */
namespace JalneTro.DocumentEngine.Pipeline.TemplatePipeline
{
    using JalneTro.Shared.NetStandard.Infrastructure;

    using global::JalneTro.DocumentEngine.Pipeline.Infrastructure;

    public class CreationContext : ServiceContainer
    {
        public CreationContext(TemplateData sourceTemplate, PipelineVersion version)
        {
            SourceTemplate = sourceTemplate;
            Version = version;
        }

        public TemplateData SourceTemplate { get; }
        public TemplateData ResultData { get; internal set; }
        public ExecutionResult Result { get; internal set; }
        public PipelineVersion Version { get; }
    }
}
