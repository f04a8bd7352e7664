/*
 * An ordered list of steps, plus the template and data they start from. Execute hands every step
 * the same ContentContainer, so each step works on what the earlier steps left behind. It stops at
 * a cancelled result and wraps the final content in a new TemplateData with a fresh GUID id,
 * reusing the source template's meta template and its configuration. RenderAsText prints the chain
 * as an indented tree with sub-chains nested inside.
 */
using System.Collections.Generic;
using System.Text;
using JalneTro.Shared.NetStandard.Infrastructure;

using JalneTro.DocumentEngine.Pipeline.Infrastructure;

namespace JalneTro.DocumentEngine.Pipeline.TemplatePipeline
{
    public class CreationChain
    {
        private ContentContainer _sourceData;

        public CreationChain(PipelineVersion version)
        {
            Version = version;
        }

        public List<CreationChainStep> Steps { get; } = new List<CreationChainStep>();

        public ContentContainer SourceData
        {
            // Data set explicitly wins. Otherwise the source template's data is used, or null when
            // there is no source template.
            get => _sourceData ?? SourceTemplate?.Data;
            set => _sourceData = value;
        }

        public TemplateData SourceTemplate { get; set; }

        public PipelineVersion Version { get; }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            RenderAsText(sb, "");
            return sb.ToString();
        }

        public void RenderAsText(StringBuilder builder, string offset)
        {
            builder.Append(offset);
            builder.AppendLine("CreationChain");
            builder.Append(offset);
            // This line needs SourceTemplate and its MetaTemplate to be set.
            builder.AppendLine("Source: " + (SourceTemplate.Id) + " with Meta: " + (SourceTemplate.MetaTemplate.Id));

            foreach (var step in Steps)
            {
                // Sub-template steps are not printed themselves; their sub-chains are rendered two
                // spaces deeper instead.
                if (step is MergeSubTemplateStep steps)
                {
                    foreach (var subChain in steps.SubTemplateChains)
                    {
                        subChain.RenderAsText(builder, offset + "  ");
                    }
                }
                else
                {
                    builder.Append(offset);
                    builder.Append("  ");
                    builder.Append(step.ToString());
                    builder.AppendLine();
                }
            }
        }

        public CreationContext Execute(CreationContext context)
        {
            TemplateData mergedTemplate;
            var result = ExecutionResult.OK();
            using (PerformanceStatistics.MeasureTime("Overall", "Execution of CreationChain"))
            {
                // Never reassigned: every step receives this one container, and whatever it holds
                // at the end becomes the result content.
                var currentData = SourceData;

                foreach (var step in Steps)
                {
                    using (PerformanceStatistics.MeasureTime("DocumentEngine.Execution.Step", step.ShortReadableIdentifier))
                    {
                        try
                        {
                            result.Merge(step.Execute(context, currentData), step.ShortReadableIdentifier);
                            // Checked after each merge, so a CancelStep ends the loop before any
                            // later step runs.
                            if (result.IsCancelled)
                            {
                                break;
                            }
                        }
                        catch (System.Exception ex)
                        {
                            // An exception becomes an error entry tagged with the step's
                            // identifier, and the loop continues with the next step.
                            result.AddError("CreationChain.Execute.UnexpectedError",
                                            Resource.UnexpectedError + "\r\n" + ex.Message + " (" + ex.GetType().Name + ")",
                                            context: step.ShortReadableIdentifier,
                                            exception: ex);
                        }
                    }
                }

                // The result template is built even after a cancellation or errors, so ResultData
                // is set on every run.
                mergedTemplate = new TemplateData(SourceTemplate.MetaTemplate, SourceTemplate.MetaTemplateConfiguration, System.Guid.NewGuid().ToString(), currentData);
            }

            // Results are written into the given context, which is also the return value.
            context.Result = result;
            context.ResultData = mergedTemplate;

            return context;
        }
    }
}
