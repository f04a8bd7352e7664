/*
 * Holds the root template with its pipeline version, and offers pre-order traversal with optional
 * de-duplication, removal of nodes by type at every depth and a text rendering of the tree.
 */
using JalneTro.DocumentEngine.Pipeline.Infrastructure;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace JalneTro.DocumentEngine.Pipeline.TemplatePipeline
{
    public class TemplateTree : KeyValueStore
    {
        public TemplateTree(PipelineVersion version, Template root)
        {
            this.Root = root;
            this.Version = version;
        }

        public Template Root { get; }

        public PipelineVersion Version { get; }

        public override string ToString()
        {
            StringBuilder tree = new StringBuilder("TemplateTree");

            RenderItem(tree, Root, "");

            return tree.ToString();
        }

        /// <summary>
        /// Each child line gets the accumulated offset and "|-", and its own children go one "| "
        /// deeper; a configuration under a function under the root, for example, renders as "|
        /// |-Configuration: c1".
        /// </summary>
        private void RenderItem(StringBuilder builder, TemplateTreeItem item, string offset)
        {
            builder.AppendLine(item.ToString());

            foreach (var child in item.Children)
            {
                builder.Append(offset);
                builder.Append("|-");
                RenderItem(builder, child, offset + "| ");
            }
        }

        public IEnumerable<T> All<T>(bool distinctResultSet) where T : TemplateTreeItem
        {
            // The order is pre-order: each item comes before its descendants, and siblings keep
            // list order. The sequence is lazy and reflects the tree as it is when enumerated.
            IEnumerable<T> all = All(Root).OfType<T>();

            // Duplicates are decided by TemplateTreeItem.Equals, which compares runtime type and
            // Id; the first occurrence in pre-order is kept and a list is returned.
            if (distinctResultSet)
            {
                var hashSet = new HashSet<T>();
                var newList = new List<T>();
                foreach (var item in all)
                {
                    if (hashSet.Add(item))
                        newList.Add(item);
                }
                return newList;
            }

            return all;
        }

        private IEnumerable<TemplateTreeItem> All(TemplateTreeItem root)
        {
            return root.Children.SelectMany(item => All(item)).Prepend(root);
        }

        public void RemoveAll<T>(TemplateTreeItem item) where T : TemplateTreeItem
        {
            // Children are cleaned before the T children are removed, so matches at every depth
            // go, while the given item itself is never removed.
            item.Children.ForEach(t => RemoveAll<T>(t));
            item.Children.RemoveAll(t => t is T);
        }
    }
}
