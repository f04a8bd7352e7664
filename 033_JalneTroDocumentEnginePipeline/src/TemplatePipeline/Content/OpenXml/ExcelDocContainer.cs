/*
 * Holds an Excel workbook opened for editing over an in-memory copy of its bytes, and serves
 * custom XML parts from the workbook part. Parts are matched by the namespace of each part's root
 * element. The container also exposes the underlying package.
 */
using DocumentFormat.OpenXml.Packaging;
using System;
using System.IO;
using System.IO.Packaging;
using System.Xml.Linq;

namespace JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml
{
    public class ExcelDocContainer : IDisposable, ICustomXmlStore, ISystemIOPackageContainer
    {
        public ExcelDocContainer(byte[] data, bool isEditable = true)
        {
            MemoryStream memoryStream = new MemoryStream();
            memoryStream.Write(data, 0, data.Length);
            // Edits go to the container's own stream, so the caller's byte array is left
            // untouched.
            Document = SpreadsheetDocument.Open(memoryStream, true);
            Stream = memoryStream;
        }

        public MemoryStream Stream { get; }

        public SpreadsheetDocument Document { get; }

        public void Dispose()
        {
            // The document is disposed before the stream it writes into.
            Document.Dispose();
            Stream.Dispose();
        }

        public byte[] ToArray()
        {
            // Close flushes pending package changes into Stream; the bytes are copied after that,
            // then the container disposes itself, so it cannot be used once ToArray returns.
            Document.Close();
            byte[] arr = Stream.ToArray();
            Dispose();
            return arr;
        }

        public XDocument GetCustomXmlPart(string ns)
        {
            CustomXmlPart part = OpenXmlExtensions.FindCustomXmlPartByNamespace(Document, ns);
            // Null when no part's root element carries this namespace.
            if (part == null) return default;
            using (var partStream = part.GetStream()) return XDocument.Load(partStream);
        }
        public bool UpdateOrCreateCustomXmlPart(string ns, Stream content)
        {
            return Document.UpdateOrCreateCustomXmlPart(ns, content);
        }

        public bool HasCustomXmlPart(string ns)
        {
            return Document.FindCustomXmlPartByNamespace(ns) != null;
        }

        public Package Package => Document.Package;
    }
}
