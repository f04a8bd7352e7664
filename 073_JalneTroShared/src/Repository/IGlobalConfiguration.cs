/*
 * Read-only key/value pair for one global configuration entry.
 */
namespace JalneTro.Shared.Repository
{
    public interface IGlobalConfiguration
    {
        string Value { get; }

        string Key { get; }
    }
}
