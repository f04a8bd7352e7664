/*
 * Extension helpers for moving Word document pieces between packages, renumbering ids, validating,
 * and setting custom properties. Styles and numbering are exposed as XDocument so a caller can
 * extract them, edit or merge them, and write them back. Headers and footers are copied part by
 * part: image parts are duplicated and their relationship ids rewritten in the copied XML, then
 * the target's section properties are pointed at the new part. The Update* methods pass one
 * running counter through the main document, then every header part, then every footer part, and
 * return the next unused value so that calls can be chained.
 */
namespace JalneTro.DocumentEngine.Documents.Word
{
    using DocumentFormat.OpenXml;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;
    using DocumentFormat.OpenXml.Packaging;
    using DocumentFormat.OpenXml.Validation;
    using DocumentFormat.OpenXml.Wordprocessing;
    using DocumentFormat.OpenXml.CustomProperties;
    using DocumentFormat.OpenXml.VariantTypes;
    using System.Xml.XPath;
    using Helpers;
    using JalneTro.Shared.Helper;
    using JalneTro.Shared.NetStandard.Infrastructure;
    using DocumentFormat.OpenXml.Drawing.Wordprocessing;

    public static class WordProcessing
    {
        /// <summary>
        /// Loads one styles part into an XDocument. The flag picks either the styles-with-effects
        /// part or the plain style definitions part. Returns null when the chosen part is absent.
        /// </summary>
        public static XDocument ExtractStyles(this WordprocessingDocument document, bool getStylesWithEffectsPart = true)
        {
            XDocument styles = null;
            var mainDocumentPart = document.MainDocumentPart;
            // Both part types derive from StylesPart, so the cast lets one variable hold either
            // one; either property may be null.
            StylesPart stylePart = getStylesWithEffectsPart ? (StylesPart)mainDocumentPart.StylesWithEffectsPart : mainDocumentPart.StyleDefinitionsPart;
            if (stylePart != null)
            {
                using (XmlReader reader = XmlReader.Create(stylePart.GetStream(FileMode.Open, FileAccess.Read)))
                {
                    styles = XDocument.Load(reader);
                }
            }

            return styles;
        }

        /// <summary>
        /// Overwrites the chosen styles part with newStyles. FileMode.Create truncates the old
        /// content before writing. When the chosen part does not exist, nothing is written and no
        /// part is created.
        /// </summary>
        public static void ReplaceStyles(this WordprocessingDocument document, XDocument newStyles, bool setStylesWithEffectsPart = true)
        {
            var mainDocumentPart = document.MainDocumentPart;
            StylesPart stylePart = setStylesWithEffectsPart ? (StylesPart)mainDocumentPart.StylesWithEffectsPart : mainDocumentPart.StyleDefinitionsPart;
            if (stylePart != null)
            {
                using (var stream = stylePart.GetStream(FileMode.Create, FileAccess.Write))
                {
                    newStyles.Save(new StreamWriter(stream));
                }
            }
        }

        /// <summary>
        /// Returns the document's first sectPr as an XDocument, or null when the body contains
        /// none.
        /// </summary>
        public static XDocument ExtractSectionPropertiesXml(this WordprocessingDocument document)
        {
            var sectpr = ExtractSectionProperties(document);
            if (sectpr != null)
            {
                return sectpr.GetXml();
            }

            return null;
        }


        /// <summary>
        /// Serialises any OpenXmlElement into a new XDocument through the XDocument's own writer.
        /// The writer has to be disposed before the document is returned, so that the written nodes
        /// are committed to doc.
        /// </summary>
        public static XDocument GetXml(this OpenXmlElement element)
        {
            var doc = new XDocument();

            using (var writer = doc.CreateWriter())
            {
                element.WriteTo(writer);
            }

            return doc;
        }

        /// <summary>
        /// Descendants are enumerated in document order. A sectPr inside a paragraph's properties
        /// therefore comes before the final body-level one, so this returns the properties of the
        /// first section. Returns null when there is none.
        /// </summary>
        public static SectionProperties ExtractSectionProperties(this WordprocessingDocument document)
        {
            return document.MainDocumentPart.Document.Body.Descendants<SectionProperties>().FirstOrDefault();
        }

        /// <summary>
        /// Replaces that first sectPr with a new element parsed from content's XML text, keeping
        /// its position in the same parent. If the document has no sectPr, nothing is changed.
        /// </summary>
        public static void ReplaceSectionProperties(this WordprocessingDocument document,XDocument content, bool replaceAllSections = false)
        {
            var sectPr = ExtractSectionProperties(document);
            if (sectPr == null)
            {
                return;
            }

            var parent = sectPr.Parent;
            var newSectionProperties = new SectionProperties(content.ToString());
            parent.ReplaceChild(newSectionProperties, sectPr);
        }

