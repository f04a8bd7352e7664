/*
 * Contract for API objects that are handed a mapping source to read values from.
 */
using JalneTro.Scripting.Mapping.Sources;

namespace JalneTro.Scripting
{
	public interface IApiObject
	{
		void SetUpSource(IMappingSource source);
	}
}
