/*
 * Current snippet kinds, numbered 0 to 3.
 */
namespace JalneTro.Shared.Enum
{
    
    public enum SnippetType
    {
        Text = 0,
        RichText = 1,
        Image = 2,
        OpenXml = 3
    }
}
