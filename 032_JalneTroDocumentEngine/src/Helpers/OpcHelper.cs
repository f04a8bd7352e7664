using System;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace JalneTro.DocumentEngine.Helpers
{
    /// <summary>
    ///     Converts between an Open XML package and its Flat OPC form (one XML document with a
    ///     pkg:part per part; relationship parts included as XML, binary parts as base64).
    /// </summary>
    public static class OpcHelper
    {
        private static readonly XNamespace Pkg = "http://schemas.microsoft.com/office/2006/xmlPackage";

        private static readonly XNamespace Rel = "http://schemas.openxmlformats.org/package/2006/relationships";

        private const string RelationshipContentType = "application/vnd.openxmlformats-package.relationships+xml";

        /// <summary>
        ///     Returns the package as a Flat OPC document.
        /// </summary>
        /// <param name="package">The package to read.</param>
        /// <returns>The Flat OPC document.</returns>
        public static XDocument OpcToFlatOpc(this Package package)
        {
            var parts = package.GetParts().Where(p => p.ContentType != RelationshipContentType).ToList();
            var root = new XElement(Pkg + "package", new XAttribute(XNamespace.Xmlns + "pkg", Pkg.NamespaceName));

            root.Add(RelationshipsToFlatPart(PackUriHelper.GetRelationshipPartUri(new Uri("/", UriKind.Relative)), package.GetRelationships()));
            foreach (var part in parts)
            {
                root.Add(PartToFlatPart(part));
                root.Add(RelationshipsToFlatPart(PackUriHelper.GetRelationshipPartUri(part.Uri), part.GetRelationships()));
            }

            var progId = parts.Any(p => p.ContentType.Contains("spreadsheetml")) ? "Excel.Sheet"
                : parts.Any(p => p.ContentType.Contains("presentationml")) ? "PowerPoint.Show" : "Word.Document";

            return new XDocument(
                new XDeclaration("1.0", "UTF-8", "yes"),
                new XProcessingInstruction("mso-application", $"progid=\"{progId}\""),
                root);
        }

        /// <summary>
        ///     Builds a package from a Flat OPC document.
        /// </summary>
        /// <param name="document">The Flat OPC document.</param>
        /// <returns>A stream at position 0 holding the package.</returns>
        public static MemoryStream FlatToOpc(this XDocument document)
        {
            var stream = new MemoryStream();
            FlatToOpc(document, stream);
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        ///     Writes the package described by a Flat OPC document into the stream.
        /// </summary>
        /// <param name="document">The Flat OPC document.</param>
        /// <param name="output">The stream the package is written to.</param>
        public static void FlatToOpc(XDocument document, Stream output)
        {
            var flatParts = document.Root.Elements(Pkg + "part").ToList();
            using (var package = Package.Open(output, FileMode.Create, FileAccess.ReadWrite))
            {
                // Parts first, so that relationships can be attached to their source parts.
                foreach (var flatPart in flatParts.Where(p => !IsRelationshipPart(p)))
                {
                    var part = package.CreatePart(new Uri((string)flatPart.Attribute(Pkg + "name"), UriKind.Relative),
                                                  (string)flatPart.Attribute(Pkg + "contentType"),
                                                  CompressionOption.Normal);
                    using (var partStream = part.GetStream(FileMode.Create, FileAccess.Write))
                    {
                        var xmlData = flatPart.Element(Pkg + "xmlData");
                        if (xmlData != null)
                        {
                            using (var writer = XmlWriter.Create(partStream))
                            {
                                xmlData.Elements().First().WriteTo(writer);
                            }
                        }
                        else
                        {
                            var bytes = Convert.FromBase64String((string)flatPart.Element(Pkg + "binaryData") ?? string.Empty);
                            partStream.Write(bytes, 0, bytes.Length);
                        }
                    }
                }

                foreach (var flatPart in flatParts.Where(IsRelationshipPart))
                {
                    // "/word/_rels/document.xml.rels" holds the relationships of "/word/document.xml",
                    // "/_rels/.rels" those of the package.
                    var name = (string)flatPart.Attribute(Pkg + "name");
                    var folder = name.Substring(0, name.LastIndexOf("/_rels/", StringComparison.Ordinal));
                    var sourceName = name.Substring(folder.Length + "/_rels/".Length);
                    sourceName = sourceName.Substring(0, sourceName.Length - ".rels".Length);
                    var isPackageLevel = sourceName.Length == 0;
                    var sourceUri = new Uri(folder + "/" + sourceName, UriKind.Relative);
                    foreach (var relationship in flatPart.Descendants(Rel + "Relationship"))
                    {
                        var mode = (string)relationship.Attribute("TargetMode") == "External" ? TargetMode.External : TargetMode.Internal;
                        // Internal targets are always relative ("/word/document.xml" would read as a file URI on Mono).
                        var target = new Uri((string)relationship.Attribute("Target"), mode == TargetMode.Internal ? UriKind.Relative : UriKind.RelativeOrAbsolute);
                        var type = (string)relationship.Attribute("Type");
                        var id = (string)relationship.Attribute("Id");
                        if (isPackageLevel)
                            package.CreateRelationship(target, mode, type, id);
                        else
                            package.GetPart(sourceUri).CreateRelationship(target, mode, type, id);
                    }
                }
            }
        }

        private static bool IsRelationshipPart(XElement flatPart)
        {
            return (string)flatPart.Attribute(Pkg + "contentType") == RelationshipContentType;
        }

        private static XElement PartToFlatPart(PackagePart part)
        {
            using (var stream = part.GetStream(FileMode.Open, FileAccess.Read))
            {
                var flatPart = new XElement(Pkg + "part",
                                            new XAttribute(Pkg + "name", part.Uri.OriginalString),
                                            new XAttribute(Pkg + "contentType", part.ContentType));
                if (part.ContentType.EndsWith("xml", StringComparison.OrdinalIgnoreCase))
                {
                    flatPart.Add(new XElement(Pkg + "xmlData", XElement.Load(stream)));
                }
                else
                {
                    using (var buffer = new MemoryStream())
                    {
                        stream.CopyTo(buffer);
                        flatPart.Add(new XElement(Pkg + "binaryData", Convert.ToBase64String(buffer.ToArray(), Base64FormattingOptions.InsertLineBreaks)));
                    }
                }

                return flatPart;
            }
        }

        private static XElement RelationshipsToFlatPart(Uri relationshipPartUri, PackageRelationshipCollection relationships)
        {
            var list = relationships.ToList();
            if (list.Count == 0)
                return null;

            return new XElement(Pkg + "part",
                                new XAttribute(Pkg + "name", relationshipPartUri.OriginalString),
                                new XAttribute(Pkg + "contentType", RelationshipContentType),
                                new XElement(Pkg + "xmlData",
                                             new XElement(Rel + "Relationships",
                                                          list.Select(r => new XElement(Rel + "Relationship",
                                                                                        new XAttribute("Id", r.Id),
                                                                                        new XAttribute("Type", r.RelationshipType),
                                                                                        new XAttribute("Target", r.TargetUri.OriginalString),
                                                                                        r.TargetMode == TargetMode.External ? new XAttribute("TargetMode", "External") : null)))));
        }
    }
}
