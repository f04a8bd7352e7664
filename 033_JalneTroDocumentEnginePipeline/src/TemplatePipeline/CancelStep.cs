/*
 * A chain step that always returns a cancelled result, which makes CreationChain.Execute stop
 * there; its identifier is the default ToString, the type name.
 */
using JalneTro.Shared.NetStandard.Infrastructure;

namespace JalneTro.DocumentEngine.Pipeline.TemplatePipeline
{
    public class CancelStep : CreationChainStep
    {
        public override ExecutionResult Execute(CreationContext context, ContentContainer content)
        {
            // document kind unknown currently - cannot be generated
            return ExecutionResult.Cancelled();
        }

        public override string ShortReadableIdentifier => ToString();
    }
}
