// Stand-in for Accord.NET's Accord.MachineLearning, which no registry serves: a node of a decision
// tree with the test that leads into it.

using System;
using System.Collections.ObjectModel;

namespace Accord.MachineLearning.DecisionTrees
{
    public enum ComparisonKind
    {
        None,
        Equal,
        NotEqual,
        GreaterThanOrEqual,
        GreaterThan,
        LessThan,
        LessThanOrEqual
    }

    /// <summary>
    /// The children of a node; all of them test the attribute at AttributeIndex.
    /// </summary>
    public class DecisionBranchNodeCollection : Collection<DecisionNode>
    {
        public int AttributeIndex { get; set; }
    }

    public class DecisionNode
    {
        internal DecisionNode(DecisionNode parent)
        {
            Parent = parent;
            Branches = new DecisionBranchNodeCollection();
        }

        public DecisionNode Parent { get; }

        /// <summary>
        /// Empty for a leaf.
        /// </summary>
        public DecisionBranchNodeCollection Branches { get; }

        /// <summary>
        /// The class a leaf decides; null on inner nodes.
        /// </summary>
        public int? Output { get; set; }

        /// <summary>
        /// The value the parent's attribute is compared with to enter this node.
        /// </summary>
        public double? Value { get; set; }

        public ComparisonKind Comparison { get; set; }

        public bool IsRoot => Parent == null;

        public bool IsLeaf => Branches.Count == 0;

        /// <summary>
        /// Whether the value of the parent's attribute passes this node's test.
        /// </summary>
        public bool Compute(double x)
        {
            switch (Comparison)
            {
                case ComparisonKind.Equal: return x == Value;
                case ComparisonKind.NotEqual: return x != Value;
                case ComparisonKind.GreaterThanOrEqual: return x >= Value;
                case ComparisonKind.GreaterThan: return x > Value;
                case ComparisonKind.LessThan: return x < Value;
                case ComparisonKind.LessThanOrEqual: return x <= Value;
                default: throw new InvalidOperationException("The root has no test.");
            }
        }

        public override string ToString()
        {
            return IsRoot ? "Root" : $"x[{Parent.Branches.AttributeIndex}] {Comparison} {Value}";
        }
    }
}
