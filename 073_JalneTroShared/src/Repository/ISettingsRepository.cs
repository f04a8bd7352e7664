/*
 * Exposes the locale id that documents use by default.
 */
namespace JalneTro.Shared.Repository
{
    public interface ISettingsRepository
    {
        int DefaultDocumentLcid { get; }
    }
}
