/*
 * Turns a binding string into Binding objects. The string is split into comma-separated "Property:
 * expression" entries, and each expression is split at || and && into parts. Field references take
 * the form $('name') and are looked up lower-cased in a dictionary of BagItem values.
 * Calc('formula';'format') calls are evaluated first through BindingCalculator, and the formatted
 * result is put back as a quoted literal. Any remaining references are then replaced by their
 * quoted values before each part is parsed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace JalneTro.DocumentParameter.ViewComponents
{
    public class BindingEvaluator
    {
        #region Fields

        /// <summary>
        /// Built once with the document language, so formulas are parsed in that culture.
        /// </summary>
        private BindingCalculator _bindingCalculator;

        #endregion

        #region Constructors and Destructors

        public BindingEvaluator(int documentLanguageId)
        {
            this._bindingCalculator = new BindingCalculator(documentLanguageId);
        }

        #endregion

        #region Public Methods and Operators

        public IEnumerable<Binding> Eval(string bindingString, IDictionary<string, BagItem> properties, CultureInfo currentDocCulture = null)
        {
            var result = new List<Binding>();
            // Every comma starts a new entry, so a comma inside an expression would also split it.
            // For example, "IsVisible: A, IsEnabled: B" yields two Binding objects.
            var bindingStrings = bindingString.Split(',');

            foreach (var binding in bindingStrings)
            {
                result.Add(this.EvalSingleBindingProperty(binding, properties, currentDocCulture));
            }

            return result;
        }

        #endregion

        #region Methods

        private Binding EvalSingleBindingProperty(string singleBinding, IDictionary<string, BagItem> properties, CultureInfo currentDocCulture)
        {
            var resultTargetProperty = new Binding();

            var strings = singleBinding.Split(':');
            // The name is matched to KnownBindingProperty ignoring case and surrounding spaces.
            if (Enum.TryParse(strings[0].Trim(), true, out Binding.KnownBindingProperty knownProperty))
            {
                resultTargetProperty.BindingProperty = knownProperty;
            }
            else
            {
                resultTargetProperty.BindingProperty = Binding.KnownBindingProperty.Unkown;
            }

            // Only the text between the first and second colon is used. An entry without a colon
            // throws here.
            var bindingExpression = strings[1].Trim();
            // The capturing groups keep the operators in the split result, so operands and
            // operators alternate.
            var expressionStrings = Regex.Split(bindingExpression, "(\\|\\|)|(&&)");

            var bindingParts = new List<BindingPart>();
            for (var i = 0; i < expressionStrings.Length; i++)
            {
                var bindingWithInjectedValues = this.InjectBindedValuesInCondition(expressionStrings[i], properties, currentDocCulture);

                var rightExpressionCombinationToUse = BindingPart.RightExpressionCombination.And;
                // The element after an operand is its operator, and i++ skips it. For "A || B", A
                // gets Or and B, which is last, keeps the default And.
                if (expressionStrings.Length > i + 1)
                {
                    if (expressionStrings[i + 1].Trim().Contains("||"))
                    {
                        rightExpressionCombinationToUse = BindingPart.RightExpressionCombination.Or;
                    }
                    i++;
                }

                var bindingPart = new BindingPart()
                {
                    Expression = BindingExpression.Parse(bindingWithInjectedValues),
                    RightCombinator = rightExpressionCombinationToUse
                };
                bindingParts.Add(bindingPart);
            }

            resultTargetProperty.BindingParts = bindingParts;
            return resultTargetProperty;
        }

        private string InjectBindedValuesInCondition(string bindingWithPlaceholders, IDictionary<string, BagItem> values, CultureInfo currentDocCulture)
        {
            // Matches a case-insensitive Calc('...';'..') call whose format part is at most two
            // characters.
            foreach (Match calcMatch in Regex.Matches(bindingWithPlaceholders, "(?i)Calc(?-i)\\('{1}[^'].(\\$\\(\\'.\\'\\)){0,1}.*?'{1};'{1}.{0,2}'\\)"))
            {
                var innerMatches = Regex.Matches(calcMatch.Value, "\\$\\(\\'.*?\\'\\)");
                var innerCalcContent = calcMatch.Value;
                foreach (Match innerMatch in innerMatches)
                {
                    // Strips the leading "$('" and trailing "')". For example, "$('qty')" becomes
                    // "qty".
                    var innerMatchContent = innerMatch.Value.Substring(3, innerMatch.Value.Length - 5);
                    if (values.TryGetValue(innerMatchContent.ToLowerInvariant(), out var val))
                    {
                        if (!val.Equals(default(KeyValuePair<string, string>)))
                        {
                            // In formulas, a blank value counts as 0, a number is rewritten in the
                            // document culture, and a boolean becomes 1 or 0.
                            if (string.IsNullOrWhiteSpace(val.Value))
                            {
                                innerCalcContent = innerCalcContent.Replace("$('" + innerMatchContent + "')", "0");
                            }
                            else if (double.TryParse(val.Value, NumberStyles.Any, (currentDocCulture == null)? CultureInfo.CurrentCulture: currentDocCulture, out var number))
                            {
                                innerCalcContent = innerCalcContent.Replace("$('" + innerMatchContent + "')", number.ToString((currentDocCulture ?? CultureInfo.CurrentCulture)));
                            }
                            else if (bool.TryParse(val.Value, out var boolean))
                            {
                                innerCalcContent = innerCalcContent.Replace("$('" + innerMatchContent + "')", Convert.ToInt32(boolean).ToString());
                            }
                            else
                            {
                                // Any other value turns the working text into "NaN", and the check
                                // below then returns "NaN" for the whole condition.
                                innerCalcContent = double.NaN.ToString(CultureInfo.InvariantCulture);
                            }
                        }
                    }
                }
                if (innerCalcContent != double.NaN.ToString(CultureInfo.InvariantCulture))
                {
                    // Drops "calc(", every apostrophe and the closing parenthesis. For example,
                    // "Calc('2*3';'N0')" becomes "2*3;n0".
                    var trimmedCalcMatchValue = innerCalcContent.ToLowerInvariant().Replace("calc(", string.Empty).Replace("'", string.Empty);
                    trimmedCalcMatchValue = trimmedCalcMatchValue.Substring(0, trimmedCalcMatchValue.Length - 1);

                    var calcMatchValueParts = trimmedCalcMatchValue.Split(';');
                    if (string.IsNullOrEmpty(calcMatchValueParts[1]))
                    {
                        // An empty format falls back to N2, two decimal places.
                        calcMatchValueParts[1] = "N2";
                    }

                    var calcValue = this._bindingCalculator.Calc(calcMatchValueParts[0]);
                    var newValueString = calcValue.ToString(calcMatchValueParts[1], (currentDocCulture == null) ? CultureInfo.CurrentCulture : currentDocCulture);
                    // The formatted result replaces the whole Calc call as a quoted literal. For
                    // example, 2*3 with format N0 gives '6'.
                    bindingWithPlaceholders = bindingWithPlaceholders.Replace(calcMatch.Value, "'" + newValueString + "'");
                }
                else
                {
                    return innerCalcContent;
                }

            }

            // Remaining references are replaced by their raw values in quotes. Names not found in
            // the dictionary stay unchanged.
            var matches = Regex.Matches(bindingWithPlaceholders, "\\$\\(\\'.*?\\'\\)");
            foreach (Match match in matches)
            {
                string fieldName = match.Value.Substring(3, match.Value.Length - 5);

                if (values.TryGetValue(fieldName.ToLowerInvariant(), out var val))
                {
                    if (!val.Equals(default(KeyValuePair<string, string>)))
                    {
                        bindingWithPlaceholders = bindingWithPlaceholders.Replace("$('" + fieldName + "')", "'" + val.Value + "'");
                    }
                }

            }

            return bindingWithPlaceholders.Trim();

        }

        #endregion
    }
}
