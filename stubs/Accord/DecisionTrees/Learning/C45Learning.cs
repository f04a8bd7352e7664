// Stand-in for Accord.NET's Accord.MachineLearning, which no registry serves: C4.5 learning of a
// decision tree over continuous attributes, as Accord takes every column when no variables are
// declared.

using System;
using System.Linq;

namespace Accord.MachineLearning.DecisionTrees.Learning
{
    public class C45Learning
    {
        /// <summary>
        /// How often one attribute may be tested on a path from the root to a leaf; zero means
        /// without limit.
        /// </summary>
        public int Join { get; set; } = 1;

        /// <summary>
        /// Maximum depth of the tree; zero means without limit.
        /// </summary>
        public int MaxHeight { get; set; }

        /// <summary>
        /// Zero: every attribute may enter the tree. Other values (a random subset in Accord) are
        /// not supported by this stand-in.
        /// </summary>
        public int MaxVariables { get; set; }

        /// <summary>
        /// Grows the tree top-down: each node splits its samples at the attribute and threshold
        /// with the highest information gain ratio, into "&lt;= threshold" and "&gt; threshold";
        /// a node becomes a leaf of its majority class when its samples share one class, no split
        /// gains information, or MaxHeight is reached.
        /// </summary>
        public DecisionTree Learn(double[][] x, int[] y)
        {
            if (MaxVariables != 0)
            {
                throw new NotSupportedException("MaxVariables other than 0 is not supported by this stand-in.");
            }

            if (x.Length == 0 || x.Length != y.Length)
            {
                throw new ArgumentException("Inputs and outputs must be non-empty and of the same length.");
            }

            var tree = new DecisionTree { Root = new DecisionNode(null) };
            var classes = y.Max() + 1;
            Split(tree.Root, x, y, classes, Enumerable.Range(0, x.Length).ToArray(), new int[x[0].Length], 0);
            return tree;
        }

        private void Split(DecisionNode node, double[][] x, int[] y, int classes, int[] samples, int[] usage, int height)
        {
            var counts = Count(y, samples, classes);
            var majority = Array.IndexOf(counts, counts.Max());

            if (counts[majority] == samples.Length || (MaxHeight > 0 && height >= MaxHeight))
            {
                node.Output = majority;
                return;
            }

            var entropy = Entropy(counts, samples.Length);
            var bestRatio = 0.0;
            var bestAttribute = -1;
            var bestThreshold = 0.0;

            for (var attribute = 0; attribute < usage.Length; attribute++)
            {
                if (Join > 0 && usage[attribute] >= Join)
                {
                    continue;
                }

                var sorted = samples.OrderBy(i => x[i][attribute]).ToArray();
                var below = new int[classes];
                var above = (int[])counts.Clone();

                for (var k = 0; k < sorted.Length - 1; k++)
                {
                    below[y[sorted[k]]]++;
                    above[y[sorted[k]]]--;

                    var value = x[sorted[k]][attribute];
                    var next = x[sorted[k + 1]][attribute];
                    if (value == next || double.IsNaN(value) || double.IsNaN(next))
                    {
                        continue;
                    }

                    int nBelow = k + 1, nAbove = sorted.Length - nBelow;
                    var gain = entropy
                               - (nBelow * Entropy(below, nBelow) + nAbove * Entropy(above, nAbove)) / sorted.Length;
                    var splitInfo = Entropy(new[] { nBelow, nAbove }, sorted.Length);
                    var ratio = gain / splitInfo;

                    if (gain > 1e-10 && ratio > bestRatio)
                    {
                        bestRatio = ratio;
                        bestAttribute = attribute;
                        bestThreshold = (value + next) / 2;
                    }
                }
            }

            if (bestAttribute < 0)
            {
                node.Output = majority;
                return;
            }

            node.Branches.AttributeIndex = bestAttribute;
            var left = new DecisionNode(node) { Comparison = ComparisonKind.LessThanOrEqual, Value = bestThreshold };
            var right = new DecisionNode(node) { Comparison = ComparisonKind.GreaterThan, Value = bestThreshold };
            node.Branches.Add(left);
            node.Branches.Add(right);

            usage[bestAttribute]++;
            Split(left, x, y, classes, samples.Where(i => x[i][bestAttribute] <= bestThreshold).ToArray(), usage, height + 1);
            Split(right, x, y, classes, samples.Where(i => x[i][bestAttribute] > bestThreshold).ToArray(), usage, height + 1);
            usage[bestAttribute]--;
        }

        private static int[] Count(int[] y, int[] samples, int classes)
        {
            var counts = new int[classes];
            foreach (var i in samples)
            {
                counts[y[i]]++;
            }

            return counts;
        }

        private static double Entropy(int[] counts, int total)
        {
            var entropy = 0.0;
            foreach (var c in counts)
            {
                if (c > 0)
                {
                    var p = c / (double)total;
                    entropy -= p * System.Math.Log(p, 2);
                }
            }

            return entropy;
        }
    }
}
