/*
 * Turns a TemplateTree into a serializable OOTemplateTree, copying the tree's creation mode and
 * version and recursively converting each template: Template children go into BasedOn, Composition
 * sub-templates into SubTemplates.
 */
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.Shared.Document.Pipeline;
using System;
using System.Linq;

namespace JalneTro.DocumentEngine.PipelineComponents
{
    public static class TemplateTreeConverter
    {
        /// <summary>
        /// Converts the TemplateTree into a serializable class.
        /// </summary>
        public static OOTemplateTree GetSerializeableTree(this TemplateTree tree)
        {
            var result = new OOTemplateTree
            {
                Root = GetSerializableTemplate(tree.Root),
                CreationMode = tree.GetValue<CreationMode>(),
                PipelineVersion = tree.Version
            };
            return result;
        }

        /// <summary>
        /// Helper to convert a single Template into a serializable one.
        /// </summary>
        private static OOTemplate GetSerializableTemplate(Template item)
        {
            var temp = new OOTemplate();

            temp.tId = item.GetValue<Guid>("TemplateId");
            // item.Id must be a Guid string, or Guid.Parse throws a FormatException.
            temp.internalTId = Guid.Parse(item.Id);
            foreach (var child in item.Children.OfType<Template>())
            {
                temp.BasedOn.Add(GetSerializableTemplate(child));
            }

            // SubTemplate children with any relation type other than "Composition" are left out of
            // the result.
            foreach (var subTemplate in item.Children.OfType<SubTemplate>().Where(x => x.RelationType == "Composition"))
            {
                temp.SubTemplates.Add(GetSerializableTemplate(subTemplate.Template));
            }

            return temp;
        }
    }
}
