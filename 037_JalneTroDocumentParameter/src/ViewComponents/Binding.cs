/*
 * Represents one parsed binding: the target property it drives and an ordered list of condition
 * parts, each linked to the next by an And or Or combinator.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalneTro.DocumentParameter.ViewComponents
{
    public class Binding
    {
        public enum KnownBindingProperty
        {
            /// <summary>
            /// The fallback used when the property name in a binding string is not recognised.
            /// </summary>
            Unkown,
            IsVisible,
            IsEnabled,
            Value,
            TargetView
        }

        public KnownBindingProperty BindingProperty { get; set; } = KnownBindingProperty.Unkown;

        public IEnumerable<BindingPart> BindingParts { get; set; }

        /// <summary>
        /// Evaluates the parts strictly left to right, with no precedence. An Or after a true
        /// result returns true at once and skips the remaining parts. Example: false || true
        /// &amp;&amp; false gives result false, then true, then false.
        /// </summary>
        public bool AsConditionFullExpressionDoesMatch()
        {
            var result = true;
            var nextExpressionDoesOr = false;

            foreach (var bindingPart in this.BindingParts)
            {
                if (nextExpressionDoesOr)
                {
                    if (result == false)
                    {
                        result = bindingPart.Expression.AsConditionDoesMatch;
                    }
                    else
                    {
                        return result;
                    }
                }

                if (!nextExpressionDoesOr && !bindingPart.Expression.AsConditionDoesMatch)
                {
                    result = false;
                }

                nextExpressionDoesOr = false;
                if (bindingPart.RightCombinator == BindingPart.RightExpressionCombination.Or)
                {
                    nextExpressionDoesOr = true;
                }
            }

            return result;
        }

        public override bool Equals(object obj)
        {
            // Returns false for null. Both operands of & are always evaluated, and a null
            // BindingParts on this side gives false.
            var rhs = (Binding)obj;
            if (rhs == null)
            {
                return false;
            }

            // Equal when the target property matches and the parts match in order.
            return object.Equals(this.BindingProperty, rhs.BindingProperty) & (this.BindingParts != null && this.BindingParts.SequenceEqual(rhs.BindingParts));
        }
    }
}
