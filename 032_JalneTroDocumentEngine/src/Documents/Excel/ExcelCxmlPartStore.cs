/*
 * Reads and writes custom XML parts inside an Excel workbook that is held as bytes in the injected
 * document-function arguments. GetCxml and GetCxmlNamespaces open a read-only copy of those bytes.
 * UpdateCxml opens a writable copy, replaces or adds the part for a namespace, and stores the
 * rewritten workbook back into dfa.DocumentData. The generic UpdateCxml serializes a part object
 * and hands the result to the namespace-based overload. When no document bytes exist, reads return
 * an empty part or list and writes do nothing.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Helper;

namespace JalneTro.DocumentEngine.Documents.Excel
{
    public class ExcelCxmlPartStore : ICxmlPartStorage
    {
        /// <summary>
        /// Holds the workbook bytes for every method: each method reads dfa.DocumentData and
        /// UpdateCxml replaces it, so later calls see earlier updates.
        /// </summary>
        private readonly IDocumentFunctionArgs dfa;

        public ExcelCxmlPartStore(IDocumentFunctionArgs documentFunctionArgs)
        {
            dfa = documentFunctionArgs;
        }

        /// <summary>
        /// This is separate from dfa.DocumentData, which the methods below read and write.
        /// </summary>
        public byte[] DocumentData { get; set; }

        public T GetCxml<T>() where T : class, ICxmlPart, new()
        {
            if (dfa.DocumentData == null)
            {
                return new T();
            }
            MemoryStream ms = new MemoryStream(dfa.DocumentData);

            using (SpreadsheetDocument word = SpreadsheetDocument.Open(ms, false))
            {
                // The part is chosen by the namespace a fresh T reports; if no part has it, a
                // default T is returned instead of null.
                string ns = new T().GetNamespace();
                CustomXmlPart customXmlPart = word.WorkbookPart.FindCustomXmlPartByNamespace(ns);

                if (customXmlPart == null)
                {
                    return new T();
                }
                return XmlHelper.DeserializeNotStrict<T>(customXmlPart.GetStream());
            }
        }

        public void UpdateCxml<T>(T customXmlPart) where T : ICxmlPart
        {
            using (var ms = new MemoryStream())
            {
                using (var writer = new System.Xml.XmlTextWriter(ms, System.Text.Encoding.UTF8))
                {
                    XmlHelper.Serialize(writer, customXmlPart);
                    // The part is looked up by the namespace the object reports, so an existing
                    // part with that namespace is overwritten instead of a second one being added.
                    UpdateCxml(customXmlPart.GetNamespace(), ms);
                }
            }
        }

        public void UpdateCxml(string ns, MemoryStream stream)
        {
            if (dfa.DocumentData == null || stream == null)
            {
                return;
            }
            // The bytes are copied into a growable stream because a MemoryStream built directly on
            // an array cannot expand when the saved package gets larger.
            MemoryStream ms = new MemoryStream();
            ms.Write(dfa.DocumentData, 0, dfa.DocumentData.Length);

            using (SpreadsheetDocument cXmlFile = SpreadsheetDocument.Open(ms, true))
            {
                CustomXmlPart customXmlPart = cXmlFile.WorkbookPart.FindCustomXmlPartByNamespace(ns);

                if (customXmlPart == null)
                {
                    customXmlPart = cXmlFile.WorkbookPart.AddCustomXmlPart(CustomXmlPartType.CustomXml);
                }

                // A freshly written stream sits at its end; rewinding makes FeedData copy the
                // whole content.
                stream.Seek(0, SeekOrigin.Begin);
                customXmlPart.FeedData(stream);

                cXmlFile.WorkbookPart.Workbook.Save();
                cXmlFile.Package.Flush();
            }

            // The array is taken after the package is closed, so it holds the saved changes.
            dfa.DocumentData = ms.ToArray();
        }

        public List<string> GetCxmlNamespaces()
        {
            if (dfa.DocumentData == null)
            {
                return new List<string>();
            }
            MemoryStream ms = new MemoryStream(dfa.DocumentData);

            using (SpreadsheetDocument cXmlFile = SpreadsheetDocument.Open(ms, false))
            {
                return cXmlFile.WorkbookPart.CustomXmlParts.Select(x =>
                {
                    // Each part is parsed to read its root element's namespace; a root without a
                    // namespace gives an empty string, and a missing root gives a null entry.
                    XElement root = XDocument.Load(x.GetStream()).Root;
                    return root?.Name.NamespaceName;
                }).ToList();
            }
        }
    }
}
