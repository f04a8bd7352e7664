/*
 * Defines a template node that names its meta template and configuration, and whose children may
 * only be nested templates, document functions or sub-templates.
 */
using System;
using System.Linq;

namespace JalneTro.DocumentEngine.Pipeline.TemplatePipeline
{
    public class Template : TemplateTreeItem
    {
        public Template(string id, string metaTemplateId, string metaTemplateConfiguration, params TemplateTreeItem[] children)
            : base(id, children)
        {
            // Children are checked only here; children added later through Children are not
            // validated.
            if (!children.All(c => c is Template || c is DocumentFunction || c is SubTemplate))
            {
                throw new ArgumentException("A Template can only have children of type Template or DocumentFunction");
            }

            this.MetaTemplateId = metaTemplateId;
            this.MetaTemplateConfiguration = metaTemplateConfiguration;
        }

        public string MetaTemplateId { get; }

        public string MetaTemplateConfiguration { get; }

        public static Template Create(string templateId, string metaTemplateId, string metaTemplateConfiguration)
        {
            // Creates a template with no children; the fluent extensions can add them afterwards.
            return new Template(templateId, metaTemplateId, metaTemplateConfiguration);
        }
    }
}