        /// <summary>
        /// Adds the header information from the 'fromDocument'
        /// </summary>
        /// <param name="document">The to document.</param>
        /// <param name="fromDocument">The from document.</param>
        public static void AddHeaderFrom(this WordprocessingDocument document, WordprocessingDocument fromDocument)
        {
            // Nothing is copied when the source has no header parts at all. Otherwise the default,
            // even and first header types are each handled on their own, and a type the source
            // never references is skipped.
            if (!fromDocument.MainDocumentPart.HeaderParts.Any()) return;

            var mainPart = document.MainDocumentPart;
            var body = mainPart.Document;

            var fromMainPart = fromDocument.MainDocumentPart;
            var fromBody = fromMainPart.Document;

            var newHeaderType = new List<HeaderFooterValues>() { HeaderFooterValues.Default, HeaderFooterValues.Even, HeaderFooterValues.First };
            // For each type, only the first matching reference found across all source sections is
            // used. A source whose sections carry different headers therefore contributes one
            // header per type.
            foreach (var currentHeaderType in newHeaderType)
            {
                // Per-iteration copy that the FirstOrDefault lambda below captures.
                var type = currentHeaderType;
                var newHeaderReference =
                    fromBody.Body.Descendants<SectionProperties>().SelectMany(x => x.Elements<HeaderReference>())
                        .FirstOrDefault(x => x.Type == type);

                if (newHeaderReference == null) continue;

                // The reference id is resolved against the source main part. If it does not lead
                // to a HeaderPart, this type is skipped and no part is added to the target.
                var oldHeaderPart = fromMainPart.GetPartById(newHeaderReference.Id) as HeaderPart;
                if (oldHeaderPart == null) continue;

                //create a new header part and add it to our body
                var newHeaderPart = mainPart.AddNewPart<HeaderPart>();
                // This relationship id is generated in the target package, and it is the value the
                // target section references will carry after AdjustReferences.
                var newRelId = mainPart.GetIdOfPart(newHeaderPart);

                //feed the header data to our new header
                FeedHeaderPart(newHeaderPart, oldHeaderPart);

                //get the valid section properties elements
                var sectPrs = GetValidSectionProperties(body.Body.Descendants<SectionProperties>());
                //adjust all section propertie and remove any validation problems
                AdjustReferences<HeaderReference>(type, newRelId, sectPrs);

                // Saving through the SDK's Header root re-serialises the XML that FeedHeaderPart
                // wrote into the part stream.
                newHeaderPart.Header.Save();

            }
        }

