/*
 * Pairs one BindingExpression with the And or Or that joins it to the next expression on its
 * right. Equality is true only when both the combinator and the expression match.
 */
namespace JalneTro.DocumentParameter.ViewComponents
{
    public class BindingPart
    {
        public enum RightExpressionCombination
        {
            And,
            Or
        }

        public BindingExpression Expression { get; set; }
        public RightExpressionCombination RightCombinator { get; set; }

        public override bool Equals(object obj)
        {
            var objAsServerVersion = (BindingPart) obj;
            if (objAsServerVersion == null)
            {
                return false;
            }

            // The expression comparison is handed on to BindingExpression.Equals, so it compares
            // the parsed parts and the original text.
            return (Equals(RightCombinator, objAsServerVersion.RightCombinator)
                    && Equals(Expression, objAsServerVersion.Expression));
        }
    }
}
