/*
 * One Map element as read from XML: every property is raw text, and the scripts are still
 * unparsed.
 */
namespace JalneTro.Scripting.Mapping
{
    public class SingleMapping : MappingElement
    {
        public string Source { get; set; }

        public string Target { get; set; }

        public string SourceValue { get; set; }

        public string When { get; set; }

        public string SourceExpression { get; set; }
    }
}
