/*
 * Wraps exactly one Template as a tree node's only child and adds the order, relation type and
 * condition used when it is merged.
 */
using System.Linq;

namespace JalneTro.DocumentEngine.Pipeline.TemplatePipeline
{
    public class SubTemplate : TemplateTreeItem
    {
        public SubTemplate(string id, Template template, int order = 0, string relationType = "Composition", string condition = null, string conditionType = "None")
            : base(id, template)
        {
            this.Condition = condition;
            this.ConditionType = conditionType;
            this.Order = order;
            this.RelationType = relationType;
        }

        public string Condition { get; }

        public string ConditionType { get; }

        public string RelationType { get; }

        public int Order { get; }

        /// <summary>
        /// Single throws unless there is exactly one child, so adding or removing children breaks
        /// this accessor.
        /// </summary>
        public Template Template => (Template)Children.Single();
    }
}
