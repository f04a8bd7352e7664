/*
 * Reads and writes typed custom XML parts inside the Word package held as bytes in the document
 * function arguments. Parts are located by the XML namespace that each part type reports. Reads
 * open a read-only view of the bytes, while writes rebuild the package in a new stream and replace
 * DocumentData with the result. When no document bytes exist, reads return defaults or an empty
 * list and writes do nothing.
 */
using DocumentFormat.OpenXml.Packaging;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Helper;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace JalneTro.DocumentEngine.Documents.Word
{
    public class WordCxmlPartStore : ICxmlPartStorage
    {
        private readonly IDocumentFunctionArgs dfa;

        public WordCxmlPartStore(IDocumentFunctionArgs documentFunctionArgs)
        {
            dfa = documentFunctionArgs;
        }

        public T GetCxml<T>() where T : class, ICxmlPart, new()
        {
            // Without document data, and also below when no part has the type's namespace, a new
            // default instance is returned instead of null.
            if (dfa.DocumentData == null)
                return new T();
            using (var document =
                WordprocessingDocument.Open(new MemoryStream(dfa.DocumentData), false))
            {
                // A throwaway instance supplies the namespace used to find the part.
                string ns = new T().GetNamespace();
                var cxmlPart = document.FindCustomXmlPartByNamespace(ns);
                return cxmlPart == null ? new T() : XmlHelper.DeserializeNotStrict<T>(cxmlPart.GetStream());
            }
        }

        public void UpdateCxml<T>(T customXmlPart) where T : ICxmlPart
        {
            using (var stream = new MemoryStream())
            {
                using (var xmlTextWriter = new System.Xml.XmlTextWriter(stream, System.Text.Encoding.UTF8))
                {
                    XmlHelper.Serialize(xmlTextWriter, customXmlPart);
                    // The serialized part is handed on while the writer is still open; the
                    // overload rewinds the stream itself before reading it.
                    UpdateCxml(customXmlPart.GetNamespace(), stream);
                }
            }
        }

        public void UpdateCxml(string ns, MemoryStream stream)
        {
            if (dfa.DocumentData == null || stream == null)
                return;

            // An expandable copy is used because a MemoryStream wrapping DocumentData directly
            // could not grow when the part is replaced.
            var memoryStream = new MemoryStream();
            memoryStream.Write(dfa.DocumentData, 0, dfa.DocumentData.Length);
            using (var document =
                WordprocessingDocument.Open(memoryStream, true))
            {
                // A missing part is added as new, so the first update for a namespace creates the
                // part.
                var cxmlPart = document.FindCustomXmlPartByNamespace(ns) ?? document.MainDocumentPart.AddCustomXmlPart(CustomXmlPartType.CustomXml);
                
                stream.Seek(0, SeekOrigin.Begin);
                cxmlPart.FeedData(stream);

                document.MainDocumentPart.Document.Save();
                document.Package.Flush();
            }

            // The bytes are taken after the package is disposed, so they include everything the
            // package wrote.
            dfa.DocumentData = memoryStream.ToArray();
        }

        public List<string> GetCxmlNamespaces()
        {
            if (dfa.DocumentData == null)
            {
                return new List<string>();
            }

            using (var document =
                WordprocessingDocument.Open(new MemoryStream(dfa.DocumentData), false))
            {
                // A part whose XML has no root contributes a null entry to the list.
                return document.MainDocumentPart.CustomXmlParts
                    .Select(x => System.Xml.Linq.XDocument.Load(x.GetStream()).Root).Select(x => x?.Name.NamespaceName)
                    .ToList();
            }
        }
    }
}
