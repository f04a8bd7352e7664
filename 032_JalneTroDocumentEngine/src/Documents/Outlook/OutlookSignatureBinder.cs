/*
 * Fills placeholders in a zip archive of signature files with values from the document part's XML
 * content, and returns the rewritten archive as bytes. BindToBindingMarkup opens the archive once
 * and passes the same ZipFile to the HTML, plain-text and RTF binders in that order; each one
 * rewrites its entry in place, and the archive is saved only after all three have run. HTML
 * binding first fills w:-prefixed elements by their xpath attribute, then replaces image entries
 * with bound base64 data and rescales VML widths to the image's aspect ratio. Text and RTF binding
 * replace {Id} placeholders with the TextNodes produced by CreateSections.
 */
using HtmlAgilityPack;
using System.Linq;
using JalneTro.DocumentEngine.Documents.Outlook;
using Ionic.Zip;
using JalneTro.Shared.Document;
using System.IO;
using JalneTro.Shared.Helper;
using System;
using System.Text;
using JalneTro.DocumentEngine.Helper;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Collections.Generic;

namespace JalneTro.DocumentEngine.Documents.Outlook
{
    /// <summary>
    /// Bind the Custom XML Data of a Outlook message signature with the document metadata.
    /// </summary>
    public class OutlookSignatureBinder : IWantToBindToThisCustomXml
    {
        /// <summary>
        /// Bind the selected document part with the Custom XML part providing the document metadata.
        /// </summary>
        /// <param name="documentPart"> The document part providing the document metadata.</param>
        /// <param name="data">File</param>
        /// <returns>Bound data of the saved word document</returns>
        public byte[] BindToBindingMarkup(JalneTroDocumentPart documentPart, byte[] data)
        {
            // Save writes into this stream while the archive is still open; ToArray returns the
            // whole buffer whatever the stream position.
            MemoryStream ms = new MemoryStream();
            using (ZipFile zip = ZipFile.Read(new MemoryStream(data)))
            {
                // Each binder takes the first entry with its extension and does nothing if there
                // is none, so an archive holding only some formats still binds.
                BindHtml(documentPart, zip);
                BindText(documentPart, zip);
                BindRtf(documentPart, zip);
                zip.Save(ms);
            }
            return ms.ToArray(); 
        }

        public JalneTroImageDefinitionPart GetImageDefinitionPartForHtmlImageBinding(
            ZipFile zip)
        {
            // Scans the .xml entries in order and deserializes the first one whose root local name
            // matches; if nothing matches, an empty definition part is returned.
            foreach (var entry in zip.Entries.Where(x => x.FileName.EndsWith(".xml")))
            {
                using (MemoryStream entryStream = new MemoryStream())
                {
                    entry.Extract(entryStream);
                    entryStream.Position = 0;
                    // StreamReader without an explicit encoding reads UTF-8 and honours a byte
                    // order mark if one is present.
                    string automaticImageBindingXml = (new StreamReader(entryStream)).ReadToEnd();
                    try
                    {
                        XDocument xml = XDocument.Parse(automaticImageBindingXml);
                        if (xml.Root != null
                            && xml.Root.Name.LocalName == nameof(JalneTroImageDefinitionPart))
                        {
                            return XmlHelper.DeserializeNotStrict<JalneTroImageDefinitionPart>(xml.ToString());
                        }
                    }
                    catch (Exception)
                    {
                        // A parse failure on any .xml entry returns an empty definition part at
                        // once, so entries after it are not examined.
                        return new JalneTroImageDefinitionPart();
                    }
                }
            }

            return new JalneTroImageDefinitionPart();
        }

        public void BindHtml(JalneTroDocumentPart documentPart, ZipFile zip)
        {
            // Only the first .htm entry is bound; any further .htm entries stay untouched.
            var entry = zip.Entries.FirstOrDefault(x => x.FileName.EndsWith(".htm"));

            if (entry != null)
            {
                
                using (MemoryStream ms = new MemoryStream())
                {
                    entry.Extract(ms);
                    ms.Position = 0;
                    // The template is read with Encoding.Default but written back as UTF-8 below,
                    // so the stored encoding of the entry may change.
                    string template = (new StreamReader(ms, Encoding.Default)).ReadToEnd();
                    // Text binding runs first; image binding then reparses the HTML that text
                    // binding produced.
                    template = BindHtmlText(template, documentPart.Content);
                    template = BindHtmlImage(template, documentPart.Content, zip);
                    zip.UpdateEntry(entry.FileName, template, Encoding.UTF8);
                }
            }
        }

