/*
 * A leaf node of the template tree naming one configuration of a document function. The
 * constructor rejects any children with ArgumentException.
 */
using System;

namespace JalneTro.DocumentEngine.Pipeline.TemplatePipeline
{
    public class Configuration : TemplateTreeItem
    {
        public Configuration(string id, params TemplateTreeItem[] children) : base(id, children)
        {
            if (children.Length > 0)
            {
                throw new ArgumentException("A Configuration can't have any children", nameof(children));
            }
        }

        public static Configuration Create(string id) => new Configuration(id);
    }
}
