/*
 * Reads XML resources keyed by FileName through ContentInStylesheetLoader and returns either a
 * parsed XDocument or a list of T deserialized with XmlSerializer. The language overloads filter
 * such lists by LanguageCode, ignoring case. These static methods do not use the Instance
 * singleton.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Stylesheet;

namespace JalneTro.Shared.Converter
{
    public class CreateResources
    {
        /// <summary>
        /// Built on the first read of Instance; setting it to null makes the next read create a new
        /// one.
        /// </summary>
        private static CreateResources instance;

        public static CreateResources Instance
        {
            get
            {
                return instance ?? (instance = new CreateResources());
            }
            set
            {
                instance = value;
            }
        }

        public enum FileName
        {
            Salutation,
            LetterSalutation,
            ShippingMethod,
            GreetingFormula,
            FileResource
        }

        /// <summary>
        /// A null node yields default(T), so list callers get null rather than an empty list.
        /// </summary>
        public static T DeSerializeFromXml<T>(XNode configuration)
        {
            if (configuration == null)
            {
                return default(T);
            }

            var reader = configuration.CreateReader();
            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
            return (T)serializer.Deserialize(reader);
        }

        public static XDocument Get(FileName name)
        {
            // FileName.ShippingMethod, for example, becomes the key "ShippingMethod.xml".
            return XDocument.Parse(ContentInStylesheetLoader.GetTextContentFor(string.Format("{0}{1}", name, ".xml")));
        }

        public static IEnumerable<T> Get<T>(FileName name)
        {
            return DeSerializeFromXml<List<T>>(XElement.Parse(ContentInStylesheetLoader.GetTextContentFor(string.Format("{0}{1}", name, ".xml"))));
        }

        public static IEnumerable<T> Get<T>(FileName name, string language) where T : Field
        {
            // language must not be null, because Equals is called on it; the filter runs lazily
            // when the result is enumerated.
            return Get<T>(name).Where(e => language.Equals(e.LanguageCode, StringComparison.OrdinalIgnoreCase));
        }

        public static IEnumerable<T> Get<T>(XElement element)
        {
            return DeSerializeFromXml<List<T>>(element);
        }

        public static IEnumerable<T> Get<T>(XElement element, string language) where T : Field
        {
            return Get<T>(element).Where(e => language.Equals(e.LanguageCode, StringComparison.OrdinalIgnoreCase));
        }
    }
}
