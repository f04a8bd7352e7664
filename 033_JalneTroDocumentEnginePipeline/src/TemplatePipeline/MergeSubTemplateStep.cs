/*
 * Runs conditional sub-template chains and merges their output into the main content. For each
 * configured SubTemplateChain it finds a condition evaluator by ConditionType and evaluates the
 * condition. When the condition holds, it executes that chain with the shared CreationContext and
 * collects the produced content with its id and order. All condition and chain results are merged
 * into one ExecutionResult, and the collected contents are handed once to the source template's
 * meta template for merging.
 */
using JalneTro.DocumentEngine.Pipeline.Infrastructure;
using JalneTro.Shared.NetStandard.Infrastructure;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace JalneTro.DocumentEngine.Pipeline.TemplatePipeline
{
    public class MergeSubTemplateStep : CreationChainStep
    {
        /// <summary>
        /// Holds the configuration for one sub-template: the condition text and the type that
        /// selects its evaluator, the sort order, the id, and the prebuilt chain that produces its
        /// content.
        /// </summary>
        public class SubTemplateChain
        {
            public string Condition { get; set; }

            public int Order { get; set; }

            public string ConditionType { get; set; }

            public string SubTemplateId { get; set; }

            public CreationChain Chain { get; set; }


            public override string ToString()
            {
                StringBuilder builder = new StringBuilder();
                RenderAsText(builder, "");
                return builder.ToString();
            }

            /// <summary>
            /// Writes this entry at offset, its fields two spaces deeper and the chain four spaces
            /// deeper; with offset "  ", for example, "Condition:" starts after four spaces.
            /// </summary>
            internal void RenderAsText(StringBuilder builder, string offset)
            {
                builder.Append(offset);
                builder.AppendLine("SubTemplateChain for " + SubTemplateId);
                offset += "  ";

                builder.Append(offset);
                builder.AppendLine("ConditionType: " + ConditionType);

                builder.Append(offset);
                builder.AppendLine("Condition: " + Condition);

                builder.Append(offset);
                builder.AppendLine($"Order: {Order}");

                Chain.RenderAsText(builder, offset + "  ");
            }
        }

        public MergeSubTemplateStep(IEnumerable<ISubTemplateConditionEvaluator> conditionEvaluators, SubTemplateChain[] subTemplateChains)
        {
            _subTemplateChains = subTemplateChains;
            // The order of this array decides which evaluator wins when several support the same
            // type.
            _conditionEvaluators = conditionEvaluators.ToArray();
        }

        public override ExecutionResult Execute(CreationContext context, ContentContainer content)
        {
            ExecutionResult result = ExecutionResult.OK();

            var subTemplates = new List<(string id, int order, ContentContainer content)>();
            IMetaTemplate mergingTemplate = context.SourceTemplate.MetaTemplate;
            foreach (var chain in _subTemplateChains)
            {
                var evaluator = GetEvaluator(chain.ConditionType);

                // "None" without an evaluator counts as satisfied; if some evaluator supports
                // "None", it is used instead.
                if (evaluator != null || chain.ConditionType == "None")
                {
                    var conditionResult = evaluator?.Evaluate(context, content, chain.Condition) ?? ExecutionResult.OK(true);
                    // The key "SubTemplate.<id>.Condition" keeps condition messages apart from the
                    // chain messages filed under "SubTemplate.<id>".
                    result.Merge(conditionResult, "SubTemplate." + chain.SubTemplateId + ".Condition");

                    if (conditionResult.Value)
                    {
                        CreationChain subTemplateChain = chain.Chain;
                        TemplateData templateData = subTemplateChain.SourceTemplate;

                        // The using declaration times everything up to the end of this if block,
                        // covering execution and collection of the result.
                        using var performanceStatisticsItem = PerformanceStatistics.MeasureTime("Chain", $"MergeSubTemplateStep: Execution of SubTemplate Chain. Template Id: {templateData.Id}");
                        // The sub chain runs on the same context as the parent step.
                        CreationContext mergedSubTemplate = subTemplateChain.Execute(context);

                        TemplateData createdTemplateData = mergedSubTemplate.ResultData;
                        // Contents are collected in configuration order, and the order value is
                        // passed along for the meta template to use.
                        subTemplates.Add((chain.SubTemplateId, chain.Order, createdTemplateData.Data));

                        result.Merge(mergedSubTemplate.Result, "SubTemplate." + chain.SubTemplateId);
                    }
                }
                else
                {
                    // An unknown condition type records an error, but the loop goes on with the
                    // remaining chains.
                    result.Merge(ExecutionResult.Error("SubConditionEvalutorMissing", $@"ConditionType ""{chain.ConditionType}""is not known. No evaluator registred."), "SubTemplate." + chain.SubTemplateId + ".Condition");
                }
            }

            // With no satisfied sub-templates the meta template is not called and the content
            // stays as it was.
            if (subTemplates.Any())
            {
                using var performanceStatisticsItem = PerformanceStatistics.MeasureTime("Chain", $"MergeSubTemplateStep: Merging result via Meta-Template {mergingTemplate.Name}");
                mergingTemplate.MergeSubTemplate(context, content, subTemplates);
            }

            return result;
        }

        private ISubTemplateConditionEvaluator GetEvaluator(string conditionType)
        {
            // Picks the first evaluator whose Supports returns true, or null when none does.
            return _conditionEvaluators.FirstOrDefault(evaluator => evaluator.Supports(conditionType));
        }

        private readonly SubTemplateChain[] _subTemplateChains;
        private readonly ISubTemplateConditionEvaluator[] _conditionEvaluators;

        public SubTemplateChain[] SubTemplateChains => _subTemplateChains;

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.AppendLine($@"MergeSubTemplateStep with {_subTemplateChains.Length} sub templates:");

            foreach (var tempalte in _subTemplateChains)
            {
                tempalte.RenderAsText(builder, "  ");
            }
            return builder.ToString();
        }

        public override string ShortReadableIdentifier => "MergeSubTemplateStep";
    }
}
