// Stand-in for Accord.NET's Accord.MachineLearning, which no registry serves: a decision tree that
// decides a class by walking its nodes from the root.

using System;
using System.Linq;

namespace Accord.MachineLearning.DecisionTrees
{
    public class DecisionTree
    {
        internal DecisionTree()
        {
        }

        public DecisionNode Root { get; internal set; }

        /// <summary>
        /// Follows, from the root, the branch whose test holds for the input's value of the
        /// attribute its parent branches on, and returns the class of the leaf reached.
        /// </summary>
        public int Decide(double[] input)
        {
            var current = Root;
            while (current != null)
            {
                if (current.IsLeaf)
                {
                    return current.Output ?? -1;
                }

                var value = input[current.Branches.AttributeIndex];
                current = current.Branches.FirstOrDefault(b => b.Compute(value));
            }

            throw new InvalidOperationException("The tree is degenerated: no branch accepts the input.");
        }

        public int[] Decide(double[][] input)
        {
            return input.Select(x => Decide(x)).ToArray();
        }
    }
}
