/*
 * The only member starts at 1, so the default value 0 has no name.
 */
namespace JalneTro.Shared.Enum
{
    
    public enum TemplateRelationConditionTypeEnum
    {
        Javascript = 1
    }
}
