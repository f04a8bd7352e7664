/*
 * Extension that reads the Mapping child of a configuration element, returning null when that
 * child is absent.
 */
using System.Xml.Linq;

namespace JalneTro.Scripting.Mapping
{
    public static class AddressSearchQueryEx
    {
        public static Mappings GetMapping(this XElement config)
        {
            return Mappings.ParseMapping(config.Element("Mapping"));
        }
    }
}
