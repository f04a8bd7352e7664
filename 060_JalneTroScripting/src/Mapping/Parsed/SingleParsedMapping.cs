/*
 * Executable form of one Map element. Condition and SourceExpression are null when the XML gave
 * none, and Mapper takes the value from the expression, the literal SourceValue or the Source key,
 * in that order.
 */
namespace JalneTro.Scripting.Mapping.Parsed
{
    public class SingleParsedMapping : ParsedMappingElement
    {
        public SingleParsedMapping(JavaScriptExpression condition, JavaScriptExpression sourceExpression,
            string source, string sourceValue, string target)
        {
            this.Condition = condition;
            SourceValue = sourceValue;
            this.Source = source;
            this.Target = target;
            SourceExpression = sourceExpression;
        }

        public JavaScriptExpression Condition { get; }

        public string SourceValue { get; }

        public string Source { get; }

        public string Target { get; }

        public JavaScriptExpression SourceExpression { get; }
    }
}
