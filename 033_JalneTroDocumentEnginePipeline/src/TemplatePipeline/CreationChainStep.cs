/*
 * Base for chain steps: each step receives the shared creation context and the current content,
 * and reports an ExecutionResult.
 */
using JalneTro.Shared.NetStandard.Infrastructure;


namespace JalneTro.DocumentEngine.Pipeline.TemplatePipeline
{
    public abstract class CreationChainStep
    {
        public abstract string ShortReadableIdentifier { get; }

        public abstract ExecutionResult Execute(CreationContext context, ContentContainer content);
    }
}
