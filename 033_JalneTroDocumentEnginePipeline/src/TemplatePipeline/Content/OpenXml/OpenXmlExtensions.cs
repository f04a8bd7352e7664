using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using System.IO;
using System.Xml;

namespace JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml
{
    /// <summary>
    /// The find and update helpers are repeated for Word, Excel and PowerPoint because each keeps
    /// its custom XML parts under a different root part (main document, workbook, presentation).
    /// </summary>
    public static class OpenXmlExtensions
    {
        /// <summary>
        /// Finds the <see cref="CustomXmlPart"/> which was stored with the given namespace uri within the given <see cref="WordprocessingDocument"/>.
        /// </summary>
        /// <param name="wp">Document to search</param>
        /// <param name="ns">namespace uri</param>
        public static CustomXmlPart FindCustomXmlPartByNamespace(this WordprocessingDocument wp, string ns)
        {
            foreach (CustomXmlPart customXmlPart in wp.MainDocumentPart.CustomXmlParts)
            {
                using (Stream stream = customXmlPart.GetStream())
                {
                    try
                    {
                        using (XmlReader reader = XmlReader.Create(stream))
                        {
                            // Skips the XML declaration, comments and whitespace until the first
                            // element, whose namespace identifies the part.
                            while (reader.Read() && !reader.NodeType.Equals(XmlNodeType.Element))
                            {
                            }

                            // When several parts share a namespace, the first one in enumeration
                            // order is returned.
                            if (reader.NamespaceURI == ns)
                            {
                                return customXmlPart;
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Creates or overwrites a <see cref="CustomXmlPart"/> stored with the given namespace uri in a WordprocessingDocument.
        /// </summary>
        /// <returns>true if the part was overwritten, false if no part existed and a new one is created</returns>
        public static bool UpdateOrCreateCustomXmlPart(this WordprocessingDocument document, string ns, Stream content)
        {
            // A null namespace never matches, so each call adds a new part.
            CustomXmlPart xmlpart = ns == null ? null : document.FindCustomXmlPartByNamespace(ns);
            bool partExisted = xmlpart != null;

            if (xmlpart == null)
            {
                xmlpart = document.MainDocumentPart.AddCustomXmlPart(CustomXmlPartType.CustomXml);
            }
            // The content is rewound so the whole payload is written whatever the caller's
            // position was. The content stream must be seekable.
            content.Seek(0L, SeekOrigin.Begin);
            xmlpart.FeedData(content);

            // Saving and flushing write the change into the package stream, so ToArray and later
            // readers see the new part.
            document.MainDocumentPart.Document.Save();
            document.Package.Flush();

            return partExisted;
        }

        /// <summary>
        /// Finds the <see cref="CustomXmlPart"/> which was stored with the given namespace uri within the given <see cref="SpreadsheetDocument"/>.
        /// </summary>
        /// <param name="wp">Document to search</param>
        /// <param name="ns">namespace uri</param>
        public static CustomXmlPart FindCustomXmlPartByNamespace(this SpreadsheetDocument wp, string ns)
        {
            foreach (CustomXmlPart customXmlPart in wp.WorkbookPart.CustomXmlParts)
            {
                using (Stream stream = customXmlPart.GetStream())
                {
                    try
                    {
                        using (XmlReader reader = XmlReader.Create(stream))
                        {
                            while (reader.Read() && !reader.NodeType.Equals(XmlNodeType.Element))
                            {
                            }

                            if (reader.NamespaceURI == ns)
                            {
                                return customXmlPart;
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Creates or overwrites a <see cref="CustomXmlPart"/> stored with the given namespace uri in a SpreadsheetDocument.
        /// </summary>
        /// <returns>true if the part was overwritten, false if no part existed and a new one is created</returns>
        public static bool UpdateOrCreateCustomXmlPart(this SpreadsheetDocument document, string ns, Stream content)
        {
            // Same rules as the Word version, but applied to parts under the workbook.
            CustomXmlPart xmlpart = ns == null ? null : document.FindCustomXmlPartByNamespace(ns);
            bool partExisted = xmlpart != null;

            if (xmlpart == null)
            {
                xmlpart = document.WorkbookPart.AddCustomXmlPart(CustomXmlPartType.CustomXml);
            }
            content.Seek(0L, SeekOrigin.Begin);
            xmlpart.FeedData(content);

            document.WorkbookPart.Workbook.Save();
            document.Package.Flush();

            return partExisted;
        }

        /// <summary>
        /// Finds the <see cref="CustomXmlPart"/> which was stored with the given namespace uri within the given <see cref="PresentationDocument"/>.
        /// </summary>
        /// <param name="wp">Document to search</param>
        /// <param name="ns">namespace uri</param>
        public static CustomXmlPart FindCustomXmlPartByNamespace(this PresentationDocument wp, string ns)
        {
            foreach (CustomXmlPart customXmlPart in wp.PresentationPart.CustomXmlParts)
            {
                using (Stream stream = customXmlPart.GetStream())
                {
                    try
                    {
                        using (XmlReader reader = XmlReader.Create(stream))
                        {
                            while (reader.Read() && !reader.NodeType.Equals(XmlNodeType.Element))
                            {
                            }

                            if (reader.NamespaceURI == ns)
                            {
                                return customXmlPart;
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Creates or overwrites a <see cref="CustomXmlPart"/> stored with the given namespace uri in a PresentationDocument.
        /// </summary>
        /// <returns>true if the part was overwritten, false if no part existed and a new one is created</returns>
        public static bool UpdateOrCreateCustomXmlPart(this PresentationDocument document, string ns, Stream content)
        {
            // Same rules as the Word version, but applied to parts under the presentation.
            CustomXmlPart xmlpart = ns == null ? null : document.FindCustomXmlPartByNamespace(ns);
            bool partExisted = xmlpart != null;

            if (xmlpart == null)
            {
                xmlpart = document.PresentationPart.AddCustomXmlPart(CustomXmlPartType.CustomXml);
            }
            content.Seek(0L, SeekOrigin.Begin);
            xmlpart.FeedData(content);

            document.PresentationPart.Presentation.Save();
            document.Package.Flush();

            return partExisted;
        }

        /// <summary>
        /// True only when a numbering id is present with value 0. Null or missing values give
        /// false.
        /// </summary>
        public static bool NumberingIdMeansInterruptingInheritance(this NumberingId numberingId)
        {
            if (numberingId == null)
                return false;

            return numberingId?.Val?.HasValue == true && numberingId.Val.Value == 0;
        }
    }
}
