/*
 * Defines a pluggable check for sub-template conditions: an evaluator reports which condition
 * types it supports, then evaluates a condition string against context and content.
 */
using JalneTro.Shared.NetStandard.Infrastructure;

namespace JalneTro.DocumentEngine.Pipeline.TemplatePipeline
{
    public static class SubTemplateConditionType
    {
        public const string None = "None";
    }

    public interface ISubTemplateConditionEvaluator
    {
        bool Supports(string conditionType);
        ExecutionResult<bool> Evaluate(CreationContext context, ContentContainer content, string condition);
    }
}
