/*
 * Custom XML part types report their XML namespace through GetNamespace.
 */
namespace JalneTro.Shared.Document
{
    public interface ICxmlPart
    {
        string GetNamespace();
    }
}
