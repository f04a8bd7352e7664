/*
 * Snippet usage categories, with Private 0 as the default value.
 */
namespace JalneTro.Shared.Enum
{
    public enum SnippetUsage
    {
        Private = 0,
        Public = 1,
        Designer = 2,
    }
}
