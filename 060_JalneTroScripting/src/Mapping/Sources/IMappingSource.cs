/*
 * Looks up a value by source key and reports whether the key was found.
 */
namespace JalneTro.Scripting.Mapping.Sources
{
	public interface IMappingSource
	{
		bool TryGetValue(string sourceKey, out object value);
	}
}
