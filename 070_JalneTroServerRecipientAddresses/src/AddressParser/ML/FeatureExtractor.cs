/*
 * Turns a token into a fixed-length number vector for a decision tree, and renders a trained tree
 * back as text. The constructor builds an ordered list: token length, then nine measures, each
 * taken on the token and on the two tokens after and before it, 46 features in all. A feature's
 * position in that list is its column in ExtractFeatures and the attribute index that
 * RenderDecision maps back to a name.
 */
using Accord.MachineLearning.DecisionTrees;
using JalneTro.Server.RecipientAddresses.AddressParser.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace JalneTro.Server.RecipientAddresses.AddressParser.ML
{
    public class FeatureExtractor
    {
        public List<Feature> Features { get; private set; }

        public FeatureExtractor()
        {
            // Changing the order or count of features makes the vectors unusable by a tree trained
            // on the old list, because the tree reads columns by index.
            Features = new List<Feature>();

            Features.Add(new DelegateFeature(token => token.Value.Length, "length"));
            // The share of characters that are letters or digits. For example, "A12b-" gives 4/5 =
            // 0.8. An empty value gives 0/0, which is NaN.
            Features.AddRange(AddLookaheadAndBehind(token => token.Value.Count(c => Char.IsLetterOrDigit(c)) / (double)token.Value.Length, 2, 2, "alphanumeric"));
            Features.AddRange(AddLookaheadAndBehind(token => token.Value.Count(c => Char.IsNumber(c)) / (double)token.Value.Length, 2, 2, "numeric"));
            Features.AddRange(AddLookaheadAndBehind(token => token.Value.Count(c => Char.IsLetter(c)) / (double)token.Value.Length, 2, 2, "letters"));
            Features.AddRange(AddLookaheadAndBehind(token => token.Value.Count(c => Char.IsUpper(c)) / (double)token.Value.Length, 2, 2, "uppercase"));
            // Yes-or-no lookups become 1 or 0 so they fit the numeric vector.
            Features.AddRange(AddLookaheadAndBehind(BoolFeature(token => CountryPrefix.HasPrefix(token.Value, out _, out _)), 2, 2, "countryPrefix"));
            Features.AddRange(AddLookaheadAndBehind(BoolFeature(token => FornameList.IsName(token.Value)), 2, 2, "forename"));
            Features.AddRange(AddLookaheadAndBehind(BoolFeature(token => SalutationList.IsSalutation(token.Value)), 2, 2, "saluation"));
            Features.AddRange(AddLookaheadAndBehind(BoolFeature(token => CompanyList.IsCompanyExpression(token.Value)), 2, 2, "company"));
            Features.AddRange(AddLookaheadAndBehind(BoolFeature(token => CountryPrefix.IsCountryName(token.Value, out _)), 2, 2, "country"));
        }

        public double ExtractFeature(Token token, string featureName)
        {
            // Matches the exact name. First throws if no feature has that name.
            return Features.First(f => f.Name == featureName).Score(token);
        }

        private Func<Token, double> BoolFeature(Func<Token, bool> feature)
        {
            return token => feature(token) ? 1 : 0;
        }

        /// <summary>
        /// Yields the base feature, then its lookahead copies, then its lookbehind copies. With 2,
        /// 2 and "numeric", that gives numeric, numeric_la1, numeric_la2, numeric_lb1 and
        /// numeric_lb2.
        /// </summary>
        private IEnumerable<Feature> AddLookaheadAndBehind(Func<Token, double> feature, int lookBehind, int lookAhead, string name)
        {
            yield return new DelegateFeature(token => feature(token), name);

            for (var i = 1; i <= lookAhead; i++)
            {
                yield return new DelegateFeature(LookaheadFeature(feature, i), $"{name}_la{i}");
            }

            for (var i = 1; i <= lookBehind; i++)
            {
                yield return new DelegateFeature(LookbehindFeature(feature, i), $"{name}_lb{i}");
            }
        }

        public double[] ExtractFeatures(Token token)
        {
            return Features.Select(f => f.Score(token)).ToArray();
        }

        public string RenderDecisionTree(DecisionTree decisions)
        {
            StringBuilder sb = new StringBuilder();
            RenderDecision(decisions.Root, sb, 0);
            return sb.ToString();
        }

        /// <summary>
        /// Walks the tree depth-first, indenting four spaces per level. The root prints its own
        /// text, a leaf prints "=&gt;" and its category, and any other node prints the test that
        /// leads to it, such as "length &lt;= 3.5".
        /// </summary>
        private void RenderDecision(DecisionNode node, StringBuilder output, int level)
        {
            output.Append(' ', level * 4);
            if (node.IsRoot)
            {
                output.AppendLine(node.ToString());
            }
            else if (node.IsLeaf)
            {
                output.AppendLine("=>" + ((TokenCategory)node.Output).ToString());
            }
            else
            {
                // The attribute being tested is stored in the parent's branch set, and its index
                // is a position in Features.
                var featureName = Features[node.Parent.Branches.AttributeIndex].Name;
                output.Append(featureName);
                switch (node.Comparison)
                {
                    case ComparisonKind.Equal:
                        output.Append(" = ");
                        break;
                    case ComparisonKind.GreaterThan:
                        output.Append(" > ");
                        break;
                    case ComparisonKind.GreaterThanOrEqual:
                        output.Append(" >= ");
                        break;
                    case ComparisonKind.LessThan:
                        output.Append(" < ");
                        break;
                    case ComparisonKind.LessThanOrEqual:
                        output.Append(" <= ");
                        break;
                    case ComparisonKind.NotEqual:
                        output.Append(" != ");
                        break;
                    default:
                        throw new NotSupportedException();
                }

                output.AppendLine(node.Value?.ToString() ?? "");
            }

            foreach (var branch in node.Branches)
            {
                RenderDecision(branch, output, level + 1);
            }
        }

        /// <summary>
        /// Steps forward through NextToken the given number of times and scores the token it
        /// reaches, or returns 0 if the chain ends first. For example, lookahead 2 from the
        /// second-to-last token reaches null and gives 0.
        /// </summary>
        public static Func<Token, double> LookaheadFeature(Func<Token, double> feature, int lookahead)
        {
            return token =>
            {
                var lookaheadToken = token;
                for (int i = lookahead; lookaheadToken != null && i > 0; lookaheadToken = lookaheadToken.NextToken, i--) ;
                if (lookaheadToken == null)
                {
                    return 0;
                }

                return feature(lookaheadToken);
            };
        }

        /// <summary>
        /// Same as LookaheadFeature but walks PreviousToken.
        /// </summary>
        public static Func<Token, double> LookbehindFeature(Func<Token, double> feature, int lookbehind)
        {
            return token =>
            {
                var lookbehindToken = token;
                for (int i = lookbehind; lookbehindToken != null && i > 0; lookbehindToken = lookbehindToken.PreviousToken, i--) ;
                if (lookbehindToken == null)
                {
                    return 0;
                }

                return feature(lookbehindToken);
            };
        }
    }
}
