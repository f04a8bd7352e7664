/*
 * A template-tree node for one document function; its only allowed children are Configuration
 * nodes. ExecutionOrder decides where its step lands when the chain builder sorts function steps.
 */
using System;
using System.Linq;

namespace JalneTro.DocumentEngine.Pipeline.TemplatePipeline
{
    public class DocumentFunction : TemplateTreeItem
    {
        public DocumentFunction(string id, int executionOrder, params TemplateTreeItem[] children) : base(id, children)
        {
            if (!children.All((TemplateTreeItem c) => c is Configuration))
                throw new ArgumentException("A DocumentFunction can only have children of type Configuration.", nameof(children));

            ExecutionOrder = executionOrder;
        }

        public int ExecutionOrder { get; }
    }
}
