/*
 * Base type shared by SingleMapping and IfCondition in the XML-level mapping tree.
 */
namespace JalneTro.Scripting.Mapping
{
    public abstract class MappingElement
    {
    }
}
