/*
 * Earlier snippet kinds numbered 0 to 9, whose numbers differ from SnippetType, for example Image
 * is 4 here but 2 there.
 */
namespace JalneTro.Shared.Enum
{
    public enum OldSnippetType
    {
        Text = 0,
        RichText = 1,
        Html = 2,
        Shape = 3,
        Image = 4,
        Razor = 5,
        Group = 6,
        Folder = 7,
        Mhtml = 8,
        OpenXml = 9
    }
}
