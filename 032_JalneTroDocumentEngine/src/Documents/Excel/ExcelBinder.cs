/*
 * Takes a spreadsheet package as bytes, flattens it to one flat-OPC XDocument and, in each part
 * whose name starts with /xl/worksheets/sheet, fills placeholders in headers, footers and cell
 * formulas with values found by id in Text, ComboBox, DateTime, CheckBox and Image elements
 * elsewhere in that same XDocument. All lookups and edits share this one XDocument and namespace
 * manager, so a part created while binding one sheet is found when a later sheet looks for it.
 * Text placed in a header or footer is limited to 255 characters, and a rejected placement becomes
 * a warning on the returned ExecutionResult. An image binding creates or reuses a legacyDrawingHF
 * element, a VML drawing part, two relationship parts and a media part, then swaps the placeholder
 * for &G. The edited XDocument is packed back into package bytes at the end.
 */
namespace JalneTro.DocumentEngine.Documents.Excel
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.XPath;
    using DocumentFormat.OpenXml.Packaging;
    using global::JalneTro.DocumentEngine.Helpers;
    using global::JalneTro.Shared.Helper;
    using global::JalneTro.Shared.NetStandard.Infrastructure;
    using global::JalneTro.Shared.Utilities;
    using Color = System.Drawing.Color;
    using IOPath = System.IO.Path;

    public class ExcelBinder : IWantToBindExistingCustomXml
    {
        /// <summary>
        /// Checked against the whole header or footer text after a replacement; a longer result
        /// leaves the node unchanged and only adds a warning.
        /// </summary>
        public static readonly int MAX_CHARACTERS_IN_HEADER_OR_FOOTER = 255;

        /// <summary>
        /// The input bytes are copied into a stream, opened, flattened and closed again before any
        /// binding, so all edits are made on the XDocument only. Warnings from every sheet's header
        /// and footer are merged into one result with +=.
        /// </summary>
        public ExecutionResult<byte[]> BindToBindingMarkup(byte[] data)
        {
            var execResult = ExecutionResult.OK();

            var memStream = new MemoryStream();
            memStream.Write(data, 0, data.Length);
            memStream.Position = 0;

            var spreadsheetDocument = SpreadsheetDocument.Open(memStream, true);
            var xDoc = OpcHelper.OpcToFlatOpc(spreadsheetDocument.Package);

            spreadsheetDocument.Close();
            memStream.Close();

            var nsManager = XmlHelper.CreateNamespaceManager();

            // Relationship parts of sheets live under /xl/worksheets/_rels/, so this prefix
            // matches sheet parts such as /xl/worksheets/sheet1.xml and not their rels.
            var packageParts =
                xDoc.XPathSelectElements("//pkg:part[starts-with(@pkg:name, '/xl/worksheets/sheet')]", nsManager);
            foreach (var packagePart in packageParts)
            {
                var headerFooter = packagePart.XPathSelectElement(".//x:headerFooter", nsManager);
                if (headerFooter != null)
                {
                    execResult += BindHeaderAndFooter(headerFooter, xDoc, nsManager, packagePart);
                }

                // Cells are bound on every selected sheet, whether or not it has a headerFooter
                // element.
                BindTableCells(packagePart, nsManager, xDoc);
            }

            // The package is rebuilt from the XDocument, so parts added during binding become real
            // package parts.
            memStream = OpcHelper.FlatToOpc(xDoc);
            memStream.Position = 0;

            return execResult.WithValue(memStream.ToArray());
        }

        /// <summary>
        /// Rewrites formulas that hold either a JalneTroData("id") call or a literal "{id}" string,
        /// replacing the token with the bound value as a string literal.
        /// </summary>
        private static void BindTableCells(
            XElement packagePart,
            XmlNamespaceManager nsManager,
            XDocument xDoc)
        {
            // XPath 1.0 has no regular expressions, so despite the name this is a plain string
            // test: the formula starts with "{ and ends with }", as in "{Customer.Name}" with its
            // quotes.
            const string ENTERED_TEXT_REGEX_CONDITION =
                @"starts-with(x:f, '""{') and '}""' = substring(x:f, (string-length(x:f) - string-length('}""') + 1))";
            // Any formula that contains the text JalneTroData matches, including one that uses the
            // add-in prefix.
            const string EXISTING_BINDING_REGEX_CONDITION = @"contains(x:f, 'JalneTroData')";
            const string BINDING_ELEMENT_XPATH =
                @".//x:c[(" + EXISTING_BINDING_REGEX_CONDITION + @") or (" + ENTERED_TEXT_REGEX_CONDITION + @")]";
            // Materialized with ToList so that editing the cells does not disturb the query while
            // the loop runs.
            var cellElements = packagePart.XPathSelectElements(BINDING_ELEMENT_XPATH, nsManager).ToList();
            foreach (var cellElement in cellElements)
            {
                var fElement = cellElement.XPathSelectElement("x:f", nsManager);
                var enteredText = fElement.Value;

                // The greedy .* makes this take the last "{id}" in the formula; for "{a}"&"{b}"
                // the id is b.
                var binding = System.Text.RegularExpressions.Regex.Match(
                    enteredText,
                    @".*""{(?<id>[^""]+)}""").Groups["id"].Value;
                bool isEnteredText;
                if (binding != string.Empty)
                {
                    isEnteredText = true;
                }
                else
                {
                    // Fallback for the function form: the text inside the last ("...") pair, so
                    // JalneTroData("Name") gives Name. When neither pattern matches, the id stays
                    // empty and is still looked up.
                    binding = System.Text.RegularExpressions.Regex.Match(
                        enteredText,
                        @".*\(""(?<id>[^""]+)""\)").Groups["id"].Value;
                    isEnteredText = false;
                }

                var replacementFromCustomXml = GetReplacementFromCXml(binding, xDoc, nsManager);

                var elementInValueIsTheFormulaInDefaultLanguage =
                    cellElement.XPathSelectElement("x:v", nsManager);
                var elementInFormulaIsACellFormula = cellElement.XPathSelectElement("x:f", nsManager);
                // Cells whose id has no bound value are left exactly as they were.
                if (replacementFromCustomXml != null)
                {
                    // The SpreadsheetML ca attribute flags the formula to be recalculated, so
                    // Excel computes the new literal instead of trusting the cached value.
                    if (!elementInFormulaIsACellFormula.Attributes().Any(x => x.Name.LocalName == "ca"))
                    {
                        var caAttribute = new XAttribute("ca", "1");
                        elementInFormulaIsACellFormula.Add(caAttribute);
                    }

                    var replacedFormula = ReplaceJalneTroDataFunctionWith(
                        elementInFormulaIsACellFormula.Value,
                        replacementFromCustomXml,
                        binding,
                        isEnteredText);
                    elementInFormulaIsACellFormula.SetValue(replacedFormula);
                    // The cached value in x:v is cleared so the old result is not shown before
                    // recalculation.
                    elementInValueIsTheFormulaInDefaultLanguage?.SetValue(string.Empty);
                }
            }
        }

        /// <summary>
        /// Looks the id up as Text, ComboBox, DateTime and CheckBox in that order, and each later
        /// hit overwrites the earlier one; if the same id exists under two kinds, the later kind in
        /// this list wins. Each query takes the first match in document order and names no
        /// namespace, so only elements in no namespace are found. Returns null when no kind
        /// matches.
        /// </summary>
        private static string GetReplacementFromCXml(string bindingId, XDocument xDoc, XmlNamespaceManager nsManager)
        {
            string retVal = null;
            var textBindingSearchResult = xDoc.XPathSelectElement(
                ".//Text[@id = '" + bindingId + "']",
                nsManager);
            if (textBindingSearchResult != null)
            {
                retVal = textBindingSearchResult.Value;
            }

            var comboBoxSearchResult = xDoc.XPathSelectElement(
                ".//ComboBox[@id = '" + bindingId + "']",
                nsManager);
            if (comboBoxSearchResult != null)
            {
                retVal = GetValueFromComboBox(comboBoxSearchResult);
            }

            var dateBindingSearchResult = xDoc.XPathSelectElement(
                ".//DateTime[@id = '" + bindingId + "']",
                nsManager);
            if (dateBindingSearchResult != null)
            {
                retVal = dateBindingSearchResult.Value;
            }

            var checkBoxBindingSearchResult = xDoc.XPathSelectElement(
                ".//CheckBox[@id = '" + bindingId + "']",
                nsManager);
            if (checkBoxBindingSearchResult != null)
            {
                retVal = checkBoxBindingSearchResult.Value;
            }

            return retVal;
        }

        /// <summary>
        /// Scans every descendant of the headerFooter element (header and footer nodes alike) for
        /// {id} placeholders and binds text first, then images, for each match. The legacyDrawing
        /// element is threaded through every image call so that all images of one sheet share one
        /// VML drawing.
        /// </summary>
        public static ExecutionResult BindHeaderAndFooter(
            XElement headerFooter,
            XDocument xDoc,
            XmlNamespaceManager nsManager,
            XElement packagePart)
        {
            var execResult = ExecutionResult.OK();

            var legacyDrawing = packagePart.XPathSelectElement(".//x:legacyDrawingHF", nsManager);
            var headerFooterNodes = headerFooter.Descendants();
            foreach (var node in headerFooterNodes)
            {
                // Captures the id between braces plus an optional "(...)" size suffix, without the
                // braces themselves: "&L{logo(50,20)}" yields id logo and size (50,20);
                // "&C{Title}" yields id Title and no size.
                var bindings = System.Text.RegularExpressions.Regex.Matches(
                    node.Value,
                    @"(?<=\{)(?<id>[^}(]*?)(?<size>\((?:[^)]*)\))?(?=\})");
                foreach (System.Text.RegularExpressions.Match binding in bindings)
                {
                    var bindingElement = xDoc.XPathSelectElement(
                        ".//Text[@id = '" + binding.Groups["id"].Value + "']",
                        nsManager);
                    if (bindingElement != null)
                    {
                        // The text is cut at the section codes &L, &C and &R and each section is
                        // replaced as a whole. For "&LAcme &C{Title}" with Title = Report, the
                        // sections are "Acme " and "{Title}"; the first has no placeholder and
                        // stays the same, the second becomes Report, so the node becomes "&LAcme
                        // &CReport".
                        var colorParts = node.Value.Split(new[] { "&L", "&C", "&R" }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (var colorPart in colorParts)
                        {
                            var replacementValue = GetWellFormedReplacementForTextBinding(
                                bindingElement.Value,
                                binding.Groups["id"].Value,
                                colorPart);
                            
                            // node.Value is read again on each pass, so an accepted replacement of
                            // one section is kept when the next section is handled.
                            string resultingHeaderOrFooter = node.Value.Replace(colorPart, replacementValue);
                            if (resultingHeaderOrFooter.Length <= MAX_CHARACTERS_IN_HEADER_OR_FOOTER)
                            {
                                node.SetValue(resultingHeaderOrFooter);
                            }
                            else
                            {
                                string warning = $"Couldn't insert element '{binding.Groups["id"]}' into header or footer because total length would become {resultingHeaderOrFooter.Length}. Excel just allows a length of {MAX_CHARACTERS_IN_HEADER_OR_FOOTER} characters.\r\nRejected new header or footer: {resultingHeaderOrFooter}";
                                execResult.AddWarning(warning, warning);
                            }
                        }
                    }

                    // The image lookup runs independently of the text lookup, using the same id.
                    bindingElement = xDoc.XPathSelectElement(
                        ".//Image[@id = '" + binding.Groups["id"].Value + "']",
                        nsManager);
                    if (bindingElement != null)
                    {
                        // try and create the image
                        legacyDrawing = TryToBindImages(
                            xDoc,
                            nsManager,
                            packagePart,
                            bindingElement,
                            legacyDrawing,
                            node,
                            binding);
                    }
                }
            }

            return execResult;
        }

        /// <summary>
        /// Ensures the sheet's legacyDrawingHF, its relationship, the VML part, the VML shape, the
        /// image relationship and the image part all exist, creating any that are missing, then
        /// writes the image data and shape size and returns the drawing element for reuse. If the
        /// placeholder has no section code the position regex accepts, only the drawing plumbing is
        /// created and the placeholder stays in the text.
        /// </summary>
        private static XElement TryToBindImages(XDocument xDoc, XmlNamespaceManager nsManager, XElement packagePart, XElement bindingElement, XElement legacyDrawing, XElement headerFooterContent, System.Text.RegularExpressions.Match binding)
        {
            var worksheetElement = packagePart.XPathSelectElement(".//x:worksheet", nsManager);
            var relNs = nsManager.LookupNamespace("rel");

            var pkgNs = nsManager.LookupNamespace("pkg");
            var dotnetRidAttribute = XName.Get("id", nsManager.LookupNamespace("r"));
            var nameAttrib = XName.Get("name", pkgNs);

            // A new drawing gets r:id "rId" plus a random non-negative number; the VML part's file
            // name is later derived from these digits.
            if (legacyDrawing == null)
            {
                var randomPart = RandomEx.R.Next(int.MaxValue);
                legacyDrawing = new XElement(
                    XName.Get("legacyDrawingHF", nsManager.LookupNamespace("x")));
                legacyDrawing.SetAttributeValue(
                    dotnetRidAttribute,
                    "rId" + randomPart);
                var mcAlternateContent =
                    worksheetElement.XPathSelectElement("mc:AlternateContent", nsManager);
                var mcAlternateContentNodesExistAtEnd =
                    mcAlternateContent != null && worksheetElement.Elements().Last() == mcAlternateContent;
                // When mc:AlternateContent is the worksheet's last child, the new element goes
                // before it so that element stays last.
                if (mcAlternateContentNodesExistAtEnd)
                {
                    mcAlternateContent.AddBeforeSelf(legacyDrawing);
                }
                else
                {
                    worksheetElement.Add(legacyDrawing);
                }

            }

            var RId = legacyDrawing.Attribute(dotnetRidAttribute).Value;
            // The sheet's rels part name is derived from the sheet name, e.g.
            // /xl/worksheets/sheet1.xml gives /xl/worksheets/_rels/sheet1.xml.rels.
            var relSearchResult = xDoc.XPathSelectElement(
                $@"//pkg:part[@pkg:name = '{packagePart.Attribute(nameAttrib).Value.Replace("/worksheets/", "/worksheets/_rels/")}.rels']//rel:Relationship[@Id='{RId}']",
                nsManager);
            if (relSearchResult == null)
            {
                var relsSearchResult = xDoc.XPathSelectElement(
                    $@"//pkg:part[@pkg:name = '{packagePart.Attribute(nameAttrib).Value.Replace("/worksheets/", "/worksheets/_rels/")}.rels']//rel:Relationships",
                    nsManager);
                if (relsSearchResult == null)
                {
                    var partElement = new XElement(XName.Get("part", pkgNs));
                    partElement.SetAttributeValue(XName.Get("name", pkgNs), packagePart.Attribute(nameAttrib).Value.Replace("/worksheets/", "/worksheets/_rels/") + ".rels");
                    partElement.SetAttributeValue(XName.Get("contentType", pkgNs), "application/vnd.openxmlformats-package.relationships+xml");
                    var xmlDataElement = new XElement(XName.Get("xmlData", pkgNs));
                    relsSearchResult = new XElement(XName.Get("Relationships", nsManager.LookupNamespace("rel")));
                    xmlDataElement.Add(relsSearchResult);
                    partElement.Add(xmlDataElement);
                    xDoc.Root.Add(partElement);
                }

                relSearchResult = new XElement(XName.Get("Relationship", relNs));
                relSearchResult.SetAttributeValue("Id", RId);
                relSearchResult.SetAttributeValue("Type", "http://schemas.openxmlformats.org/officeDocument/2006/relationships/vmlDrawing");
                // The target repeats the id's digits: rId123 gives ../drawings/vmlDrawing123.vml.
                relSearchResult.SetAttributeValue("Target", "../drawings/vmlDrawing" + RId.Substring(3) + ".vml");
                relsSearchResult.Add(relSearchResult);
            }

            var vmlDrawingPath = relSearchResult.Attribute("Target").Value;

            // Matches any part whose name ends with the given path, so
            // "../drawings/vmlDrawing123.vml" with its dots trimmed finds
            // /xl/drawings/vmlDrawing123.vml.
            const string BINARY_DATA_PATH =
                @"//pkg:part[substring(@pkg:name, string-length(@pkg:name) - string-length('{0}') + 1) = '{0}']/pkg:binaryData";
            var vmlDrawingBinaryDataSearchResult = xDoc.XPathSelectElement(
                string.Format(BINARY_DATA_PATH, vmlDrawingPath.TrimStart('.')),
                nsManager);
            if (vmlDrawingBinaryDataSearchResult == null)
            {
                var partElement = new XElement(XName.Get("part", pkgNs));
                // A new VML part is seeded from the VmlDrawingNodeData resource, stored as Base64
                // UTF-8 like the existing binary parts.
                partElement.SetAttributeValue(XName.Get("name", pkgNs), "/xl" + vmlDrawingPath.TrimStart('.'));
                partElement.SetAttributeValue(XName.Get("contentType", pkgNs), "application/vnd.openxmlformats-officedocument.vmlDrawing");
                vmlDrawingBinaryDataSearchResult = new XElement(XName.Get("binaryData", pkgNs));
                vmlDrawingBinaryDataSearchResult.SetValue(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(Resource.VmlDrawingNodeData)));
                partElement.Add(vmlDrawingBinaryDataSearchResult);
                xDoc.Root.Add(partElement);
            }

            // The VML is decoded and edited as XML in memory; it is written back only when a
            // position is found below.
            var vmlDrawingAsXmlBeforeChange = XElement.Parse(
                System.Text.Encoding.UTF8.GetString(
                    Convert.FromBase64String(vmlDrawingBinaryDataSearchResult.Value)));

            // Decided by the node's local name, e.g. firstHeader or evenFooter; oddHeader and
            // oddFooter are neither.
            var isFirstPageHeaderFooter = headerFooterContent.Name.LocalName.StartsWith("first");
            var isEvenPageHeaderFooter = headerFooterContent.Name.LocalName.StartsWith("even");
            // Formatting codes between the section code and the placeholder are removed first so
            // that the position regex can match.
            headerFooterContent.Value = CleanFormattingsForImages(headerFooterContent.Value, binding.Groups["id"].Value);
            var headerFooterFormattingParts =
                TryGetPositionAndDimensions(headerFooterContent.Value, binding.Groups["id"].Value);

            if (headerFooterFormattingParts != null)
            {
                // The shape id combines section letter, H or F, and the page kind, e.g. LH,
                // CFFIRST or RFEVEN; the same slot on a later binding reuses the same shape.
                var shapeId =
                    headerFooterFormattingParts.Groups["pos"].Value +
                    (headerFooterContent.Name.LocalName.Contains("Header") ? "H" : "F");

                if (isFirstPageHeaderFooter)
                {
                    // ReSharper disable once StringLiteralTypo
                    shapeId += "FIRST";
                }

                if (isEvenPageHeaderFooter)
                {
                    shapeId += "EVEN";
                }

                var relevantVmlShapeSearchResult =
                    vmlDrawingAsXmlBeforeChange.XPathSelectElement(
                        ".//v:shape[@id='" + shapeId + "']",
                        nsManager);

                if (relevantVmlShapeSearchResult == null)
                {
                    var rRidDuringCreation = RandomEx.R.Next();
                    // A missing shape is built from the VmlShapeNodeData template with the shape
                    // id, a random number from 100 to 9999, a random rId and the binding id.
                    relevantVmlShapeSearchResult =
                        XElement.Parse(
                            string.Format(
                                Resource.VmlShapeNodeData,
                                shapeId,
                                RandomEx.R.Next(9900) + 100,
                                "rId" + rRidDuringCreation,
                                binding.Groups["id"].Value));
                    vmlDrawingAsXmlBeforeChange.Add(relevantVmlShapeSearchResult);
                }

                // The Image element holds Base64 image data. Any format other than PNG is
                // re-encoded as PNG, and that PNG both replaces the stored data and becomes the
                // bitmap used for size and extension.
                var oldCleanImage = new System.Drawing.Bitmap(new MemoryStream(Convert.FromBase64String(bindingElement.Value)));
                var resultingBinding = bindingElement.Value;
                if (oldCleanImage.RawFormat.Guid != System.Drawing.Imaging.ImageFormat.Png.Guid)
                {
                    using (var stream = new MemoryStream())
                    {
                        oldCleanImage.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                        oldCleanImage = new System.Drawing.Bitmap(stream);
                        stream.Position = 0;
                        resultingBinding = Convert.ToBase64String(stream.ToArray());
                    }
                }

                var imageWidth = oldCleanImage.Width;
                var imageHeight = oldCleanImage.Height;
                // An explicit width or height from "(w,h)" overrides the image's own size; a value
                // that is not an integer makes Convert.ToInt32 throw.
                if (headerFooterFormattingParts.Groups["width"].Success)
                {
                    imageWidth = Convert.ToInt32(headerFooterFormattingParts.Groups["width"].Value);
                }

                if (headerFooterFormattingParts.Groups["height"].Success)
                {
                    imageHeight = Convert.ToInt32(headerFooterFormattingParts.Groups["height"].Value);
                }

                // A zero keeps the aspect ratio: a 200x100 image with "(0,50)" gets width
                // Round(200/100*50) = 100, and "(0,0)" falls back to 200x100.
                if (imageWidth == 0 && imageHeight == 0)
                {
                    imageWidth = oldCleanImage.Width;
                    imageHeight = oldCleanImage.Height;
                }
                else if (imageWidth == 0)
                {
                    imageWidth = (int)Math.Round(((double)oldCleanImage.Width / oldCleanImage.Height) * imageHeight, MidpointRounding.AwayFromZero);
                }
                else if (imageHeight == 0)
                {
                    imageHeight = (int)Math.Round(((double)oldCleanImage.Height / oldCleanImage.Width) * imageWidth, MidpointRounding.AwayFromZero);
                }

                // The old style attribute is removed and replaced by the style template filled
                // with the final width and height.
                var styleWithDimensionsValue = string.Format(Resource.VmlShapeStyleAttributeData, imageWidth, imageHeight);
                var styleAttribute = relevantVmlShapeSearchResult.Attribute("style");
                if (styleAttribute != null)
                {
                    styleAttribute.Remove();
                }

                relevantVmlShapeSearchResult.SetAttributeValue("style", styleWithDimensionsValue);

                // The shape's o:relid names the image relationship, which lives in the drawing's
                // rels part, e.g. /xl/drawings/_rels/vmlDrawing123.vml.rels.
                var relId = relevantVmlShapeSearchResult.XPathSelectElement(
                    "v:imagedata",
                    nsManager).Attribute(XName.Get("relid", nsManager.LookupNamespace("o"))).Value;

                var relevantImageRelationShipSearchResult = xDoc.XPathSelectElement(
                    $@"//pkg:part[@pkg:name = '{("/xl" + vmlDrawingPath.TrimStart('.')).Replace("/drawings/", "/drawings/_rels/")}.rels']//rel:Relationship[@Id='{relId}']",
                    nsManager);
                if (relevantImageRelationShipSearchResult == null)
                {
                    var rels = xDoc.XPathSelectElement(
                        $@"//pkg:part[@pkg:name = '{("/xl" + vmlDrawingPath.TrimStart('.')).Replace("/drawings/", "/drawings/_rels/")}.rels']//rel:Relationships",
                        nsManager);
                    if (rels == null)
                    {
                        var partElement = new XElement(XName.Get("part", pkgNs));
                        partElement.SetAttributeValue(XName.Get("name", pkgNs), ("/xl" + vmlDrawingPath.TrimStart('.')).Replace("/drawings/", "/drawings/_rels/") + ".rels");
                        partElement.SetAttributeValue(XName.Get("contentType", pkgNs), "application/vnd.openxmlformats-package.relationships+xml");
                        var xmlDataElement = new XElement(XName.Get("xmlData", pkgNs));
                        rels = new XElement(XName.Get("Relationships", nsManager.LookupNamespace("rel")));
                        xmlDataElement.Add(rels);
                        partElement.Add(xmlDataElement);
                        xDoc.Root.Add(partElement);
                    }

                    relevantImageRelationShipSearchResult = new XElement(XName.Get("Relationship", relNs));
                    relevantImageRelationShipSearchResult.SetAttributeValue("Id", relId);
                    relevantImageRelationShipSearchResult.SetAttributeValue("Type", "http://schemas.openxmlformats.org/officeDocument/2006/relationships/image");
                    // The target reuses the relationship id's digits plus the extension of the
                    // bitmap, e.g. ../media/image456.png.
                    relevantImageRelationShipSearchResult.SetAttributeValue("Target", "../media/image" + relId.Substring(3) + GetExtensionForImageType(oldCleanImage.RawFormat));
                    rels.Add(relevantImageRelationShipSearchResult);
                }

                var imgFilePath = relevantImageRelationShipSearchResult.Attribute("Target").Value;

                const string BINARY_DATA_PATH_IMAGE =
                    @"//pkg:part[substring(@pkg:name, string-length(@pkg:name) - string-length('{0}') + 1) = '{0}']/pkg:binaryData";
                var imageBinaryDataSearchResult = xDoc.XPathSelectElement(
                    string.Format(BINARY_DATA_PATH_IMAGE, imgFilePath.TrimStart('.')),
                    nsManager);
                if (imageBinaryDataSearchResult == null)
                {
                    var partElement = new XElement(XName.Get("part", pkgNs));
                    partElement.SetAttributeValue(XName.Get("name", pkgNs), "/xl" + imgFilePath.TrimStart('.'));
                    // The content type is image/ followed by the extension without its dot, e.g.
                    // image/png.
                    partElement.SetAttributeValue(XName.Get("contentType", pkgNs), "image/" + GetExtensionForImageType(oldCleanImage.RawFormat).TrimStart('.'));
                    partElement.SetAttributeValue(XName.Get("compression", pkgNs), "store");

                    imageBinaryDataSearchResult = new XElement(XName.Get("binaryData", pkgNs));
                    partElement.Add(imageBinaryDataSearchResult);
                    xDoc.Root.Add(partElement);
                }

                // The image data is written every time, so binding again replaces a picture that
                // is already present.
                imageBinaryDataSearchResult.SetValue(resultingBinding);

                vmlDrawingBinaryDataSearchResult.SetValue(
                    Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(
                        vmlDrawingAsXmlBeforeChange.ToString(SaveOptions.OmitDuplicateNamespaces))));

                // The placeholder, including any size suffix, is replaced by &G, Excel's code for
                // a picture in a header or footer.
                headerFooterContent.SetValue(
                    headerFooterContent.Value.Replace(
                        "{" + binding.Groups["id"].Value + binding.Groups["size"].Value + "}",
                        "&G"));
            }
            
            return legacyDrawing;
        }

        /// <summary>
        /// Removes the text between the last section code (&amp;L, &amp;C or &amp;R) before the
        /// first occurrence of the id and the brace just before that id. For "&amp;L&amp;B{logo}",
        /// the part before the id is "&amp;L&amp;B{", the cut runs from index 2 with length 2, and
        /// "&amp;B" is removed, leaving "&amp;L{logo}". The id must occur in the text, which holds
        /// because callers only pass ids found in it.
        /// </summary>
        public static string CleanFormattingsForImages(
            string headerFooter,
            string forBindingElement)
        {
            var splinted = headerFooter.Split(new[] { forBindingElement }, StringSplitOptions.None);
            var delta = headerFooter.IndexOf(forBindingElement, StringComparison.Ordinal);
            var adjustedIndex = delta - 1;
            if (splinted[0] == null)
            {
                return headerFooter;
            }

            var lastLIndex = splinted[0].LastIndexOf("&L", StringComparison.Ordinal);
            var lastCIndex = splinted[0].LastIndexOf("&C", StringComparison.Ordinal);
            var lastRIndex = splinted[0].LastIndexOf("&R", StringComparison.Ordinal);

            // With no section code before the id, maxIndex stays 0 and the cut still starts at
            // index 2, exactly as if &L stood at the very start.
            var maxIndex = 0;
            if (lastLIndex != -1 && lastLIndex > maxIndex)
            {
                maxIndex = lastLIndex;
            }

            if (lastCIndex != -1 && lastCIndex > maxIndex)
            {
                maxIndex = lastCIndex;
            }

            if (lastRIndex != -1 && lastRIndex > maxIndex)
            {
                maxIndex = lastRIndex;
            }

            maxIndex = maxIndex + 2;

            // Nothing lies between section code and brace, so the text is returned unchanged.
            if (maxIndex == adjustedIndex)
            {
                return headerFooter;
            }

            var index = headerFooter.Substring(maxIndex, adjustedIndex - maxIndex);
            // Replace removes every occurrence of the cut text across the whole header or footer,
            // not only the one before the id.
            headerFooter = headerFooter.Replace(index, string.Empty);
            return headerFooter;
        }

        /// <summary>
        /// Tries to bind the given custom xml <paramref name="replacementFromCustomXml"/> to the <paramref name="headerFooterContentPart"/>.
        /// </summary>
        /// <param name="replacementFromCustomXml">The to be bound content.</param>
        /// <param name="bindingElement">given to be bound value.</param>
        /// <param name="headerFooterContentPart">The header footer content part, where the binding should go.</param>
        /// <returns>parts of given <paramref name="replacementFromCustomXml"/> inserted into the <paramref name="headerFooterContentPart"/>.</returns>
        public static string GetWellFormedReplacementForTextBinding(string replacementFromCustomXml, string bindingElement, string headerFooterContentPart)
        {
            var newXmlContent = replacementFromCustomXml;
            if (newXmlContent == null)
            {
                newXmlContent = string.Empty;
            }

            // if newXmlContent starts with a number, then &K could get interpreted as a message.
            // we give a space as a protection, which will remain invisible.
            // however, when the replacement is the first token after a K&, we shouldn't put in the space
            if (newXmlContent.Length > 0 && Char.IsNumber(newXmlContent, 0))
            {
                // Checks whether the nine characters before the id are &K, a six-character color
                // and "{". In "&C&KFF0000{Amount}" the id starts at 11, the window from 2 is
                // "&KFF0000{", and no space is added. When &K sits at index 0 the window start is
                // 0, the check is skipped and the space is added.
                var searchForKdelta =
                    headerFooterContentPart.IndexOf(bindingElement, StringComparison.Ordinal) - 9;
                var hit = false;
                if (searchForKdelta > 0)
                {
                    var option = headerFooterContentPart.Substring(searchForKdelta, 9);
                    if (option.StartsWith("&K") && option.EndsWith("{"))
                    {
                        hit = true;
                    }
                }

                if (!hit)
                {
                    newXmlContent = " " + newXmlContent;
                }
            }

            // Only "{id}" without a size suffix is replaced; a placeholder such as "{id(50,20)}"
            // is left for the image path.
            return headerFooterContentPart.Replace("{" + bindingElement + "}", newXmlContent);
        }

        /// <summary>
        /// For the function-call form, the add-in prefix is stripped first so the bare
        /// JalneTroData("id") token can be matched.
        /// </summary>
        internal static string ReplaceJalneTroDataFunctionWith(
            string givenFunction,
            string withValue,
            string forBinding,
            bool syntaxIsWithCurlyBrackets)
        {
            // The curly form replaces the quoted "{id}" literal; the function form replaces
            // JalneTroData("id") after removing the add-in prefix, which the curly form leaves in
            // place.
            string bindingToken = null;
            if (syntaxIsWithCurlyBrackets)
            {
                bindingToken = "\"{" + forBinding + "}\"";
            }
            else
            {
                bindingToken = "JalneTroData(\"" + forBinding + "\")";
                givenFunction = givenFunction.Replace("_xll.JalneTro.Excel.Addin.", string.Empty);
            }

            // The value becomes an Excel string literal with inner quotes doubled, so He said "hi"
            // becomes "He said ""hi""".
            return givenFunction.Replace(bindingToken, "\"" + withValue.Replace("\"", "\"\"") + "\"");
        }

        public static System.Text.RegularExpressions.Match TryGetPositionAndDimensions(string fromHeaderFooterExcelStyle, string forBindingElement)
        {
            // Matches &, the section letter as pos, and optional spaces; &G must not follow. It
            // then takes either a short run of characters other than &, ^, L, C and R, or a font
            // code &"..."&x, followed by {id with an optional (width,height). Only dots in the id
            // are escaped. For "&L{logo(50,20)}" the result has pos L, width 50 and height 20;
            // with no match, null is returned.
            var regexToUse =
                "&(?<pos>[LCR])(?:\\s)*(?!&G)(?:\\s)*(?:[^&^L^C^R]*?|&\".*?\"&[^&]+)\\{" +
                forBindingElement.Replace(".", "\\.") +
                "(?:\\((?<width>[^,]*),(?<height>[^)]*)\\))?\\}";
            var searchResult =
                System.Text.RegularExpressions.Regex.Matches(fromHeaderFooterExcelStyle, regexToUse);

            if (searchResult.Count == 0)
            {
                return null;
            }

            // ReSharper disable once PossibleNullReferenceException
            return searchResult[0];
        }

        /// <summary>
        /// Returns the displayText of the listItem whose value equals the selectedValue attribute.
        /// It falls back to the raw selected value when no item matches or the item has no
        /// displayText, and returns an empty string when selectedValue is absent.
        /// </summary>
        public static string GetValueFromComboBox(XElement element)
        {
            var elementAtt = element.Attributes().ToList().SingleOrDefault(x => x.Name == "selectedValue");
            if (elementAtt == null)
            {
                // might be possible if the combo box is not called with the parent, bug hard to fix on client side,
                // so we just accept that the selected value might not be selected if the addin is
                // called directly on the combo box.
                return string.Empty;
            }

            var correctXElement = element.Descendants("listItem").FirstOrDefault(x => (string)x.Attribute("value") == elementAtt.Value);
            if (correctXElement == null)
            {
                return elementAtt.Value;
            }

            var displayTextAttribute = correctXElement.Attributes().ToList().SingleOrDefault(x => x.Name == "displayText");
            if (displayTextAttribute == null)
            {
                return elementAtt.Value;
            }

            return displayTextAttribute.Value;
        }

        /// <summary>
        /// Maps a GDI+ image format to a file extension by GUID; MemoryBmp also gives .bmp, and any
        /// format not listed gives .png.
        /// </summary>
        private static string GetExtensionForImageType(System.Drawing.Imaging.ImageFormat format)
        {
            if (format.Guid == System.Drawing.Imaging.ImageFormat.Bmp.Guid)
            {
                return ".bmp";
            }
            else if (format.Guid == System.Drawing.Imaging.ImageFormat.Emf.Guid)
            {
                return ".emf";
            }
            else if (format.Guid == System.Drawing.Imaging.ImageFormat.Exif.Guid)
            {
                return ".exif";
            }
            else if (format.Guid == System.Drawing.Imaging.ImageFormat.Gif.Guid)
            {
                return ".gif";
            }
            else if (format.Guid == System.Drawing.Imaging.ImageFormat.Icon.Guid)
            {
                return ".ico";
            }
            else if (format.Guid == System.Drawing.Imaging.ImageFormat.Jpeg.Guid)
            {
                return ".jpeg";
            }
            else if (format.Guid == System.Drawing.Imaging.ImageFormat.MemoryBmp.Guid)
            {
                return ".bmp";
            }
            else if (format.Guid == System.Drawing.Imaging.ImageFormat.Png.Guid)
            {
                return ".png";
            }
            else if (format.Guid == System.Drawing.Imaging.ImageFormat.Tiff.Guid)
            {
                return ".tif";
            }
            else if (format.Guid == System.Drawing.Imaging.ImageFormat.Wmf.Guid)
            {
                return ".wmf";
            }
            else
            {
                return ".png";
            }
        }
    }
}
