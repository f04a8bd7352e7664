/*
 * Gives typed access to custom XML parts. Each type T is tied to a namespace uri through
 * CustomXmlPartNamespaceAttribute, objects are turned into XML with XmlSerializer, and that XML is
 * handed to an ICustomXmlStore keyed by the namespace. Reads go the other way, from the store's
 * XDocument back to T, and the ContentContainer overload fetches the current store, writes into it
 * and sets it back.
 */
using System;
using System.IO;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml
{
    public static class CustomXmlStoreExtensions
    {
        public static T GetCustomXmlPart<T>(this ICustomXmlStore store) where T : new()
        {
            string ns = CustomXmlPartNamespaceAttribute.GetNamespace(typeof(T));
            // The attribute check runs before the store null check, so an unmarked type fails
            // first even when there is no store.
            if (ns == null)
                throw new InvalidOperationException(
                    $"The type {typeof(T)} is not marked with {typeof(CustomXmlPartNamespaceAttribute)}.");

            if (store == null)
                throw new ArgumentNullException("Store is not initialized - maybe content is null and therefore not be able to set the correct store.");

            XDocument part = store.GetCustomXmlPart(ns);
            // A missing part yields a fresh default instance rather than null, so callers always
            // get an object.
            if (part == null)
                return new T();

            // deserialize and return
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using var reader = part.CreateReader();
            return (T)serializer.Deserialize(reader);
        }

        /// <summary>
        /// Updates or creates a custom xml part representing the given part.
        /// </summary>
        /// <returns>true if the part was overwritten, false if no part existed and a new one is created</returns>
        public static bool UpdateOrCreateCustomXmlPart<T>(this ICustomXmlStore store, T part)
        {
            // An unmarked type gives a null namespace that goes to the store unchanged; the Word
            // and Spreadsheet stores then always add a new part, and the in-memory store throws.
            string ns = CustomXmlPartNamespaceAttribute.GetNamespace(typeof(T));

            // serialize
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using MemoryStream stream = new MemoryStream();
            serializer.Serialize(stream, part);
            // Rewinds after serializing so the store reads the XML from its start.
            stream.Position = 0;

            // store
            return store.UpdateOrCreateCustomXmlPart(ns, stream);
        }

        public static bool HasCustomXmlPart<T>(this ICustomXmlStore store)
        {
            string ns = CustomXmlPartNamespaceAttribute.GetNamespace(typeof(T));
            return store.HasCustomXmlPart(ns);
        }

        public static bool TryGetCustomXmlPart<T>(this ICustomXmlStore store, out T part)
            where T : new()
        {
            string ns = CustomXmlPartNamespaceAttribute.GetNamespace(typeof(T));
            bool hasPart = store.HasCustomXmlPart(ns);
            // The part is looked up twice, here and again by namespace inside GetCustomXmlPart<T>;
            // when it is absent, part is default(T), which is null for reference types.
            part = hasPart ? store.GetCustomXmlPart<T>() : default;
            return hasPart;
        }

        /// <summary>
        /// Updates or creates a custom xml part representing the given part.
        /// </summary>
        public static void UpdateOrCreateCustomXmlPart<T>(this ContentContainer content, T part)
        {
            ICustomXmlStore store = content.GetCurrentTemplateData<ICustomXmlStore>(true);

            store.UpdateOrCreateCustomXmlPart(part);

            // Setting the store back makes the updated store the container's current template
            // data.
            content.SetCurrentTemplateData(store);
        }
    }
}
