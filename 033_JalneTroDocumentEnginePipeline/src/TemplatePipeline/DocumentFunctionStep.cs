/*
 * Adapts a loaded document function into a chain step. It passes along the configuration string
 * the chain builder merged for it, together with the context and content.
 */
using JalneTro.Shared.NetStandard.Infrastructure;

namespace JalneTro.DocumentEngine.Pipeline.TemplatePipeline
{
    public class DocumentFunctionStep : CreationChainStep
    {
        public DocumentFunctionStep(IDocumentFunction documentFunction, string configuration)
        {
            DocumentFunction = documentFunction;
            Configuration = configuration;
        }

        public string Configuration { get; }

        public IDocumentFunction DocumentFunction { get; }

        public override ExecutionResult Execute(CreationContext context, ContentContainer content)
        {
            return DocumentFunction.Execute(context, content, Configuration);
        }

        public override string ToString() => $"Docfunction :{DocumentFunction.Name} ({DocumentFunction.Id}) ";

        /// <summary>
        /// The display name labels timing and error contexts during execution, while ToString,
        /// showing name and id, is used when the chain is rendered.
        /// </summary>
        public override string ShortReadableIdentifier => DocumentFunction.DisplayName;
    }
}