        /// <summary>
        /// In each given sectPr that already holds references of kind T with the requested type,
        /// all of them are removed, their relationship ids are recorded, and one new reference to
        /// rId is put first. A section with no reference of that type is left unchanged, so it does
        /// not gain one. For example, a sectPr holding default references rId5 and rId6 loses both,
        /// the list records both, and a single default reference to rId is prepended. The ids from
        /// all sections are returned together.
        /// </summary>
        private static List<string> AdjustReferences<T>(HeaderFooterValues type, string rId,
            IEnumerable<SectionProperties> sectPrs)
            where T : HeaderFooterReferenceType, new()
        {
            var removedParts = new List<string>();

            foreach (var sectPr in sectPrs)
            {
                //delete all "old" references associated with this type
                var headerReferences = sectPr.Descendants<T>().Where(x => x.Type == type).ToList();

                //if there are references then we need to do a complete replacement
                if (headerReferences.Count > 0)
                {
                    // The ToList above materialises the matches, so removing elements here does
                    // not disturb the Descendants enumeration.
                    headerReferences.ForEach(x =>
                    {
                        removedParts.Add(x.Id);
                        x.Remove();
                    });
                    //set the reference element first, this is according to the OpenXML SDK validation schema-All EG_HdrFtrReferences elements must come before any other elements in a sectPr element.
                    var reference = new T() { Id = rId, Type = type };
                    // AddNamespaceDeclaration is called on the prepended reference, declaring the
                    // r prefix there so that its r:id attribute serialises with the relationships
                    // namespace.
                    sectPr.PrependChild(reference).AddNamespaceDeclaration("r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
                }
            }

            return removedParts;
        }

        /// <summary>
        /// Copies the source header's bytes into the new part. For every image part of the source,
        /// it adds a copy and rewrites references in the copied XML from the source relationship id
        /// to the new one. The references covered are DrawingML a:blip r:embed and VML v:fill and
        /// v:imagedata r:id. Hyperlink relationships are then re-added under their original ids, so
        /// r:id values that point at them in the copied XML keep matching.
        /// </summary>
        private static void FeedHeaderPart(HeaderPart newHeaderPart, HeaderPart srcHeaderPart)
        {
            newHeaderPart.FeedData(srcHeaderPart.GetStream());
            // The queries and the LookupNamespace calls below depend on this manager mapping the
            // a, v and r prefixes.
            var nsManager = XmlHelper.CreateNamespaceManager();
            var header = new XmlDocument();
            // The copied XML is parsed once. Every id rewrite in the loop below works on this
            // in-memory copy, which is written back to the part only after all images are
            // processed.
            header.Load(newHeaderPart.GetStream());
            srcHeaderPart.ImageParts.ToList().ForEach(ipt =>
            {
                var ip = newHeaderPart.AddImagePart(ImagePartType.Png);
                ip.FeedData(ipt.GetStream());
                // For example, if the source header refers to an image as rId3 and the new part
                // gave its copy rId1, then every matching attribute with value rId3 in the copy
                // becomes rId1.
                var oldRelationshipId = srcHeaderPart.GetIdOfPart(ipt);
                var newRelationshipId = newHeaderPart.GetIdOfPart(ip);
                // The whole copy is searched again for each image, so every place that uses this
                // particular image is updated, wherever it appears.
                var blips = header.SelectNodes("//a:blip", nsManager);
                if (blips != null)
                    foreach (XmlNode image in blips)
                    {
                        // Nodes with no attribute collection cannot hold an id and are skipped.
                        if (image.Attributes == null)
                        {
                            continue;
                        }
                        var embedAttribute = image.Attributes["embed", nsManager.LookupNamespace("r")];
                        if (embedAttribute != null && embedAttribute.Value == oldRelationshipId)
                            embedAttribute.Value = newRelationshipId;
                    }
                // VML fills and imagedata point at images through r:id instead of r:embed, so they
                // are matched on a different attribute name.
                var fills = header.SelectNodes("//v:fill", nsManager);
                if (fills != null)
                    foreach (XmlNode image in fills)
                    {
                        if (image.Attributes == null)
                        {
                            continue;
                        }

                        var embedAttribute = image.Attributes["id", nsManager.LookupNamespace("r")];
                        if (embedAttribute != null && embedAttribute.Value == oldRelationshipId)
                            embedAttribute.Value = newRelationshipId;
                    }
                var imagedatas = header.SelectNodes("//v:imagedata", nsManager);
                if (imagedatas != null)
                    foreach (XmlNode image in imagedatas)
                    {
                        if (image.Attributes == null)
                        {
                            continue;
                        }
                        var embedAttribute = image.Attributes["id", nsManager.LookupNamespace("r")];
                        if (embedAttribute != null && embedAttribute.Value == oldRelationshipId)
                            embedAttribute.Value = newRelationshipId;
                    }
            });
            // Writes the rewritten XML back into the new part's stream.
            header.Save(newHeaderPart.GetStream());
            // Each hyperlink relationship keeps its source id, its target URI and whether it is
            // external.
            srcHeaderPart.HyperlinkRelationships.ToList().ForEach(x =>
            {
                newHeaderPart.AddHyperlinkRelationship(x.Uri, x.IsExternal, x.Id);
            });

        }

        /// <summary>
        /// Footer counterpart of AddHeaderFrom. For each of the three types, the first source
        /// footer reference is resolved, copied into a new target FooterPart with its images and
        /// hyperlinks, and the new relationship id is pushed into the target's eligible sections.
        /// Nothing happens when the source has no footer parts.
        /// </summary>
        public static void AddFooterFrom(this WordprocessingDocument document, WordprocessingDocument fromDocument)
        {
            if (!fromDocument.MainDocumentPart.FooterParts.Any()) return;

            var mainPart = document.MainDocumentPart;
            var body = mainPart.Document;

            var fromMainPart = fromDocument.MainDocumentPart;
            var fromBody = fromMainPart.Document;

            var newHeaderType = new List<HeaderFooterValues>() { HeaderFooterValues.Default, HeaderFooterValues.Even, HeaderFooterValues.First };
            foreach (var currentHeaderType in newHeaderType)
            {
                var type = currentHeaderType;
                var newFooterReference =
                    fromBody.Body.Descendants<SectionProperties>().SelectMany(x => x.Elements<FooterReference>())
                        .FirstOrDefault(x => x.Type == type);

                if (newFooterReference == null) continue;

                // Skipped when the reference does not resolve to a FooterPart.
                var oldFooterPart = fromMainPart.GetPartById(newFooterReference.Id) as FooterPart;
                if (oldFooterPart == null) continue;

                var newFooterPart = mainPart.AddNewPart<FooterPart>();
                var newRelId = mainPart.GetIdOfPart(newFooterPart);

                FeedFooterPart(newFooterPart, oldFooterPart);

                // The sections are filtered the same way as for headers, so continuous sections
                // after the first receive no new footer reference.
                var sectPrs = GetValidSectionProperties(body.Body.Descendants<SectionProperties>());
                AdjustReferences<FooterReference>(type, newRelId, sectPrs);

                // Re-serialises the XML that FeedFooterPart wrote into the new part.
                newFooterPart.Footer.Save();
            }
        }

        /// <summary>
        /// True for a section that has no w:type element, or whose type is anything other than
        /// continuous.
        /// </summary>
        private static bool IsValidSectionProperty(SectionProperties properties)
        {
            var sectionType = properties.Elements<SectionType>().FirstOrDefault();
            return sectionType == null || sectionType.Val != SectionMarkValues.Continuous;
        }

        /// <summary>
        /// The input is materialised once, so First() and the filter see the same list. The first
        /// sectPr is always kept, even when it is continuous. For example, sections [continuous,
        /// nextPage, continuous] yield the first two. An empty input yields an empty result,
        /// because First() only runs inside the per-element filter. The Where is lazy and is
        /// evaluated when AdjustReferences enumerates it.
        /// </summary>
        private static IEnumerable<SectionProperties> GetValidSectionProperties(IEnumerable<SectionProperties> input)
        {
            IList<SectionProperties> result = input as IList<SectionProperties> ?? input.ToList();

            //not a continuous type of section so add it in
            return result.Where(x => x == result.First() || IsValidSectionProperty(x));
        }

        /// <summary>
        /// Same copying as FeedHeaderPart, applied to a footer. The blip lookup passes the
        /// relationships namespace URI directly instead of resolving the r prefix.
        /// </summary>
        private static void FeedFooterPart(FooterPart newFooterPart, FooterPart srcFooterPart)
        {
            newFooterPart.FeedData(srcFooterPart.GetStream());
            var nsManager = XmlHelper.CreateNamespaceManager();
            var footer = new XmlDocument();
            footer.Load(newFooterPart.GetStream());

            srcFooterPart.ImageParts.ToList().ForEach(ipt =>
            {
                // One new image part per source image, fed with the source bytes.
                var ip = newFooterPart.AddImagePart(ImagePartType.Png);
                ip.FeedData(ipt.GetStream());
                var oldRelationshipId = srcFooterPart.GetIdOfPart(ipt);
                var newRelationshipId = newFooterPart.GetIdOfPart(ip);
                // As with headers, the whole copy is searched again for each image, so every
                // reference to it is rewritten.
                var blips = footer.SelectNodes("//a:blip", nsManager);
                if (blips != null)
                    foreach (XmlNode image in blips)
                    {
                        if (image.Attributes == null)
                        {
                            continue;
                        }
                        XmlAttribute embedAttribute = image.Attributes["embed", "http://schemas.openxmlformats.org/officeDocument/2006/relationships"];
                        if (embedAttribute != null && embedAttribute.Value == oldRelationshipId)
                            embedAttribute.Value = newRelationshipId;
                    }
                var fills = footer.SelectNodes("//v:fill", nsManager);
                if (fills != null)
                    foreach (XmlNode image in fills)
                    {
                        if (image.Attributes == null)
                        {
                            continue;
                        }
                        var embedAttribute = image.Attributes["id", nsManager.LookupNamespace("r")];
                        if (embedAttribute != null && embedAttribute.Value == oldRelationshipId)
                            embedAttribute.Value = newRelationshipId;
                    }
                var imagedatas = footer.SelectNodes("//v:imagedata", nsManager);
                if (imagedatas != null)
                    foreach (XmlNode image in imagedatas)
                    {
                        if (image.Attributes == null)
                        {
                            continue;
                        }
                        var embedAttribute = image.Attributes["id", nsManager.LookupNamespace("r")];
                        if (embedAttribute != null && embedAttribute.Value == oldRelationshipId)
                            embedAttribute.Value = newRelationshipId;
                    }
            });
            // The rewritten XML goes back into the new footer part's stream.
            footer.Save(newFooterPart.GetStream());
            // Hyperlink relationships keep their source ids, so the copied r:id attributes still
            // match.
            srcFooterPart.HyperlinkRelationships.ToList().ForEach(x =>
            {
                newFooterPart.AddHyperlinkRelationship(x.Uri, x.IsExternal, x.Id);
            });

        }

        /// <summary>
        /// Makes the target's w:evenAndOddHeaders setting match the source: it is added when the
        /// source has it and removed when it does not. The settings parts of both documents are
        /// used without null checks, so both must exist. Per the WordprocessingML standard,
        /// even-page header and footer references are only applied when this setting is present.
        /// </summary>
        public static void SetEvenAndOddHeadersFrom(this WordprocessingDocument document, WordprocessingDocument fromDocument)
        {
            var mainDocumentPart = document.MainDocumentPart;
            var settings = mainDocumentPart.DocumentSettingsPart;

            if (fromDocument.MainDocumentPart.DocumentSettingsPart.Settings.GetFirstChild<EvenAndOddHeaders>() != null)
            {
                // Adds the element only when it is missing, so repeated calls never create
                // duplicates.
                if (settings.Settings.GetFirstChild<EvenAndOddHeaders>() == null)
                {
                    // The element is inserted as the first child of settings.
                    settings.Settings.PrependChild<EvenAndOddHeaders>(new EvenAndOddHeaders());
                }
            }
            else
            {
                //remove it
                if (settings.Settings.GetFirstChild<EvenAndOddHeaders>() != null)
                {
                    settings.Settings.RemoveAllChildren<EvenAndOddHeaders>();
                }
            }
        }

        /// <summary>
        /// Replaces the target's entire numbering part content with the source's bytes, creating
        /// the part first when the target has none. Unlike ReplaceNumberings, nothing is merged.
        /// The method returns without changes if either document or main part is null, or if the
        /// source has no numbering part or no Numbering root.
        /// </summary>
        public static void AddNumberingDefinitionsPart(this WordprocessingDocument document, WordprocessingDocument fromDocument)
        {
            if (fromDocument == null || document == null) return;

            var fromMainDocumentPart = fromDocument.MainDocumentPart;
            var toMainDocumentPart = document.MainDocumentPart;
            if (fromMainDocumentPart == null || toMainDocumentPart == null) return;

            var sourcePart = fromMainDocumentPart.NumberingDefinitionsPart;
            if (sourcePart == null || sourcePart.Numbering == null) return;

            if (toMainDocumentPart.NumberingDefinitionsPart == null)
                toMainDocumentPart.AddNewPart<NumberingDefinitionsPart>();

            // FeedData replaces whatever the target part held with the stream read from the source
            // part.
            using (var stream = sourcePart.GetStream(FileMode.Open))
            {
                toMainDocumentPart.NumberingDefinitionsPart.FeedData(stream);
            }

            // Loading and saving the Numbering root re-serialises the fed content through the SDK.
            toMainDocumentPart.NumberingDefinitionsPart.Numbering.Save();
        }

        /// <summary>
        /// Loads the numbering part into an XDocument the same way ExtractStyles loads styles.
        /// Returns null when the document has no numbering part.
        /// </summary>
        public static XDocument ExtractNumberings(this WordprocessingDocument document)
        {
            XDocument numbers = null;
            var part = document.MainDocumentPart.NumberingDefinitionsPart;
            if (part != null)
                using (XmlReader reader = XmlReader.Create(part.GetStream(FileMode.Open, FileAccess.Read)))
                {
                    numbers = XDocument.Load(reader);
                }

            return numbers;
        }

        /// <summary>
        /// Merges newNumberings into the target's numbering. newNumberings is the base. Existing
        /// abstractNum definitions whose id it lacks are appended. All of its w:num instances are
        /// dropped and replaced by the target's existing ones. For example, if the target has
        /// abstractNum 0 and 3 with num 1 and 2, and newNumberings has abstractNum 0 and 1 with num
        /// 5, the result holds abstractNum 0 and 1 from newNumberings, abstractNum 3 from the
        /// target, and num 1 and 2. If the target had no numbering part, the part created here has
        /// no Numbering root, and newNumberings is used unchanged, num elements included.
        /// </summary>
        public static void ReplaceNumberings(this WordprocessingDocument document, XDocument newNumberings)
        {
            if (newNumberings == null || newNumberings.Root == null) return;

            var mainDocPart = document.MainDocumentPart;
            var numberingPart = mainDocPart.NumberingDefinitionsPart ?? mainDocPart.AddNewPart<NumberingDefinitionsPart>();
            if (numberingPart.Numbering != null)
            {
                var nsmgr = XmlHelper.CreateNamespaceManager();
                //loop through our definitions and append to our new numberings
                foreach (var abstractDefinitions in numberingPart.Numbering.Descendants<AbstractNum>())
                {
                    // Matches on the w:abstractNumId attribute through the w prefix of the
                    // namespace manager. When the id is found, the definition from newNumberings
                    // is the one kept.
                    var node = newNumberings.XPathSelectElement(
                        $".//w:abstractNum[@w:abstractNumId='{abstractDefinitions.AbstractNumberId.Value}']", nsmgr);
                    if (node == null)
                    {
                        // The abstractNum elements are appended before the w:num elements are
                        // re-added below. This keeps all abstractNum elements ahead of all num
                        // elements in the root, the order the numbering schema expects.
                        newNumberings.Root.Add(XElement.Parse(abstractDefinitions.OuterXml));
                    }
                }

                //removal of numbering association
                newNumberings.XPathSelectElements(".//w:num", nsmgr).ToList().ForEach(x => x.Remove());

                // The target's instances are copied in their existing order and placed after every
                // abstractNum.
                foreach (var inst in numberingPart.Numbering.Descendants<NumberingInstance>())
                {
                    newNumberings.Root.Add(XElement.Parse(inst.OuterXml));
                }
            }

            // The merged XML text is parsed into a new Numbering root that replaces the part's
            // root, and is then saved.
            numberingPart.Numbering = new Numbering(newNumberings.ToString());
            numberingPart.Numbering.Save();
        }

        /// <summary>
        /// Runs the docPr, control name and bookmark renumbering in that order, with each step
        /// starting where the previous one ended, so the three kinds never overlap. For example,
        /// startId 1 with three docPr, two controls and four bookmarks gives docPr ids 1 to 3,
        /// names Control4 and Control5, and bookmark ids 6 to 9, and returns 10. A start of zero is
        /// treated as 1. Comment ids are not part of this sequence.
        /// </summary>
        public static uint UpdateIds(this WordprocessingDocument document, uint startId = 1)
        {
            uint newIdValue = startId;
            if (newIdValue == 0)
            {
                newIdValue = 1;
            }

            newIdValue = document.UpdateDocPrId(newIdValue);
            newIdValue = document.UpdateControlNames(newIdValue);
            newIdValue = document.UpdateBookmarkIds(newIdValue);

            return newIdValue;
        }

        /// <summary>
        /// Gives every wp:docPr a consecutive id, first in the main document, then in each header
        /// part, then in each footer part, saving each root after it is changed. Sharing one
        /// counter keeps the ids distinct across all three kinds of part. Returns the next unused
        /// value.
        /// </summary>
        public static uint UpdateDocPrId(this WordprocessingDocument document, uint startId = 1)
        {
            uint newIdValue = startId;
            if (newIdValue == 0)
            {
                newIdValue = 1;
            }
            document.MainDocumentPart.Document.UpdateDocPrId(ref newIdValue);
            document.MainDocumentPart.Document.Save();

            foreach (var headerPart in document.MainDocumentPart.HeaderParts)
            {
                headerPart.Header.UpdateDocPrId(ref newIdValue);
                headerPart.Header.Save();
            }

            foreach (var footerPart in document.MainDocumentPart.FooterParts)
            {
                footerPart.Footer.UpdateDocPrId(ref newIdValue);
                footerPart.Footer.Save();
            }

            return newIdValue;
        }

        /// <summary>
        /// The post-increment gives the first docPr the incoming value and leaves id one past the
        /// last value assigned. For example, id 7 with three docPr assigns 7, 8 and 9 and leaves id
        /// at 10.
        /// </summary>
        private static void UpdateDocPrId(this OpenXmlElement rootElement, ref uint id)
        {
            foreach (var docPr in rootElement.Descendants<DocProperties>())
            {
                docPr.Id = id++;
            }
        }

        /// <summary>
        /// Renames every control to "Control" followed by the counter, covering the main document,
        /// then headers, then footers, and returns the next unused value. For example, a counter at
        /// 4 produces Control4.
        /// </summary>
        public static uint UpdateControlNames(this WordprocessingDocument document, uint startId = 1)
        {
            uint newIdValue = startId;
            if (newIdValue == 0)
            {
                newIdValue = 1;
            }
            document.MainDocumentPart.Document.UpdateControlNames(ref newIdValue);
            document.MainDocumentPart.Document.Save();

            foreach (var headerPart in document.MainDocumentPart.HeaderParts)
            {
                headerPart.Header.UpdateControlNames(ref newIdValue);
                headerPart.Header.Save();
            }

            foreach (var footerPart in document.MainDocumentPart.FooterParts)
            {
                footerPart.Footer.UpdateControlNames(ref newIdValue);
                footerPart.Footer.Save();
            }

            return newIdValue;
        }

        private static void UpdateControlNames(this OpenXmlElement rootElement, ref uint id)
        {
            // Each control consumes one value, even if its name was already unique.
            foreach (var control in rootElement.Descendants<Control>())
            {
                control.Name = "Control" + id++.ToString();
            }
        }

        /// <summary>
        /// Renumbers bookmark start and end pairs with consecutive ids, first in the main document,
        /// then in each header, then in each footer. Each root is saved after it is changed.
        /// Returns the next unused value.
        /// </summary>
        public static uint UpdateBookmarkIds(this WordprocessingDocument document, uint startId = 1)
        {
            uint newIdValue = startId;
            if (newIdValue == 0)
            {
                newIdValue = 1;
            }

            document.MainDocumentPart.Document.UpdateBookmarkIds(ref newIdValue);
            document.MainDocumentPart.Document.Save();


            foreach (var headerPart in document.MainDocumentPart.HeaderParts)
            {
                headerPart.Header.UpdateBookmarkIds(ref newIdValue);
                headerPart.Header.Save();
            }

            foreach (var footerPart in document.MainDocumentPart.FooterParts)
            {
                footerPart.Footer.UpdateBookmarkIds(ref newIdValue);
                footerPart.Footer.Save();
            }

            return newIdValue;
        }

        /// <summary>
        /// Renumbers the comments in the comments part in document order and records an old-to-new
        /// id map. It then rewrites comment range starts, range ends and references in the main
        /// document, headers and footers through that map. Using one map for all rewrites avoids
        /// chains: renumbering 1 to 2 and then 2 to 3 one after the other would send both to 3. For
        /// example, comments with ids 5 and 9 and start 1 become 1 and 2, and a reference with id 9
        /// becomes 2. Returns the next unused value.
        /// </summary>
        public static uint UpdateCommentIds(this WordprocessingDocument document, uint startId = 1)
        {
            uint newIdValue = startId;
            if (newIdValue == 0)
            {
                newIdValue = 1;
            }

            // With no comments part there is nothing to renumber, and the start value is returned
            // unchanged.
            if (document.MainDocumentPart.GetPartsCountOfType<WordprocessingCommentsPart>() == 0)
            {
                return newIdValue;
            }
            var comments = document.MainDocumentPart.WordprocessingCommentsPart.Comments;
            if (!comments.HasChildren)
            {
                return newIdValue;
            }

            var commentIdMap = new Dictionary<uint, uint>();
            foreach (var comment in comments.Descendants<Comment>())
            {
                uint oldId;
                // A comment whose id is not a number keeps that id and uses up no value.
                if (uint.TryParse(comment.Id, out oldId))
                {
                    comment.Id = newIdValue.ToString(CultureInfo.InvariantCulture);
                    // When two comments share an old id, each gets its own new id, but the map
                    // keeps only the first. References to that old id therefore all point at the
                    // first comment.
                    if (!commentIdMap.ContainsKey(oldId))
                    {
                        commentIdMap.Add(oldId, newIdValue);
                    }

                    ++newIdValue;
                }
            }

            RemapCommentIds(document.MainDocumentPart.Document, commentIdMap);
            document.MainDocumentPart.Document.Save();

            foreach (var headerPart in document.MainDocumentPart.HeaderParts)
            {
                RemapCommentIds(headerPart.Header, commentIdMap);
                headerPart.Header.Save();
            }

            foreach (var footerPart in document.MainDocumentPart.FooterParts)
            {
                RemapCommentIds(footerPart.Footer, commentIdMap);
                footerPart.Footer.Save();
            }

            // The comments part is saved only after all references have been rewritten.
            comments.Save();

            return newIdValue;
        }

        /// <summary>
        /// End bookmarks are indexed by their original ids before any start is changed, so each
        /// start can still find its end by the old id after it has been renumbered. A start without
        /// an id is skipped with a warning. A start without a matching end is still renumbered,
        /// with a warning. When several ends share an id, only the first one is updated. Any
        /// exception is traced and swallowed, which leaves the bookmarks renumbered up to that
        /// point and the counter advanced by that many.
        /// </summary>
        private static void UpdateBookmarkIds(this OpenXmlElement rootElement, ref uint id)
        {
            try
            {
                var endBookmarksLookup = rootElement.Descendants<BookmarkEnd>().Where(be => be.Id != null).ToLookup(be => be.Id.Value);
                foreach (BookmarkStart bookmarkStart in rootElement.Descendants<BookmarkStart>())
                {
                    if (bookmarkStart.Id == null || !bookmarkStart.Id.HasValue)
                    {
                        Trace.TraceWarning("UpdateBookmarkIds: Ignoring start bookmark without id");
                        continue;
                    }
                    // The old id is kept so that the end lookup below can use it after the start's
                    // id is overwritten.
                    var startBookmarkId = bookmarkStart.Id.Value;

                    bookmarkStart.Id = System.Convert.ToString(id++);

                    // also update the corresponding end element
                    var endBookmark = endBookmarksLookup[startBookmarkId].FirstOrDefault();
                    if (endBookmark != null)
                    {
                        // The end receives the same new string as its start, so the pair stays
                        // matched.
                        endBookmark.Id = bookmarkStart.Id.Value;
                    }
                    else
                    {
                        Trace.TraceWarning("UpdateBookmarkIds: No corresponding end bookmark found for id '{0}'", startBookmarkId);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("Error updating bookmarks: {0}", ex);
            }
        }

        /// <summary>
        /// Rewrites every comment range start, range end and reference whose numeric id equals
        /// oldCommentId to newId. Ids that are not numbers never match.
        /// </summary>
        private static void UpdateCommentIds(this OpenXmlElement rootElement, uint oldCommentId, uint newId)
        {
            bool MatchOldCommentId(CommentRangeStart x)
            {
                uint xCommentId;

                return uint.TryParse(x.Id,out xCommentId) ? xCommentId == oldCommentId : false;
            }
            
            foreach (CommentRangeStart commentRangeStart in rootElement.Descendants<CommentRangeStart>().Where(MatchOldCommentId))
            {
                commentRangeStart.Id = newId.ToString(CultureInfo.InvariantCulture);
            }
                
            bool MatchOldCommentIdEnd(CommentRangeEnd x)
            {
                uint xCommentId;

                return uint.TryParse(x.Id, out xCommentId) ? xCommentId == oldCommentId : false;
            }
            foreach (CommentRangeEnd commentRangeStart in rootElement.Descendants<CommentRangeEnd>().Where(MatchOldCommentIdEnd))
            {
                commentRangeStart.Id = newId.ToString(CultureInfo.InvariantCulture);
            }
                
            bool MatchOldCommentIdRef(CommentReference x)
            {
                uint xCommentId;

                return uint.TryParse(x.Id, out xCommentId) ? xCommentId == oldCommentId : false;
            }
            foreach (CommentReference commentRangeStart in rootElement.Descendants<CommentReference>().Where(MatchOldCommentIdRef))
            {
                commentRangeStart.Id = newId.ToString(CultureInfo.InvariantCulture);
            }

        }

        /// <summary>
        /// Applies the old-to-new map to all comment range starts, range ends and references under
        /// rootElement. An id that is not a number, or is not in the map, is left as it is.
        /// </summary>
        private static void RemapCommentIds(OpenXmlElement rootElement, IDictionary<uint, uint> idMap)
        {
            foreach (var start in rootElement.Descendants<CommentRangeStart>())
            {
                var mapped = MapCommentId(start.Id, idMap);
                if (mapped != null) start.Id = mapped;
            }
            foreach (var end in rootElement.Descendants<CommentRangeEnd>())
            {
                var mapped = MapCommentId(end.Id, idMap);
                if (mapped != null) end.Id = mapped;
            }
            foreach (var reference in rootElement.Descendants<CommentReference>())
            {
                var mapped = MapCommentId(reference.Id, idMap);
                if (mapped != null) reference.Id = mapped;
            }
        }

        /// <summary>
        /// Returns the mapped id as an invariant-culture string, or null when the id does not parse
        /// or is not in the map. Callers treat null as "leave unchanged". For example, "5" with the
        /// map {5:1} gives "1", and "x" gives null.
        /// </summary>
        private static string MapCommentId(string id, IDictionary<uint, uint> idMap)
        {
            uint oldId;
            uint newId;
            return uint.TryParse(id, out oldId) && idMap.TryGetValue(oldId, out newId)
                ? newId.ToString(CultureInfo.InvariantCulture)
                : null;
        }

        /// <summary>
        /// Validates the package against the given Office file format version and traces each error
        /// with its XPath and the offending node's XML. When suppressOutput is true and there are
        /// errors, the whole package is also traced as Flat OPC XML. Returns true only when there
        /// are no errors.
        /// </summary>
        public static bool IsDocumentValid(WordprocessingDocument doc, FileFormatVersions version = FileFormatVersions.Office2007, bool suppressOutput = false)
        {
            var validator = new OpenXmlValidator(version);
            // The results are materialised so that the loop and the count use one validation pass.
            var errors = validator.Validate(doc).ToList();
            foreach (var error in errors)
            {
                Trace.TraceError($"{error.ErrorType}: '{error.Description}' at {error.Path.XPath}{Environment.NewLine}Data: {error.Node.OuterXml}");
            }

            if (suppressOutput && errors.Count > 0)
            {
                Trace.TraceError(doc.Package.OpcToFlatOpc().ToString());
            }
            
            return errors.Count == 0;
        }

        /// <summary>
        /// Writes one custom document property. A null doc throws. A null value returns OK with
        /// nothing written. DateTime, int, double, string and bool values are written. Any other
        /// type, and any exception while writing, returns OK with a warning instead of failing. A
        /// property with the same name is replaced, and all property ids are then renumbered.
        /// </summary>
        public static ExecutionResult SetCustomProperty(this WordprocessingDocument doc, string propertyName, dynamic propertyValue)
        {
            // Check for a null document object.
            if (doc == null)
            {
                throw new ArgumentNullException("doc");
            }

            // Check for missing property value
            if (propertyValue == null)
            {
                return ExecutionResult.OK();
            }

            var typedPropertyValue = new CustomDocumentProperty();
            var convertedPropertyValue = false;

            try
            {
                // Exactly one of these branches matches, and any other type is rejected below and
                // turns into a warning. A DateTime is converted to UTC and written in sortable
                // form with a trailing Z.
                if (propertyValue is DateTime)
                {
                    // The "s" pattern writes yyyy-MM-ddTHH:mm:ss with no fractional seconds, and
                    // the appended Z marks the value as UTC.
                    typedPropertyValue.VTFileTime = new VTFileTime(
                        string.Format("{0:s}Z", Convert.ToDateTime(propertyValue).ToUniversalTime()));
                    convertedPropertyValue = true;
                }
                if (propertyValue is int)
                {
                    typedPropertyValue.VTInt32 = new VTInt32(
                        propertyValue.ToString());
                    convertedPropertyValue = true;
                }
                if (propertyValue is double)
                {
                    // Invariant culture keeps '.' as the decimal separator, so 1.5 is written as
                    // "1.5" whatever the current culture.
                    typedPropertyValue.VTDouble = new VTDouble(
                        propertyValue.ToString(CultureInfo.InvariantCulture));
                    convertedPropertyValue = true;
                }
                if (propertyValue is string)
                {
                    typedPropertyValue.VTLPWSTR = new VTLPWSTR(
                        propertyValue.ToString());
                    convertedPropertyValue = true;
                }
                if (propertyValue is bool)
                {
                    typedPropertyValue.VTBool = new VTBool(
                         Convert.ToBoolean(propertyValue).ToString(CultureInfo.InvariantCulture).ToLower());
                    convertedPropertyValue = true;
                }

                if (!convertedPropertyValue)
                {
                    // This exception is caught below and becomes a warning in the result.
                    throw new InvalidDataException("PropertyTypes");
                }

                // Set the format id and the name.
                typedPropertyValue.FormatId = "{D5CDD505-2E9C-101B-9397-08002B2CF9AE}";
                typedPropertyValue.Name = propertyName;

                //Get the CustomFilePropertiesPart. If doesn't exist, add a new one.
                var customPropertiesPart = doc.CustomFilePropertiesPart;

                // A newly added part gets an empty Properties root, so the append below has
                // somewhere to go.
                if (customPropertiesPart == null)
                {
                    customPropertiesPart = doc.AddCustomFilePropertiesPart();
                    customPropertiesPart.Properties =
                        new DocumentFormat.OpenXml.CustomProperties.Properties();
                }

                DocumentFormat.OpenXml.CustomProperties.Properties customProperties = customPropertiesPart.Properties;
                if (customProperties == null)
                    return ExecutionResult.OK();

                // Remove if the property already exists.
                var prop = customProperties.FirstOrDefault(p => ((CustomDocumentProperty)p).Name.Value == propertyName);
                // Removing a property with the same name first means that a second call with the
                // same name replaces the property instead of adding a duplicate.
                prop?.Remove();
                
                // Add the property.
                customProperties.AppendChild(typedPropertyValue);
                // Ids are reassigned in child order after the append, starting at 2. Three
                // properties, for example, get 2, 3 and 4, so removing a property leaves no gap.
                int i = 2;
                //update the property ids
                foreach (CustomDocumentProperty p in customProperties)
                {
                    p.PropertyId = i++;
                }
                // Writes the updated properties back to the custom properties part.
                customProperties.Save();

                return ExecutionResult.OK();
            }
            catch (Exception ex)
            {
                // The full exception text, including a rejected property type, is used as both
                // arguments of the warning, and the call itself still reports OK.
                var warning = $"Error updateing document properties: {ex}";
                return ExecutionResult.OK().AddWarning(warning, warning);
            }
        }
    }
}