        public void BindText(JalneTroDocumentPart documentPart, ZipFile zip)
        {
            var entry = zip.Entries.FirstOrDefault(x => x.FileName.EndsWith(".txt"));

            if (entry != null)
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    entry.Extract(ms);
                    ms.Position = 0;
                    string template = (new StreamReader(ms, Encoding.Default)).ReadToEnd();

                    // CreateSections fills Sections, which supplies the TextNodes used as
                    // replacement values.
                    documentPart.CreateSections();

                    foreach (var node in documentPart.Sections.SelectMany(x => x.GetNodes()).OfType<TextNode>().ToList())
                    {
                        // Once no brace remains the loop stops replacing; e.g. "Hi {Name}" with
                        // node Id "Name" and Text "Ann" becomes "Hi Ann".
                        if (template.Contains("{"))
                        {
                            template = template.Replace("{" + node.Id + "}", node.Text);
                        }
                    }

                    // The text entry is stored as UTF-16 (Encoding.Unicode).
                    zip.UpdateEntry(entry.FileName, template, Encoding.Unicode);
                }
            }
        }

        public void BindRtf(JalneTroDocumentPart documentPart, ZipFile zip)
        {
            var entry = zip.Entries.FirstOrDefault(x => x.FileName.EndsWith(".rtf"));

            if (entry != null)
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    entry.Extract(ms);
                    ms.Position = 0;
                    string template = (new StreamReader(ms, Encoding.Default)).ReadToEnd();

                    documentPart.CreateSections();

                    List<TextNode> nodes = documentPart.Sections.SelectMany(x => x.GetNodes()).OfType<TextNode>().ToList();

                    //http://www.biblioscape.com/rtf15_spec.htm 
                    //https://docs.microsoft.com/en-us/dotnet/framework/winforms/advanced/rich-text-format-rtf-overview
                    //https://docs.microsoft.com/en-us/windows/win32/api/richedit/ns-richedit-textdocument -> to add new font etc.
                    template = BindRtfText(template, nodes);
                    // Saved as ASCII, so any non-ASCII character still present in the template is
                    // written as '?' by the encoder.
                    zip.UpdateEntry(entry.FileName, template, Encoding.ASCII);
                }
            }
        }

        public string BindRtfText(string template, List<TextNode> nodes)
        {
            //Normal case
            foreach (TextNode textNode in nodes)
            {
                // RTF escapes literal braces, so the placeholder appears as \{Id\}; for Id "Name"
                // this replaces the exact text \{Name\} with the escaped node text.
                template = template.Replace($"\\{{{textNode.Id}\\}}", RtfHelper.ConvertToRtfUnicodeEscapedString(textNode.Text));
                // The pattern becomes \\{Name}.*?\\} for Id "Name": it matches a literal \{Name}
                // followed by the shortest run up to the next \}, so a placeholder with RTF
                // control words inside it, such as \{Name}\b0\}, is replaced as a whole. The Id is
                // inserted into the pattern unescaped.
                string wildcardRegexPattern = $"\\\\{{{textNode.Id}}}.*?\\\\}}";
                template = Regex.Replace(template, wildcardRegexPattern, RtfHelper.ConvertToRtfUnicodeEscapedString(textNode.Text));
            }

            return template;
        }

        #region Html Binding
        /// <summary>
        /// The VML style changes are returned as text pairs and applied to the serialized HTML,
        /// because the styles live inside comment text that is parsed separately and is not part of
        /// this DOM.
        /// </summary>
        public string BindHtmlImage(string template, XElement documentPartContent, ZipFile file)
        {
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(template);
            BindImages(doc, documentPartContent, file, out var vmlStyles);
            BindScriptLinkedImages(doc, documentPartContent, file);

            TextWriter sw = new StringWriter();
            doc.Save(sw);
            string tx = sw.ToString();

            foreach ((string oldValue, string newValue) in vmlStyles)
            {
                // Each pair replaces every occurrence of its old style string, so shapes with
                // identical styles all receive the first matching new value.
                tx = tx.Replace(oldValue, newValue);
            }

            return tx;
        }

        private void BindImages(
            HtmlDocument doc,
            XElement documentPartContent,
            ZipFile file,
            out List<(string oldValue, string newValue)> vmlStyles)
        {
            vmlStyles = new List<(string oldValue, string newValue)>();
            // The img nodes are copied to an array before the loop, which then edits their
            // attributes.
            HtmlNode[] images = doc.DocumentNode.Descendants().Where(x => x.Name == "img").ToArray();

            foreach (var node in images)
            {
                // v:shapes holds space-separated shape ids; an img without the attribute yields an
                // empty array and is skipped.
                string[] shapeIds = node?.GetAttributeValue("v:shapes", null)?.Split(' ') ?? Array.Empty<string>();
                bool isJalneTroImage = shapeIds.Any(x => x.StartsWith("ooImg"));
                if (isJalneTroImage)
                {
                    // Exactly one shape id is required so that a single VML shape and a single
                    // image definition can be paired with this img.
                    if (shapeIds.Length > 1)
                    {
                        throw new InvalidOperationException("An image tag references multiple v:shapes while " +
                            "at least one of them is a JalneTro image. This might occur because images overlap " +
                            "(which is not supported for JalneTro images)." +
                            $"\r\nImage tag: {node.OuterHtml}" +
                            $"\r\nv:shapes: '{string.Join("', '", shapeIds)}'");
                    }

                    string imageSource = node.GetAttributeValue("src", null);
                    if (!string.IsNullOrEmpty(imageSource))
                    {
                        // The img width is dropped; the rendered width is taken from the
                        // recomputed VML style instead.
                        node.Attributes.Remove("width");
                        string imageName = Uri.UnescapeDataString(imageSource);
                        string vmlSourceForImage = string.Empty;
                        string shapeId = shapeIds.Single();
                        // Built-in base64 image data used when no definition or bound element
                        // supplies one.
                        string imageSourceForBind = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAAAadEVYdFNvZnR3YXJlAFBhaW50Lk5FVCB2My41LjEwMPRyoQAAAA1JREFUGFdj+P//PwMACPwC/ohfBuAAAAAASUVORK5CYII=";
                        string vmlStyleAttributeValue = string.Empty;

                        // Searches the whole document for the first comment containing
                        // id="shapeId", which is where conditional VML blocks are stored.
                        HtmlNode commentNode = doc.DocumentNode
                            .Descendants()
                            .FirstOrDefault(y =>
                                y.InnerHtml.Contains("id=\"" + shapeId + "\"")
                                && y.NodeType == HtmlNodeType.Comment);

                        if (commentNode != null)
                        {
                            // Removing the conditional-comment markers leaves the inner VML
                            // markup, which then parses as ordinary elements.
                            string fixedHtml = commentNode.InnerHtml
                                .Replace("<!--[if gte vml 1]>", string.Empty)
                                .Replace("<![endif]--><![if !vml]>", string.Empty);
                            HtmlDocument temp = new HtmlDocument();
                            temp.LoadHtml(fixedHtml);
                            HtmlNode vmlShape = GetVmlShape(temp, shapeId);
                            if (vmlShape != null)
                            {
                                vmlStyleAttributeValue = vmlShape.GetAttributeValue("style", string.Empty);

                                vmlSourceForImage = GetImageSourceForVmlImageAsPath(vmlShape) ?? string.Empty;
                            }
                        }

                        // The definition part is read again from the archive for every bound
                        // image.
                        JalneTroImageDefinitionPart imageDefinitionPart
                            = GetImageDefinitionPartForHtmlImageBinding(file);

                        string shapeIdOnly = shapeId.Replace("ooImg_", string.Empty);
                        // "ooImg_12" becomes "12" and selects the definition with Id 12. The rest
                        // of the id must be an integer or int.Parse throws, and duplicate Ids make
                        // SingleOrDefault throw.
                        var imageSizeDefinition
                            = imageDefinitionPart.ImageDefinitions.SingleOrDefault(x => x.Id == int.Parse(shapeIdOnly));

                        if (imageSizeDefinition != null)
                        {
                            XElement boundElement
                                = documentPartContent
                                .XPathSelectElement(imageSizeDefinition.XPath, XmlHelper.CreateNamespaceManager());
                            if (boundElement != null)
                            {
                                // The bound element's text is base64 image data; it is decoded
                                // below.
                                imageSourceForBind = boundElement.Value;
                            }
                        }

                        byte[] imageData = Convert.FromBase64String(imageSourceForBind);
                        decimal imageRatio = GetImageRatio(imageData);
                        decimal height = 0;
                        decimal width = 0;

                        // For the style "width:120pt;height:60pt" the group captures "60",
                        // stopping at the 'p' of the unit; if parsing fails, height stays 0.
                        var imageHeightMatch = Regex.Match(vmlStyleAttributeValue, ".*height:[\"]*(?<height>[^\"p\\s]*)[\"]*.*");
                        if (imageHeightMatch.Success && imageHeightMatch.Groups["height"] != null)
                        {
                            decimal.TryParse(imageHeightMatch.Groups["height"].Value, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out height);
                        }

                        var imageWidthMatch = Regex.Match(vmlStyleAttributeValue, ".*width:[\"]*(?<width>[^\"p\\s]*)[\"]*.*");
                        if (imageWidthMatch.Success && imageWidthMatch.Groups["width"] != null)
                        {
                            decimal.TryParse(imageWidthMatch.Groups["width"].Value, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out width);
                        }

                        // The new width keeps the image's own aspect ratio: a 200x100 image has
                        // ratio 2, so height 60 gives width 120. The old text is matched with the
                        // parsed decimal, whose string form keeps its scale, so "120.0" in the
                        // style still matches.
                        decimal newWidth = imageRatio * height;
                        var vmltman = vmlStyleAttributeValue.Replace($"width:{width.ToString(System.Globalization.CultureInfo.InvariantCulture)}",
                            $"width:{Math.Round(newWidth, 2).ToString(System.Globalization.CultureInfo.InvariantCulture)}");
                        vmlStyles.Add((vmlStyleAttributeValue, vmltman));

                        // The same bytes overwrite both the entry the img src points to and the
                        // entry the VML imagedata points to.
                        file.UpdateEntry(imageName, imageData);
                        file.UpdateEntry(vmlSourceForImage, imageData);
                    }
                }
            }
        }

        /// <summary>
        /// Aspect ratio as width divided by height, e.g. 300x150 gives 2.
        /// </summary>
        private decimal GetImageRatio(byte[] imageData)
        {
            using(MemoryStream ms = new MemoryStream(imageData))
            {
                System.Drawing.Image image = System.Drawing.Image.FromStream(ms);

                return ((decimal)image.Width) / ((decimal)image.Height);
            }
        }

        /// <summary>
        /// Handles v:image elements whose src is the marker value: it takes image data from the
        /// document or from an inline attribute, adds it as a new PNG entry, points src at that
        /// entry and sets a style whose width follows the image's aspect ratio.
        /// </summary>
        private void BindScriptLinkedImages(
            HtmlDocument doc,
            XElement documentPartContent,
            ZipFile file)
        {
            // This block is necessary for:
            // * Having an older signature that uses JS to replace links on Image
            IEnumerable<HtmlNode> vmlImages = doc.DocumentNode.Descendants()
                .Where(x => x.Name == "v:image")
                .Where(x => x.Attributes["src"]?.Value == "#JalneTro_Image_must_be_bound#");

            foreach (HtmlNode vmlImage in vmlImages)
            {
                // First fetch image - Due to a bug in feature `JalneTroImages` we need the jalnetroBindingImageId.
                // In the case of a document created in Outlook 2019, we do not have the jalnetroBindingImageId but
                // the image directly inserted into the document (so the image is not gone then)
                string imageData;
                // A binding id takes precedence over inline base64 data; each helper attribute is
                // removed once used so it does not remain in the output.
                string imageId = vmlImage.Attributes["jalnetroBindingImageId"]?.Value;
                if (imageId != null)
                {
                    string imageainter = Uri.UnescapeDataString(imageId);
                    // A missing Image element leaves imageData null, which selects the built-in
                    // fallback below.
                    imageData = documentPartContent.XPathSelectElement($"//Image[@id=\"{imageainter}\"]")?.Value;
                    vmlImage.Attributes.Remove("jalnetroBindingImageId");
                }
                else
                {
                    // Second fetch image directly and remove the attribute (necessary if switching from 2013-2016 Versions to 2019...)
                    string imageDataBase64 = vmlImage.Attributes["jalnetroImageDataBase64"]?.Value;
                    if (imageDataBase64 != null)
                    {
                        imageData = imageDataBase64;
                        vmlImage.Attributes.Remove("jalnetroImageDataBase64");
                    }
                    else
                    {
                        // A marked v:image must carry one of the two data attributes.
                        throw new InvalidOperationException("Found v:image element with src='#JalneTro_Image_must_be_bound#' which " +
                            "lacks attributes 'jalnetroBindingImageId' and 'jalnetroImageDataBase64'");
                    }
                }

                // fallback
                byte[] imageBytes = imageData != null
                    ? Convert.FromBase64String(imageData)
                    : Convert.FromBase64String(
                        "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAAAadEVYdFNvZnR3YXJlAFBhaW50Lk5FVCB2My41LjEwMPRyoQAAAA1JREFUGFdj+P//PwMACPwC/ohfBuAAAAAASUVORK5CYII=");

                // The signature folder name comes from the first entry whose path contains '/';
                // First throws if no such entry exists.
                OutlookSignatureUtility.GetSignatureName(file.EntryFileNames.First(x => x.Contains("/")), out var signatureName);
                // The pattern yields names like "Sig/image001.png" up to "Sig/image099.png"; the
                // names are re-read on each loop pass, so entries added for earlier images count
                // as taken. First throws if all 99 are used.
                string imageZipPath = GetFirstAvailableName(file.EntryFileNames.ToHashSet(), $"{signatureName}/image{{0:D3}}.png");

                file.AddEntry(imageZipPath, imageBytes);

                // Modify html accordingly
                vmlImage.Attributes["src"].Value = imageZipPath;

                // jalnetroBindingImageHeight must be present; its numeric part has to come first,
                // because the unit is taken as the rest of the string.
                string originalImageHeight = vmlImage.Attributes["jalnetroBindingImageHeight"].Value;
                // "45.5pt" yields "45.5", and the Substring below yields "pt"; with ratio 2 the
                // style becomes "height:45.5pt;width:91.0pt;".
                string heightPixelValueOnly = Regex.Match(originalImageHeight, @"\d+(\.\d*)?").Value;
                decimal height = decimal.Parse(heightPixelValueOnly, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture);
                decimal imageRatio = GetImageRatio(imageBytes);
                decimal width = height * imageRatio;
                string measureTypeForImage = originalImageHeight.Substring(heightPixelValueOnly.Length);
                string newImageStyle = "height:" + heightPixelValueOnly + measureTypeForImage +
                    ";width:" + width.ToString(System.Globalization.CultureInfo.InvariantCulture) + measureTypeForImage + ";";

                // The helper attribute is replaced by a style that carries both height and width.
                vmlImage.Attributes.Remove("jalnetroBindingImageHeight");
                vmlImage.Attributes.Add("style", newImageStyle);
            }
        }

        private static string GetFirstAvailableName(HashSet<string> usedNames, string namePattern)
        {
            // Tries numbers 1 to 99 in order and returns the first formatted name not yet used.
            return Enumerable.Range(1, 99)
                    .Select(x => string.Format(namePattern, x))
                    .First(x => !usedNames.Contains(x));
        }

        internal static HtmlNode GetVmlShape(HtmlDocument vmlPart, string shapeId)
        {
            // A blank id is rejected before searching.
            if (string.IsNullOrWhiteSpace(shapeId)) { throw new ArgumentException("message", nameof(shapeId)); }

            // Returns the first v:shape whose id matches exactly, or null.
            return vmlPart.DocumentNode
                .Descendants()
                .Where(x => x.Name == "v:shape")
                .Where(x => x.GetAttributeValue("id", null) == shapeId)
                .FirstOrDefault();
        }

        internal static string GetImageSourceForVmlImageAsPath(HtmlNode vmlShape)
        {
            // Matches the first descendant whose name starts with v:imagedata.
            var node = vmlShape
                .Descendants()
                .FirstOrDefault(y => y.Name.StartsWith("v:imagedata"));

            if (node != null)
            {
                string finalPath = node.GetAttributeValue("src", null);
                if (!string.IsNullOrEmpty(finalPath))
                {
                    // The src is unescaped (for example %20 becomes a space) so it can be used as
                    // a zip entry name.
                    return Uri.UnescapeDataString(finalPath);
                }
            }

            return null;
        }

        #endregion

        #region Finding elements and setting content are not tightly coupled thus complicating the solution :-(

        /// <summary>
        /// Writes straight into the node only when its markup has no span or p element; e.g.
        /// &lt;w:sdt&gt;Old&lt;/w:sdt&gt; becomes the bound value, while nested markup returns
        /// false and is left for the deeper search.
        /// </summary>
        private bool TryToWriteDirectlyToThisNode(HtmlNode node, string bindingValue)
        {
            if (!node.InnerHtml.Contains("<span")
                && !node.InnerHtml.Contains("<p"))
            {
                node.InnerHtml = bindingValue;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Depth-first search for the first child whose markup does not start with a line break or
        /// a tag and whose text is not blank; that node receives the value and is returned.
        /// Otherwise the search descends into the child, and (false, null) is returned when nothing
        /// qualifies.
        /// </summary>
        private (bool written, HtmlNode node) TryToWriteToLastTextNode(HtmlNode node, string bindingValue)
        {
            foreach (var c in node.ChildNodes)
            {
                if (!c.InnerHtml.StartsWith("\r\n") && !c.InnerHtml.StartsWith("<") && !string.IsNullOrWhiteSpace(c.InnerText))
                {
                    c.InnerHtml = bindingValue;
                    return (true, c);
                }
                else
                {
                    var foundWrittenChildNode = TryToWriteToLastTextNode(c, bindingValue);
                    if (foundWrittenChildNode.written)
                    {
                        return foundWrittenChildNode;
                    }
                }
            }

            return (false, null);
        }
        #endregion

        /// <summary>
        /// Binds every w:-prefixed element that has an xpath attribute to the element that path
        /// selects in the content; elements whose path selects nothing are left unchanged.
        /// </summary>
        public string BindHtmlText(string template, XElement documentPartContent)
        {
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(template);

            foreach (var node in doc.DocumentNode.Descendants().Where(x => x.Name.StartsWith("w:")))
            {
                string xpath = node.GetAttributeValue("xpath", string.Empty);

                if (xpath != string.Empty)
                {
                    var parentElement = documentPartContent.XPathSelectElement(xpath, XmlHelper.CreateNamespaceManager());

                    if (parentElement != null)
                    {
                        string bindingValue;
                        // Values of elements with an id starting with "CustomElements" are
                        // inserted as raw HTML; all others are HTML-encoded first. In both cases
                        // tabs become &#x9; and newlines become <br>, so "A\nB" becomes "A<br>B".
                        if (parentElement.HasAttributes && parentElement.Attribute("id")?.Value.StartsWith("CustomElements") == true)
                        {
                            bindingValue = parentElement.Value.Replace("\t", "&#x9;").Replace("\n", "<br>");
                        }
                        else
                        {
                            bindingValue = System.Net.WebUtility.HtmlEncode(parentElement.Value).Replace("\t", "&#x9;").Replace("\n", "<br>");
                        }

                        // An empty or whitespace value is written as &nbsp;, so the element still
                        // receives content.
                        if (string.IsNullOrWhiteSpace(bindingValue))
                        {
                            bindingValue = "&nbsp;";
                        }

                        if (!TryToWriteDirectlyToThisNode(node, bindingValue))
                        {
                            var foundNode = TryToWriteToLastTextNode(node, bindingValue);
                            if (foundNode.written)
                            {
                                // Parent should be not null ^^
                                var parentNode = foundNode.node.ParentNode;

                                // The written node's siblings are removed, so any other text the
                                // template held next to it is dropped and only the bound value
                                // remains.
                                parentNode.RemoveAllChildren();
                                parentNode.ChildNodes.Add(foundNode.node);
                            }
                        }
                    }
                }
            }

            // Newest version makes sig templates with 3 children... def. smth broken...
            TryToFixBadlyFormattedHtml(doc);

            TextWriter sw = new StringWriter();
            doc.Save(sw);
            return sw.ToString();
        }

        /// <summary>
        /// Clears the text node that sits two places before a w:sdtpr element when the node in
        /// between is o:p and the w:sdtpr is not inside an indexed w:sdt path. A trace warning is
        /// written for each cleared node.
        /// </summary>
        private static void TryToFixBadlyFormattedHtml(HtmlDocument doc)
        {
            // We have:
            // <w:sdtpr>
            //     <o:p></o:p> <- Fully empty
            //     "1234" <- Whatever string it bound...
            //    <xyz.../>
            // </w:sdtpr>
            foreach (var node in doc.DocumentNode.Descendants().Where(x => x.Name.StartsWith("w:sdtpr")))
            {
                // HtmlAgilityPack XPath strings contain positional steps such as "w:sdt[1]", so
                // this check skips w:sdtpr elements nested in a w:sdt.
                if (!node.XPath.ToLowerInvariant().Contains("w:sdt[")
                    && node.PreviousSibling != null
                    && node.PreviousSibling.Name == "o:p"
                    && node.PreviousSibling.PreviousSibling != null
                    && node.PreviousSibling.PreviousSibling.NodeType == HtmlNodeType.Text)
                {
                    Trace.TraceWarning($"{nameof(OutlookSignatureBinder)}: It seems like the input HTML is badly formatted, so we do our best to clean things up. Potential fix if something goes wrong: Create a new signature template.");
                    node.PreviousSibling.PreviousSibling.InnerHtml = string.Empty;
                }
            }
        }
    }
}
