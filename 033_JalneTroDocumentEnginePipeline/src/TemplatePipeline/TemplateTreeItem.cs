/*
 * Forms the base node of the template tree, with an Id, an ordered mutable list of children,
 * equality by runtime type and Id, and recursive removal of children that match a predicate.
 */
using JalneTro.DocumentEngine.Pipeline.Infrastructure;
using System.Linq;

namespace JalneTro.DocumentEngine.Pipeline.TemplatePipeline
{
    public abstract class TemplateTreeItem : KeyValueStore
    {
        public TemplateTreeItem(string id, params TemplateTreeItem[] children)
        {
            // Children is a new list, so later changes to it do not touch the caller's array.
            this.Children = children.ToList();
            this.Id = id;
        }

        public System.Collections.Generic.List<TemplateTreeItem> Children { get; }

        public string Id { get; }

        public override bool Equals(object obj)
        {
            // Items of different concrete types with the same Id are not equal.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            return ((TemplateTreeItem)obj).Id == Id;
        }

        public override int GetHashCode()
        {
            // A null Id throws here, so such items cannot go into hash sets.
            return Id.GetHashCode();
        }

        public override string ToString()
        {
            return this.GetType().Name + ": " + Id;
        }

        public virtual int RemoveChildren<T>(System.Predicate<T> condition, bool recursive = true) where T : TemplateTreeItem
        {
            int recCount = 0;

            // Walking backwards keeps RemoveAt from shifting the indices still to be visited.
            for (int i = this.Children.Count - 1; i >= 0; i--)
            {
                var item = this.Children[i];

                if (item is T t)
                {
                    // A matching item is removed with its whole subtree, without descending into
                    // it.
                    if (condition(t))
                    {
                        this.Children.RemoveAt(i);
                    }
                    else if (recursive)
                    {
                        // The recursive call uses the default flag, true, which is the only case
                        // that reaches it.
                        recCount += item.RemoveChildren(condition);
                    }
                }
                else if (recursive)
                {
                    recCount += item.RemoveChildren(condition);
                }
            }

            return recCount;
        }
    }
}
