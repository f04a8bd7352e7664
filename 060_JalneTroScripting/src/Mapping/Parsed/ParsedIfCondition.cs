/*
 * Executable form of an If element: a pre-parsed condition plus the converted child mappings,
 * which Mapper runs in order only when the condition is true.
 */
using System.Collections.Generic;

namespace JalneTro.Scripting.Mapping.Parsed
{
    public class ParsedIfCondition : ParsedMappingElement
    {
        public ParsedIfCondition(JavaScriptExpression condition, IEnumerable<ParsedMappingElement> children)
        {
            this.Condition = condition;
            this.Maps = children;
        }

        public JavaScriptExpression Condition { get; }

        public IEnumerable<ParsedMappingElement> Maps { get; }
    }
}
