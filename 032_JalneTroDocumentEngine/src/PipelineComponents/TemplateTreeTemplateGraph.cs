/*
 * A graph of Template nodes, each keyed by its string Id, with untyped edge values.
 */
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.Shared.NetStandard.Collections;

namespace JalneTro.DocumentEngine.PipelineComponents
{
    public class TemplateTreeTemplateGraph : Graph<string, Template, object>
    {
        public TemplateTreeTemplateGraph() : base(t => t.Id)
        {
        }
    }
}
