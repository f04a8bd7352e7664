/*
 * Checkbox has no explicit value, so it takes 2, one after Image.
 */
namespace JalneTro.Shared.Enum
{
    
    public enum FieldTypeEnum
    {
        Text = 0,
        Image = 1,
        Checkbox
    }
}
