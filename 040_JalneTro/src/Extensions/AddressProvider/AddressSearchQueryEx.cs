/*
 * Turns an address search query's encrypted configuration into XML and reads typed values and
 * search parameter definitions from it. ConfigAsXml must run first: it refuses a configuration
 * that is not in crypto syntax, decrypts it with the given key and parses the result into an
 * XElement. The attribute and element readers convert single values with Convert.ChangeType and
 * fall back to a default when the node is missing or conversion fails. GetSearchParameter maps
 * each matching element to a SearchParameter and sorts the list by Sort.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using JalneTro.Security.Cryptography;

namespace JalneTro.Extensions.AddressProvider
{
    public static class AddressSearchQueryEx
    {
        /// <summary>
        /// Throws ArgumentException before any decryption when the stored value fails the syntax
        /// check; errors from decryption or XElement.Parse are not caught here and reach the
        /// caller.
        /// </summary>
        public static XElement ConfigAsXml(this AddressSearchQuery query, PinnedArray key)
        {
            // prevent injection attacks by accepting only encrypted configurations
            if (!Secure.IsCryptoSyntax(query.Configuration.Value))
            {
                throw new ArgumentException("Unencrypted configuration! This is not allowed to prevent any injection attacks!");
            }
            return XElement.Parse(Secure.DecryptSecretString(key, query.Configuration));
        }

        /// <summary>
        /// Example: an attribute Timeout="30" read as int gives 30, while Timeout="abc" gives
        /// defaultValue because the conversion exception is swallowed by the catch.
        /// </summary>
        public static T GetConfigAttributeValue<T>(this XElement xmlConfig, string name, T defaultValue = default(T))
        {
            try
            {
                var value = xmlConfig.Attribute(XName.Get(name));

                return value == null
                    ? defaultValue
                    : (T)Convert.ChangeType(value.Value, typeof(T));
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Uses the same conversion as GetConfigAttributeValue but reads the first child element
        /// with that name; its Value includes the text of any nested children.
        /// </summary>
        public static T GetConfigElementValue<T>(this XElement xmlConfig, string name, T defaultValue = default(T))
        {
            try
            {
                var value = xmlConfig.Element(XName.Get(name));

                return value == null
                    ? defaultValue
                    : (T)Convert.ChangeType(value.Value, typeof(T));
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Missing Name, Label or Type attributes become empty strings; Length, Width and Sort
        /// become null when absent or not a valid int.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<SearchParameter> GetSearchParameter(this XElement xmlConfig, string xPath = "SearchParameters/SearchParameter")
        {
            // A parameter without Field children gets a single field equal to its own Name, which
            // may be empty; otherwise Field names are collected and empty ones dropped, so the
            // list can end up empty. OrderBy places null Sort values first, and ToList runs the
            // XPath query once and keeps the result.
            return xmlConfig.XPathSelectElements(xPath).Select(sp => new SearchParameter
            {
                Name = sp.Attribute("Name") != null ? sp.Attribute("Name").Value : string.Empty,
                Label = sp.Attribute("Label") != null ? sp.Attribute("Label").Value : string.Empty,
                Type = sp.Attribute("Type") != null ? sp.Attribute("Type").Value : string.Empty,
                Length = sp.Attribute("Length") == null ? null : ParseNullableInt(sp.Attribute("Length").Value),
                Width = sp.Attribute("Width") == null ? null : ParseNullableInt(sp.Attribute("Width").Value),
                Sort = sp.Attribute("Sort") == null ? null : ParseNullableInt(sp.Attribute("Sort").Value),
                Fields = !sp.XPathSelectElements("Field").Any()
                             ? new System.Collections.Generic.List<string> { sp.Attribute("Name") != null ? sp.Attribute("Name").Value : string.Empty }
                             : sp.XPathSelectElements("Field").Select(f => f.Attribute("Name") != null ? f.Attribute("Name").Value : string.Empty).Where(f => !string.IsNullOrEmpty(f)).ToList()
            }).OrderBy(sp => sp.Sort).ToList();
        }

        /// <summary>
        /// Returns null instead of throwing when the text is not a valid int: "12" gives 12 and ""
        /// gives null.
        /// </summary>
        private static int? ParseNullableInt(string value)
        {
            int result;
            return int.TryParse(value, out result) ? (int?)result : null;
        }
    }
}
