using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using NetOffice.OfficeApi.Enums;
using NetOffice.WordApi;

namespace JalneTro.AddIn.Shared.Extensions
{
    /// <summary>
    /// Filling a Word document from flat OPC and finding its shapes.
    /// </summary>
    public static class DocumentExtension
    {
        private static readonly XNamespace Pkg = "http://schemas.microsoft.com/office/2006/xmlPackage";

        public static void InsertFlatXml(this Document document, XDocument xml, Action opFinishedAction, bool enableStoringParameters = false, bool enableAutosave = false, string xmlString = null)
        {
            document.InsertFlatXml(xml.ToString(SaveOptions.DisableFormatting), opFinishedAction, enableStoringParameters, enableAutosave, xmlString);
        }

        /// <summary>
        /// Replaces the document's content by the flat OPC package xml and then calls
        /// opFinishedAction. Word does not take custom XML parts from inserted XML: with
        /// enableStoringParameters those of xmlString (else of xml) replace the document's parts of
        /// the same namespace. Without enableAutosave, Word's autosave is off while inserting.
        /// </summary>
        public static void InsertFlatXml(this Document document, string xml, Action opFinishedAction, bool enableStoringParameters = false, bool enableAutosave = false, string xmlString = null)
        {
            var options = document.Application.Options;
            var saveInterval = options.SaveInterval;
            if (!enableAutosave)
            {
                options.SaveInterval = 0;
            }

            try
            {
                document.Content.InsertXML(xml);
                if (enableStoringParameters)
                {
                    StoreCustomXmlParts(document, xmlString ?? xml);
                }
            }
            finally
            {
                options.SaveInterval = saveInterval;
            }

            opFinishedAction?.Invoke();
        }

        private static void StoreCustomXmlParts(Document document, string flatXml)
        {
            var roots = XDocument.Parse(flatXml).Descendants(Pkg + "part")
                .Where(part => Regex.IsMatch((string)part.Attribute(Pkg + "name") ?? string.Empty, @"^/customXml/item\d+\.xml$"))
                .Select(part => part.Element(Pkg + "xmlData")?.Elements().FirstOrDefault())
                .Where(root => root != null);
            foreach (var root in roots)
            {
                foreach (var existing in document.CustomXMLParts.SelectByNamespace(root.Name.NamespaceName).ToList())
                {
                    existing.Delete();
                }

                document.CustomXMLParts.Add(root.ToString(SaveOptions.DisableFormatting));
            }
        }

        /// <summary>
        /// The shapes of the body and of the headers and footers (of the first section, or of all
        /// sections) that match the predicate; with includeGroupItems also the shapes in groups.
        /// </summary>
        public static IEnumerable<Shape> GetAllShapes(this Document document, Func<Shape, bool> predicate, bool includeGroupItems, bool includeAllSections)
        {
            var shapes = document.Shapes.ToList();
            var sections = includeAllSections ? document.Sections.ToList() : new List<Section> { document.Sections.First };
            foreach (var section in sections)
            {
                shapes.AddRange(section.Headers.Concat(section.Footers).SelectMany(headerFooter => headerFooter.Shapes));
            }

            if (includeGroupItems)
            {
                shapes.AddRange(shapes.Where(shape => shape.Type == MsoShapeType.msoGroup).SelectMany(shape => shape.GroupItems).ToList());
            }

            return shapes.Where(predicate).ToList();
        }

        /// <summary>
        /// Whether the shape has text (a text box); Word fails on the text range of others.
        /// </summary>
        public static bool ShapeHasTextRange(Shape shape)
        {
            try
            {
                return shape.TextFrame?.TextRange != null;
            }
            catch (COMException)
            {
                return false;
            }
        }
    }
}
