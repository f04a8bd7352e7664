/*
 * Turns a short condition string into a left operand, an operator and a right operand, and then
 * evaluates it as true or false. Parse detects the first known operator, splits the trimmed text
 * on it and removes single quotes from each side. It keeps the untrimmed original in
 * InjectedValue. AsConditionDoesMatch then reads only these properties. A plain value is read as a
 * boolean or a "0" flag. Equal and NotEqual compare the sides as text, ignoring case. The four
 * ordering operators compare the sides as decimals.
 */
using System;
using System.Linq;

namespace JalneTro.DocumentParameter.ViewComponents
{
    public class BindingExpression
    {
        /// <summary>
        /// Value marks a condition with no operator; evaluation then looks only at InjectedValue
        /// and ignores Left and Right.
        /// </summary>
        public enum KnownConditionOperator
        {
            /// <summary>
            /// E.G. just a 1 or a variable or something maybe string or something...
            /// </summary>
            Value,
            // Below are known binary operators
            Equal,
            NotEqual,
            GreaterThan,
            GreaterThanOrEqual,
            LessThan,
            LessThanOrEqual
        }
        /// <summary>
        /// Holds the condition exactly as it was passed to Parse, before trimming or quote removal.
        /// </summary>
        public string InjectedValue { get; set; }
        /// <summary>
        /// Stays null when no operator was found or when splitting did not give exactly two parts.
        /// </summary>
        public string Left { get; set; }
        public string Right { get; set; }
        public KnownConditionOperator Operator { get; set; }

        /// <summary>
        /// The condition must not be null, because Trim is called on it; a null InjectedValue is
        /// only possible by setting the property directly.
        /// </summary>
        public static BindingExpression Parse(string condition)
        {
            var res = new BindingExpression {InjectedValue = condition};
            condition = condition.Trim();
            var sep = string.Empty;
            // The order of the checks matters: two-character operators are tested before their
            // one-character prefixes, so "a >= 5" becomes GreaterThanOrEqual rather than
            // GreaterThan with "= 5" on the right.
            if (condition.Contains("==")) 
            {
                res.Operator = KnownConditionOperator.Equal; 
                sep = "==";
            }
            else if (condition.Contains("!=")) 
            {
                res.Operator = KnownConditionOperator.NotEqual; 
                sep = "!=";
            }
            else if (condition.Contains(">=")) 
            {
                res.Operator = KnownConditionOperator.GreaterThanOrEqual; 
                sep = ">=";
            }
            else if (condition.Contains(">")) 
            {
                res.Operator = KnownConditionOperator.GreaterThan; 
                sep = ">";
            }
            else if (condition.Contains("<=")) 
            {
                res.Operator = KnownConditionOperator.LessThanOrEqual; 
                sep = "<=";
            }
            else if (condition.Contains("<")) 
            {
                res.Operator = KnownConditionOperator.LessThan; 
                sep = "<";
            }
            else
            {
                res.Operator = KnownConditionOperator.Value;
            }

            // With no operator, Left and Right stay null and only InjectedValue is used during
            // evaluation.
            if (sep == string.Empty)
            {
                return res;
            }

            // Splitting on every occurrence means "a == b == c" gives three parts, so the
            // expression is returned with its Operator set but Left and Right still null.
            var split = condition.Split(new[] {sep}, StringSplitOptions.None);
            if (split.Length != 2)
            {
                return res;
            }

            // Quotes anywhere in an operand are removed, so "'x' == 'y'" gives Left "x" and Right
            // "y".
            res.Left = split[0].Trim().Replace("'", string.Empty);
            res.Right = split[1].Trim().Replace("'", string.Empty);
            return res;
        }

        /// <summary>
        /// Evaluates the Binding Statement Result.
        /// E.G. if Bind Value is "1", this Property is true. If Bind Value is 0, this Property is false. If Bind Value is
        /// "ValueOf(customDataNode) == 'this'. Then this Property is True if Value is 'this' or false if not.
        /// </summary>
        public bool AsConditionDoesMatch
        {
            // For Value, bool.TryParse accepts "true" or "false" in any case, "0" gives false, and
            // anything else gives true; this includes empty text, whitespace and numbers such as
            // "2".
            get
            {
                if (this.Operator == KnownConditionOperator.Value)
                {
                    if (!string.IsNullOrWhiteSpace(this.InjectedValue))
                    {
                        var stripped = this.InjectedValue.Trim().Replace("'", string.Empty);
                        if (bool.TryParse(stripped, out var boolValue))
                        {
                            return boolValue;
                        }

                        if (!string.IsNullOrWhiteSpace(stripped))
                        {
                            if (stripped == "0")
                            {
                                return false;
                            }
                        }
                    }

                    return true;
                }

                // Left and Right are lower-cased, so "ABC == abc" matches; the Value case returned
                // earlier, so only operator expressions reach this point.
                var left = this.Left.ToLowerInvariant();
                var right = this.Right.ToLowerInvariant();
                if (this.Operator == KnownConditionOperator.Equal)
                {
                    return left == right;
                }
                if (this.Operator == KnownConditionOperator.NotEqual)
                {
                    return left != right;
                }

                // An empty side counts as zero, so "5 >" evaluates as 5 > 0, which is true.
                // Decimal parsing uses the current culture. A side that is not a number makes the
                // whole comparison false.
                if (left == string.Empty) left = "0";
                if (right == string.Empty) right = "0";

                // is binary operator
                if (decimal.TryParse(left, out var a) && decimal.TryParse(right, out var b))
                {
                    switch (this.Operator)
                    {
                        case KnownConditionOperator.GreaterThan:
                            return a > b;
                        case KnownConditionOperator.GreaterThanOrEqual:
                            return a >= b;
                        case KnownConditionOperator.LessThan:
                            return a < b;
                        case KnownConditionOperator.LessThanOrEqual:
                            return a <= b;
                        default:
                            break;
                    }
                }

                // reaches here if one of the values is not a number, on binary operation (<, <=, >, >=) 
                return false;
            }
        }

        /// <summary>
        /// Because of the direct cast, only null or a BindingExpression reaches the comparison.
        /// Null returns false. All four properties must be equal, and the strings are compared
        /// ordinally with case.
        /// </summary>
        public override bool Equals(object obj)
        {
            var objAsServerVersion = (BindingExpression)obj;
            if (objAsServerVersion == null)
            {
                return false;
            }

            return (Equals(this.InjectedValue, objAsServerVersion.InjectedValue)
                    && Equals(this.Left, objAsServerVersion.Left)
                    && Equals(this.Right, objAsServerVersion.Right)
                    && Equals(this.Operator, objAsServerVersion.Operator));
        }
    }
}
