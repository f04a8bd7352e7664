/*
 * Three size classes for field text, from Short 0 to Large 2.
 */
namespace JalneTro.Shared.Enum
{
    
    public enum FieldTextLengthEnum
    {
        Short = 0,
        Medium = 1,
        Large = 2
    }
}
