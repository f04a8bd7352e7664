/*
 * Common base of executable mapping elements; Mapper dispatches on the concrete subtype.
 */
namespace JalneTro.Scripting.Mapping.Parsed
{
    public abstract class ParsedMappingElement
    {
    }
}
