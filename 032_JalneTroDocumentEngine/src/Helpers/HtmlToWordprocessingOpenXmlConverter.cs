/*
 * Converts an HTML fragment into a WordprocessingML Body, parsing it with HtmlAgilityPack and
 * building the elements with the Open XML SDK. ToOpenXml passes the parsed nodes to
 * ParseBlockLevelElements, which routes tables, lists, paragraph-like elements, breaks and rules
 * to their handlers. Loose inline content is gathered into one pending paragraph until a block
 * element or the end of the node sequence flushes it. Inline content becomes runs recursively, and
 * each formatting tag's properties are copied down into the runs of its descendants. Images are
 * only embedded, and lists only get new numbering definitions, when ExistingOpenXmlPart is a main
 * document, header or footer part. Custom data-oo- attributes on the HTML carry Word-specific
 * settings such as styles, alignment, colours, table grids and image sizes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Vml.Office;
using DocumentFormat.OpenXml.Wordprocessing;
using HtmlAgilityPack;
using AbstractNum = DocumentFormat.OpenXml.Wordprocessing.AbstractNum;
using Text = DocumentFormat.OpenXml.Wordprocessing.Text;
using Color = DocumentFormat.OpenXml.Wordprocessing.Color;
using SdtContentCheckBox = DocumentFormat.OpenXml.Office2010.Word.SdtContentCheckBox;
using Checked = DocumentFormat.OpenXml.Office2010.Word.Checked;
using CheckedState = DocumentFormat.OpenXml.Office2010.Word.CheckedState;
using UncheckedState = DocumentFormat.OpenXml.Office2010.Word.UncheckedState;
using OnOffValues = DocumentFormat.OpenXml.Office2010.Word.OnOffValues;

namespace JalneTro.DocumentEngine.Helpers
{
    /// <summary>
    /// Holds the target parts for a conversion. Each list converted adds new numbering definitions
    /// to the target numbering part, so converting the same HTML twice adds two sets.
    /// </summary>
    public class HtmlToWordprocessingOpenXmlConverter
    {
        /// <summary>
        /// Every custom attribute name below starts with this prefix, which makes them HTML data-
        /// attributes. The public names let code that writes the HTML use the same attribute names
        /// that this class reads.
        /// </summary>
        private static string KnownAttributePrefixOO = "data-oo-";
        /// <summary>
        /// Read on paragraph-like elements as the paragraph style, on ul/ol as a style that may
        /// carry numbering, and on tables as the table style.
        /// </summary>
        public static string KnownAttributeForStyle = KnownAttributePrefixOO + "style";
        /// <summary>
        /// Read on paragraph-like elements and on table cells. A cell's value is passed down as the
        /// alignment for every paragraph created directly inside that cell.
        /// </summary>
        public static string KnownAttributeForAlignment = KnownAttributePrefixOO + "align";
        /// <summary>
        /// Read on paragraph-like elements (passed to BuildParagraph), on inline elements (run
        /// shading fill) and on table cells (cell shading fill).
        /// </summary>
        public static string KnownAttributeForBackground = KnownAttributePrefixOO + "background";
        /// <summary>
        /// Read on inline elements and used as the run colour value. When an element has none, the
        /// colour handed down from its parent is used.
        /// </summary>
        public static string KnownAttributeForForeground = KnownAttributePrefixOO + "foreground";

        /// <summary>
        /// Used with a default of "100" when the unit is Pct and "0" otherwise. The value is
        /// written as given unless the unit is Pct.
        /// </summary>
        public static string KnownAttributeForTableWidth = KnownAttributePrefixOO + "table-width";
        /// <summary>
        /// Parsed case-insensitively into TableWidthUnitValues, with "Pct" as the default. It also
        /// decides how the column widths in the table-columns attribute are converted.
        /// </summary>
        public static string KnownAttributeForTableWidthUnit = KnownAttributePrefixOO + "table-width-unit";
        /// <summary>
        /// Parsed case-insensitively into TableLayoutValues, with "Fixed" as the default. A value
        /// that does not parse writes no layout element.
        /// </summary>
        public static string KnownAttributeForTableLayout = KnownAttributePrefixOO + "table-layout";
        /// <summary>
        /// A comma-separated list of column widths, one per grid column. If any entry contains
        /// "cm", the table width unit becomes Auto.
        /// </summary>
        public static string KnownAttributeForTableColumns = KnownAttributePrefixOO + "table-columns";
        /// <summary>
        /// ParseTable writes a TableLook only when the table carries at least one attribute whose
        /// name starts with this prefix.
        /// </summary>
        private static string KnownAttributePrefixTableLook =  KnownAttributePrefixOO + "table-look-";
        public static string KnownAttributeForTableLookFirstRow = KnownAttributePrefixTableLook + "firstRow";
        public static string KnownAttributeForTableLookLastRow = KnownAttributePrefixTableLook + "lastRow";
        public static string KnownAttributeForTableLookFirstColumn = KnownAttributePrefixTableLook + "firstColumn";
        public static string KnownAttributeForTableLookLastColumn = KnownAttributePrefixTableLook + "lastColumn";
        public static string KnownAttributeForTableLookNoHBand = KnownAttributePrefixTableLook + "noHBand";
        public static string KnownAttributeForTableLookNoVBand = KnownAttributePrefixTableLook + "noVBand";

        /// <summary>
        /// Image attributes read from img elements. Width and height are integers, where 0 or
        /// absence means unknown, and the size unit is "px", "mm" or "cm" (default "px").
        /// </summary>
        public static string KnownAttributeForImageTitle = KnownAttributePrefixOO + "data-oo-image-title";
        public static string KnownAttributeForImageDescription = KnownAttributePrefixOO + "image-desc";
        public static string KnownAttributeForImageWidth = KnownAttributePrefixOO + "image-width";
        public static string KnownAttributeForImageHeight = KnownAttributePrefixOO + "image-height";
        public static string KnownAttributeForImageSizeUnit = KnownAttributePrefixOO + "image-sizeunit";

        /// <summary>
        /// Selects one of the bordered rule styles in HandleHorizontalRule. Any other value, or no
        /// value, draws a VML rule instead.
        /// </summary>
        public static string KnownAttributeForHrType = KnownAttributePrefixOO + "hr-type";
        /// <summary>
        /// The break type passed to BuildBreak for br elements, defaulting to "textWrapping" both
        /// at block level and inside inline content.
        /// </summary>
        public static string KnownAttributeForBrType = KnownAttributePrefixOO + "br-type";

        /// <summary>
        /// Wraps the converted Body so that callers receive all output through one object.
        /// </summary>
        public class ToOpenXmlResult
        {
            /// <summary>
            /// Holds every element converted from the HTML. This class does not attach it to any
            /// document part.
            /// </summary>
            public Body Body { get; set; }
        }

        /// <summary>
        /// Resources that may already in an OpenXml.
        ///
        /// Use this for the header or footer element.
        /// </summary>
        public OpenXmlPart ExistingOpenXmlPart { get; set; }
        /// <summary>
        /// Only read by HandleLists when ExistingOpenXmlPart is a header or footer part, to find
        /// numbering referenced by a list style.
        /// </summary>
        public StyleDefinitionsPart StyleDefinitionsPart { get; set; }
        /// <summary>
        /// Only used by HandleLists for header and footer parts, as the part that receives new
        /// numbering instances. Lists in a header or footer get no new numbering while this is
        /// null.
        /// </summary>
        public NumberingDefinitionsPart NumberingDefinitionsPart { get; set; }

        /// <summary>
        /// Parses the HTML, converts the top-level nodes into a new Body, and returns it.
        /// ElementsFlags is a static dictionary shared by all HtmlAgilityPack parsing in the
        /// process, so removing "form" also affects later parses. Removing a key that is already
        /// gone does nothing, so repeated calls are harmless.
        /// </summary>
        public ToOpenXmlResult ToOpenXml(string html)
        {
            // HtmlDocument objects created by the Load and LoadHtml methods will parse any <form> nodes found in the html markup:
            // <form> tags may break open xml files, therefore this fix
            HtmlNode.ElementsFlags.Remove("form");

            var doc = new HtmlDocument();
            doc.LoadHtml(html);

            var body = new Body();
            var nodeCollection = doc.DocumentNode.ChildNodes;

            // Top-level content starts with no list numbering, alignment or inherited style.
            ParseBlockLevelElements(nodeCollection, body, null);

            return new ToOpenXmlResult
            {
                Body = body,
            };
        }

        /// <summary>
        /// Walks sibling nodes in order and appends the resulting block elements to parent.
        /// Consecutive inline or text nodes share one pending paragraph. Every block handler first
        /// appends that paragraph and returns null, so the next inline content starts a new
        /// paragraph. numberingProperties, when given, numbers the paragraphs created here;
        /// HandleLists receives it by reference and nulls it, so only the first list among the
        /// siblings can continue it as a nested list.
        /// </summary>
        private void ParseBlockLevelElements(
            HtmlNodeCollection nodeCollection,
            OpenXmlElement parent,
            NumberingProperties numberingProperties = null,
            string fromParentAlignment = "",
            string fromParentStyle = "")
        {
            // The paragraph gathering inline content; it is null until inline content arrives and
            // again after each flush.
            Paragraph activeParagraph = null;

            foreach (var node in nodeCollection)
            {
                // A table ends the pending paragraph and is appended as a whole Table element.
                if ((node.NodeType == HtmlNodeType.Element) && (node.Name == "table"))
                {
                    activeParagraph = HandleTable(parent, activeParagraph, node);
                    continue;
                }

                // numberingProperties is passed by reference because HandleLists resets it to
                // null, so later sibling paragraphs are no longer numbered.
                if ((node.NodeType == HtmlNodeType.Element) && ((node.Name == "ul") ||  node.Name == "ol"))
                {
                    activeParagraph = HandleLists(ExistingOpenXmlPart, parent, ref numberingProperties, activeParagraph, node);
                    continue;
                }

                // Each of these elements becomes exactly one paragraph, built with the list
                // numbering, alignment and style handed down to this call.
                if ((node.NodeType == HtmlNodeType.Element) && ((node.Name == "p") ||
                                                                (node.Name == "pre") ||
                                                                (node.Name == "blockquote") ||
                                                                (node.Name == "address") ||
                                                                (node.Name == "h1") ||
                                                                (node.Name == "h2") ||
                                                                (node.Name == "h3") ||
                                                                (node.Name == "h4") ||
                                                                (node.Name == "h5") ||
                                                                (node.Name == "h6")))
                {
                    activeParagraph = HandleParagraphs(ExistingOpenXmlPart, parent, numberingProperties, fromParentAlignment, fromParentStyle, activeParagraph, node);
                    continue;
                }

                // A br at block level ends the pending paragraph and becomes a paragraph of its
                // own that holds only the break.
                if ((node.NodeType == HtmlNodeType.Element) && node.Name == "br")
                {
                    activeParagraph = HandleBreak(parent, activeParagraph, node);
                    continue;
                }
                else if ((node.NodeType == HtmlNodeType.Element) && node.Name == "hr")
                {
                    activeParagraph = HandleHorizontalRule(parent, activeParagraph, node);
                    continue;
                }

                // These containers are flattened: their children are parsed into the same parent.
                // The recursive call has its own pending paragraph and passes no numbering,
                // alignment or style, so those caller values do not reach content inside a
                // container.
                if ((node.NodeType == HtmlNodeType.Element) && ((node.Name == "div") ||
                                                                (node.Name == "html") ||
                                                                (node.Name == "form") ||
                                                                (node.Name == "body")))
                {
                    ParseBlockLevelElements(node.ChildNodes, parent, null);
                    continue;
                }

                // Text nodes and every other element are treated as inline content and may open or
                // extend the pending paragraph.
                activeParagraph = HandleTextOrImages(ExistingOpenXmlPart, parent, numberingProperties, fromParentAlignment, fromParentStyle, node, activeParagraph);
            }

            // Flushes the last pending paragraph so that trailing inline content is not lost.
            if (activeParagraph != null)
            {
                parent.AppendChild(activeParagraph);
            }
        }

        /// <summary>
        /// Turns one inline node into a form control and/or runs. If parent is itself a Paragraph,
        /// they go straight into it, control first. Otherwise they go into the pending paragraph,
        /// runs first and control after, and the paragraph is created on demand with the inherited
        /// alignment, style and numbering. Returns the possibly new pending paragraph.
        /// </summary>
        private Paragraph HandleTextOrImages(OpenXmlPart xmlPart, OpenXmlElement parent, NumberingProperties numberingProperties, string fromParentAlignment, string fromParentStyle, HtmlNode node, Paragraph activeParagraph)
        {
            var sdtRun = ParseInputElementsForControls(node);
            var runs = ParseInlineElementsForTextOrImage(xmlPart, node);

            // No pending paragraph is made or returned here, so activeParagraph passes through
            // unchanged.
            if (parent != null && parent is Paragraph)
            {
                //when xml is generated for html documents (e.g. differencing crud) the paragraphs already exist; only runs are to be appended to existing paragraphs
                if (sdtRun != null)
                {
                    parent.AppendChild(sdtRun);
                }

                foreach (var run in runs)
                {
                    parent.AppendChild(run);
                }
            }
            else if (!string.IsNullOrWhiteSpace(node.InnerText) || node.Name == "img" || node.Name == "textarea" || node.Name == "input" || runs.Count > 0)
            {
                if (activeParagraph == null)
                {
                    activeParagraph = HtmlToWordprocessingOpenXmlElementBuilder.BuildParagraph(fromParentAlignment, "", fromParentStyle, "", "", numberingProperties);
                }

                if (runs != null && runs.Count > 0)
                {
                    foreach (var run in runs)
                    {
                        activeParagraph.AppendChild(run);
                    }
                }

                if (sdtRun != null)
                {
                    activeParagraph.AppendChild(sdtRun);
                }
            }

            return activeParagraph;
        }

        /// <summary>
        /// Builds one paragraph from a p, pre, blockquote, address or heading node. Each child
        /// contributes its form control first and then its runs. Controls are found only among
        /// direct children, or among the children of a nested p; inputs nested deeper produce no
        /// control. Returns null after appending, which tells the caller to start a fresh pending
        /// paragraph.
        /// </summary>
        private Paragraph HandleParagraphs(OpenXmlPart xmlPart, OpenXmlElement parent, NumberingProperties numberingProperties, string fromParentAlignment, string fromParentStyle, Paragraph activeParagraph, HtmlNode node)
        {
            if (activeParagraph != null)
            {
                parent.AppendChild(activeParagraph);
                activeParagraph = null;
            }

            var customAlignment = node.GetAttributeValue(KnownAttributeForAlignment, String.Empty);
            var customBackground = node.GetAttributeValue(KnownAttributeForBackground, String.Empty);
            var style = node.GetAttributeValue(KnownAttributeForStyle, String.Empty);

            var paragraph = HtmlToWordprocessingOpenXmlElementBuilder.BuildParagraph(fromParentAlignment, customAlignment, fromParentStyle, style, customBackground, numberingProperties);

            foreach (var childNode in node.ChildNodes)
            {
                // A nested p does not become a separate paragraph: its controls and, through the
                // line below, its runs join this paragraph.
                if (childNode.Name == "p")
                {
                    foreach (var innerChildNode in childNode.ChildNodes)
                    {
                        var paragraphSdrControlsToAdd = ParseInputElementsForControls(innerChildNode);

                        if (paragraphSdrControlsToAdd != null)
                        {
                            paragraph.AppendChild(paragraphSdrControlsToAdd);
                        }
                    }
                }
                else
                {
                    var paragraphSdrControlsToAdd = ParseInputElementsForControls(childNode);
                    if (paragraphSdrControlsToAdd != null)
                    {
                        paragraph.AppendChild(paragraphSdrControlsToAdd);
                    }
                }

                // For a child p this takes the "p" branch of ParseInlineElementsForTextOrImage, so
                // its inline children are converted as well.
                var runsToAdd = ParseInlineElementsForTextOrImage(xmlPart, childNode);

                if (runsToAdd != null && runsToAdd.Count > 0)
                {
                    foreach (var runToAdd in runsToAdd)
                    {
                        paragraph.AppendChild(runToAdd);
                    }
                }
            }

            parent.AppendChild(paragraph);
            // activeParagraph is always null here, because it was either null on entry or set to
            // null after the flush.
            return activeParagraph;
        }

        /// <summary>
        /// Handles a block-level br by appending the pending paragraph and then a new paragraph
        /// holding a single run with the break. Always returns null.
        /// </summary>
        private Paragraph HandleBreak(OpenXmlElement parent, Paragraph activeParagraph, HtmlNode node)
        {
            if (activeParagraph != null)
            {
                parent.AppendChild(activeParagraph);
                activeParagraph = null;
            }

            var brType = node.GetAttributeValue(KnownAttributeForBrType, "textWrapping");
            // The break kind comes from the data-oo-br-type attribute, defaulting to
            // "textWrapping".
            var lineBreak = HtmlToWordprocessingOpenXmlElementBuilder.BuildBreak(brType);

            // create a new paragraph, because <br/> is a new line
            var paragraph = new Paragraph();
            var lineBreakRun = new Run();
            lineBreakRun.AppendChild(lineBreak);
            paragraph.AppendChild(lineBreakRun);

            parent.AppendChild(paragraph);
            return activeParagraph;
        }

        /// <summary>
        /// Converts an hr into its own paragraph. For a known hr-type, the paragraph gets a bottom
        /// border; for any other value, it gets a VML horizontal rule shape. Always returns null
        /// after appending the pending paragraph and the rule paragraph.
        /// </summary>
        private Paragraph HandleHorizontalRule(OpenXmlElement parent, Paragraph activeParagraph, HtmlNode node)
        {
            if (activeParagraph != null)
            {
                parent.AppendChild(activeParagraph);
                activeParagraph = null;
            }

            var paragraph = new Paragraph();

            var hrTypeAttribute = node.GetAttributeValue(KnownAttributeForHrType, string.Empty);

            var paragraphProperties = new ParagraphProperties();
            var paragraphBorders = new ParagraphBorders();

            // Size and Val are set per type below. Space is the gap between text and border in
            // points, and "auto" lets Word choose the colour.
            var borderTypeForLine = new BottomBorder
            {
                Val = BorderValues.Single,
                Color = "auto",
                Space = 1
            };

            // Stays true only when the switch matches one of the six known hr-type values.
            var hrCompatibilityMode = true; //some hr markup stuff might use 'data-oo-hr-type' - so we need to ensure that we go to the else branch if markup is invalid

            // Border sizes are in eighths of a point, so 6 gives a 0.75pt line, 12 gives 1.5pt, 18
            // gives 2.25pt and 24 gives 3pt. Example: hr-type "===" gives a double line of size 6.
            switch (hrTypeAttribute)
            {
                case "---":
                    borderTypeForLine.Size = (6);
                    borderTypeForLine.Val = BorderValues.Single;
                    break;
                case "___":
                    borderTypeForLine.Size = (12);
                    borderTypeForLine.Val = BorderValues.Single;
                    break;
                case "===":
                    borderTypeForLine.Size = (6);
                    borderTypeForLine.Val = BorderValues.Double;
                    break;
                case "###":
                    borderTypeForLine.Size = (18);
                    borderTypeForLine.Val = BorderValues.ThinThickThinMediumGap;
                    break;
                case "~~~":
                    borderTypeForLine.Size = (6);
                    borderTypeForLine.Val = BorderValues.Wave;
                    break;
                case "***":
                    borderTypeForLine.Size = (24);
                    borderTypeForLine.Val = BorderValues.Dotted;
                    break;
                default:
                    hrCompatibilityMode = false;
                    break;
            }

            // The border version leaves the paragraph empty; Word draws the line on the
            // paragraph's bottom edge.
            if (hrCompatibilityMode)
            {
                paragraphBorders.Append(borderTypeForLine);
                paragraphProperties.Append(paragraphBorders);
                paragraph.Append(paragraphProperties);
            }
            else
            {
                //render a line beneath the current paragraph (but having a paragraph with <w:bdr> does not work here
                // (line is NOT drawn, but if you define bottomborder within pb:un:pBdr:bottom where pb is "http://schemas.microsoft.com/office/word/2003/wordml"

                var hrRun = new Run();
                // The VML fallback is a picture holding a rectangle marked as a horizontal rule:
                // 1.5pt high, centred, gray-filled and without outline. Width 0 lets the
                // horizontal-rule flags size it.
                var hrPicture = new Picture();

                var rect = new DocumentFormat.OpenXml.Vml.Rectangle()
                {
                    Style = "width:0;height:1.5pt",
                    Horizontal = true,
                    HorizontalStandard = true,
                    HorizontalAlignment = HorizontalRuleAlignmentValues.Center,
                    FillColor = "#a0a0a0",
                    Stroked = false
                };

                hrPicture.Append(rect);
                hrRun.Append(hrPicture);

                paragraph.AppendChild(hrRun);
            }

            parent.AppendChild(paragraph);
            return activeParagraph;
        }

        /// <summary>
        /// Converts ul/ol into numbered paragraphs. A top-level list gets a new numbering id at
        /// level 0; a nested list reuses the incoming numbering id at the next level. Example:
        /// &lt;ul&gt;&lt;li&gt;A&lt;ul&gt;&lt;li&gt;B&lt;/li&gt;&lt;/ul&gt;&lt;/li&gt;&lt;/ul&gt;
        /// gives A with a new id N at level 0, and B with N at level 1. numberingProperties is set
        /// to null on return. Always returns null.
        /// </summary>
        private Paragraph HandleLists(OpenXmlPart xmlPart, OpenXmlElement parent, ref NumberingProperties numberingProperties, Paragraph activeParagraph, HtmlNode node)
        {
            if (activeParagraph != null)
            {
                parent.AppendChild(activeParagraph);
                activeParagraph = null;
            }

            var customStyle = node.GetAttributeValue(KnownAttributeForStyle, String.Empty);

            // Only a main document part gets a numbering part created on demand; the header and
            // footer path uses the NumberingDefinitionsPart property instead.
            var mainDocumentPart = xmlPart as MainDocumentPart;
            if (mainDocumentPart != null)
            {
                if (mainDocumentPart.NumberingDefinitionsPart == null)
                {
                    mainDocumentPart.AddNewPart<NumberingDefinitionsPart>();
                }

                if (mainDocumentPart.NumberingDefinitionsPart.Numbering == null)
                {
                    mainDocumentPart.NumberingDefinitionsPart.Numbering = new Numbering();
                }
            }

            // Id 0 stays in place when no numbering could be created, for example when the part is
            // not a main document, header or footer part.
            var numberingId = 0;
            var numberingLevelReference = 0;
            var overrideNumberingPropertiesParameter = false;

            // Only a top-level list creates numbering; a nested list receives its numbering from
            // the enclosing list item.
            if (numberingProperties == null)
            {
                if (mainDocumentPart == null)
                {
                    // Header and footer parts do not hold the numbering and style parts
                    // themselves, so the parts set on this converter are used. Any other kind of
                    // part leaves numberingId at 0.
                    if (xmlPart is HeaderPart || xmlPart is FooterPart)
                    {
                        // on first run we will not have a customStyle set, to find out any numbering that might be defined within a referenced style
                        // after this first run, the listNumbering data will be in place (as NumberingProperties gets nulled)
                        // for header/footer there will be no numbering in place at any time, so we're always using the styles data

                        if (!string.IsNullOrWhiteSpace(customStyle))
                        {
                            if (StyleDefinitionsPart != null)
                            {
                                var listNumbering = FindNumberingInStyle(StyleDefinitionsPart, customStyle);
                                if (listNumbering != null)
                                {
                                    if (NumberingDefinitionsPart != null)
                                    {
                                        // Single throws if the style's numbering id has no
                                        // matching num element in that part. The new instance
                                        // shares the style's abstract definition but restarts
                                        // counting.
                                        var numberingInstance = FindNumberingInstanceInNumbering(NumberingDefinitionsPart, (int)listNumbering.NumberingId.Val);
                                        numberingId = AddNewNumberingAsOverwrittenCopyOf(NumberingDefinitionsPart.Numbering, (int)numberingInstance.AbstractNumId.Val);
                                    }
                                }
                            }
                        }

                        // Fallback for a list without a numbering style, or when the style lookup
                        // found nothing: a fresh definition, bulleted for ul and numbered
                        // otherwise.
                        if (numberingProperties == null && numberingId == 0)
                        {
                            if (NumberingDefinitionsPart != null)
                            {
                                numberingId = AddNewNumberingTo(NumberingDefinitionsPart.Numbering, node.Name == "ul");
                            }
                        }
                    }
                }
                else
                {
                    // A list style carrying numbering yields a restarted copy of that numbering,
                    // so each HTML list counts from 1 instead of continuing an earlier list that
                    // uses the same style.
                    if (!string.IsNullOrWhiteSpace(customStyle))
                    {
                        var listNumbering = FindNumberingInStyle(((MainDocumentPart)xmlPart).StyleDefinitionsPart, customStyle);
                        if (listNumbering != null)
                        {
                            var numberingInstance = FindNumberingInstanceInNumbering(((MainDocumentPart)xmlPart).NumberingDefinitionsPart, (int)listNumbering.NumberingId.Val);
                            numberingId = AddNewNumberingAsOverwrittenCopyOf(((MainDocumentPart)xmlPart).NumberingDefinitionsPart.Numbering, (int)numberingInstance.AbstractNumId.Val);
                        }
                    }

                    if (numberingProperties == null && numberingId == 0)
                    {
                        numberingId = AddNewNumberingTo(((MainDocumentPart)xmlPart).NumberingDefinitionsPart.Numbering, node.Name == "ul");
                    }
                }
            }

            // Nested case: the same id and one level deeper than the enclosing list item's
            // paragraphs.
            if (numberingProperties != null)
            {
                numberingId = numberingProperties.NumberingId.Val;
                if (!overrideNumberingPropertiesParameter)
                {
                    numberingLevelReference = numberingProperties.NumberingLevelReference.Val + 1;
                }
            }

            // Only li children produce output; other children of the list are ignored.
            foreach (var childNode in node.ChildNodes)
            {
                if (childNode.Name == "li")
                {
                    // All paragraphs of this item, including those before and after a nested list,
                    // share this id and level.
                    var numberProps = new NumberingProperties
                    {
                        NumberingLevelReference = new NumberingLevelReference() {Val = numberingLevelReference},
                        NumberingId = new NumberingId() {Val = numberingId}
                    };

                    // The item's own content is collected into a synthetic p so that it becomes
                    // one paragraph through HandleParagraphs, using the list's style as the
                    // inherited style.
                    var listNodesToProcess = HtmlNode.CreateNode("<p/>");

                    foreach (var listChildNode in childNode.ChildNodes)
                    {
                        // Non-list elements and non-blank text join the item's paragraph. Blank
                        // text, comments and similar nodes are dropped.
                        if ((listChildNode.NodeType == HtmlNodeType.Element) && (listChildNode.Name != "ul" && listChildNode.Name != "ol"))
                        {
                            listNodesToProcess.AppendChild(listChildNode);
                        }
                        else if ((listChildNode.NodeType == HtmlNodeType.Text) && (listChildNode.InnerText.Trim() != string.Empty))
                        {
                            listNodesToProcess.AppendChild(listChildNode);
                        }
                        else if ((listChildNode.NodeType == HtmlNodeType.Element) && ((listChildNode.Name == "ul") || (listChildNode.Name == "ol")))
                        {
                            // A nested list first flushes the content gathered so far, so the
                            // item's text is placed before the nested items.
                            if (listNodesToProcess.ChildNodes.Any())
                            {
                                var divWrapper = HtmlNode.CreateNode("<div>");
                                divWrapper.AppendChild(listNodesToProcess);
                                ParseBlockLevelElements(divWrapper.ChildNodes, parent, numberProps, "", customStyle);
                            }

                            // A fresh collector makes content after the nested list a separate
                            // paragraph at this item's level. Example:
                            // <li>A<ul><li>B</li></ul>C</li> gives A at level 0, B at level 1 and
                            // C at level 0. Passing numberProps makes the nested list continue
                            // this id one level deeper.
                            listNodesToProcess = HtmlNode.CreateNode("<p/>");
                            var nestedListWrapper = HtmlNode.CreateNode("<div>");
                            nestedListWrapper.AppendChild(listChildNode);
                            ParseBlockLevelElements(nestedListWrapper.ChildNodes, parent, numberProps, "", customStyle);
                        }
                    }

                    // Flushes whatever the item holds after its last nested list, or the whole
                    // item when it has no nested list.
                    if (listNodesToProcess.ChildNodes.Any())
                    {
                        var divWrapper = HtmlNode.CreateNode("<div>");
                        divWrapper.AppendChild(listNodesToProcess);
                        ParseBlockLevelElements(divWrapper.ChildNodes, parent, numberProps, "", customStyle);
                    }
                }
            }

            // re-null numberingPropertiesParameter, so that the information is not attached again to the next element,
            // resulting in the same list being repeated
            numberingProperties = null;
            // Always null, so the caller starts a fresh pending paragraph after the list.
            return activeParagraph;
        }

        /// <summary>
        /// Appends the pending paragraph, then the converted table, keeping document order. Always
        /// returns null.
        /// </summary>
        private Paragraph HandleTable(OpenXmlElement parent, Paragraph activeParagraph, HtmlNode node)
        {
            if (activeParagraph != null)
            {
                parent.AppendChild(activeParagraph);
                activeParagraph = null;
            }

            parent.AppendChild(ParseTable(node));

            return activeParagraph;
        }

        /// <summary>
        /// Returns the num element whose id matches. Single throws when there is no match or more
        /// than one.
        /// </summary>
        public NumberingInstance FindNumberingInstanceInNumbering(NumberingDefinitionsPart numberingDefinitionsPart, int numberingId)
        {
            return numberingDefinitionsPart.Numbering.ChildElements.OfType<NumberingInstance>().ToList()
                .Single(x => x.NumberID.Value == numberingId);
        }

        /// <summary>
        /// Looks up a style by its id and returns the numbering in its paragraph properties, or
        /// null when the style part, the style, its paragraph properties or the numbering is
        /// missing. SingleOrDefault throws if two styles share the id.
        /// </summary>
        public NumberingProperties FindNumberingInStyle(StyleDefinitionsPart styleDefinitionsPart, string listStyle)
        {
            NumberingProperties result = null;

            if (styleDefinitionsPart?.Styles != null)
            {
                var style = styleDefinitionsPart.Styles.Elements<Style>().SingleOrDefault(x => (string)x.StyleId == listStyle);
                if (style?.StyleParagraphProperties != null)
                {
                    result = style.StyleParagraphProperties.NumberingProperties;
                }
            }

            return result;
        }

        /// <summary>
        /// Adds a num element that points to an existing abstract definition and restarts all of
        /// its levels at 1. Returns the new id, one above the highest existing num id. Example: ids
        /// 1, 2 and 5 give 6. First throws when the container holds no num elements.
        /// </summary>
        public int AddNewNumberingAsOverwrittenCopyOf(Numbering numberingContainer, int abstractNumId)
        {
            var newNumberingId = (numberingContainer.ChildElements.OfType<NumberingInstance>().ToList()
                                   .Select(x => x.NumberID)
                                   .ToList()
                                   .OrderByDescending(x => x.Value)
                                   .Select(x => x.Value)
                                   .First())
                                   + 1;

            var newNumbering = new NumberingInstance(new AbstractNumId {Val = abstractNumId})
            {
                NumberID = newNumberingId
            };

            // Word lists have nine levels, 0 through 8, so every level gets a restart override.
            for (var i = 0; i <= 8; i++)
            {
                newNumbering.AppendChild(new LevelOverride
                {
                    LevelIndex = i,
                    StartOverrideNumberingValue = new StartOverrideNumberingValue { Val = 1 }
                });
            }

            numberingContainer.AppendChild(newNumbering);
            return newNumberingId;
        }

        /// <summary>
        /// Creates a new abstract definition (bulleted when isUnorderedList) and a num element
        /// pointing to it. Returns the num id. With an empty container these are abstract id 0 and
        /// num id 1. Otherwise each id is one above the highest existing one; for example, abstract
        /// ids 0 and 3 with num ids 1, 2 and 4 give abstract id 4 and num id 5.
        /// </summary>
        public int AddNewNumberingTo(Numbering numberingContainer, bool isUnorderedList)
        {
            var existingAbstractNumbering = numberingContainer.ChildElements.OfType<AbstractNum>().ToList();
            var existingNumberingInstance = numberingContainer.ChildElements.OfType<NumberingInstance>().ToList();
            var abstractNumId = 0;
            var newNumberingId = 1;

            if (existingAbstractNumbering.Any())
            {
                var
                    lastIndex =
                        (existingAbstractNumbering.Select(x => x.AbstractNumberId).ToList().OrderByDescending(x => x.Value).Select(x => x.Value).First());
                // When abstract definitions exist, First requires at least one num element to
                // exist as well.
                var lastNumberingId = (existingNumberingInstance.Select(x => x.NumberID).ToList().OrderByDescending(x => x.Value).Select(x => x.Value).First());
                abstractNumId = lastIndex + 1;
                newNumberingId = lastNumberingId + 1;
            }

            var abstractNum = HtmlToWordprocessingOpenXmlElementBuilder.BuildNumberingAbstract(abstractNumId, isUnorderedList);
            var numberingInstance = new NumberingInstance(new AbstractNumId {Val = abstractNumId})
            {
                NumberID = newNumberingId
            };

            // The numbering schema requires all abstractNum elements before all num elements.
            // Inserting each new element after the last of its own kind keeps that order.
            if (existingAbstractNumbering.Any())
            {
                var lastAbstractNum = existingAbstractNumbering.Last();
                numberingContainer.InsertAfter(abstractNum, lastAbstractNum);

                var lastNumberingInstance = existingNumberingInstance.Last();
                numberingContainer.InsertAfter(numberingInstance, lastNumberingInstance);
            }
            else
            {
                numberingContainer.AppendChild<AbstractNum>(abstractNum);
                numberingContainer.AppendChild<NumberingInstance>(numberingInstance);
            }

            return newNumberingId;
        }

        /// <summary>
        /// Turns textarea and input elements of type text, datetime or checkbox into a content
        /// control run whose visible text is the field's value. Returns null for any other node, so
        /// callers can ask every node.
        /// </summary>
        private SdtRun ParseInputElementsForControls(HtmlNode node)
        {
            if (node.Name != "textarea" && node.Name != "input")
            {
                return null;
            }

            var sdtBlock = new SdtRun();
            var sdtProperties = new SdtProperties();
            var sdtPlaceHolder = new SdtPlaceholder();
            var sdtContentText = new SdtContentText();

            // The placeholder and plain-text markers are added for every control kind; the date
            // and checkbox settings are appended after them.
            sdtProperties.Append(sdtPlaceHolder);
            sdtProperties.Append(sdtContentText);

            var sdtContentRun = new SdtContentRun();
            var sdtTextRun = new Run();
            var textElement = new Text();

            // Missing value attributes give an empty string, which yields an empty text control or
            // a date control without a full date.
            var value = node.GetAttributeValue("value", "");
            var skip = false;
            switch (node.Name)
            {
                case "textarea":
                {
                    // allow newlines to be included.
                    textElement.Text = node.InnerText;
                    break;
                }
                case "input":
                {
                    switch (node.GetAttributeValue("type", ""))
                    {
                        case "text":
                        {
                            textElement.Text = value;
                            break;
                        }
                        case "datetime":
                        {
                            // XmlConvert with RoundtripKind keeps a UTC or offset marker in the
                            // value. A non-empty value that is not a valid XML date/time throws
                            // FormatException. The text shows the raw value, not a reformatted
                            // one.
                            var sdtContentDateControl = new SdtContentDate
                            {
                                FullDate = string.IsNullOrWhiteSpace(value) ? null : (DateTimeValue)System.Xml.XmlConvert.ToDateTime(value, System.Xml.XmlDateTimeSerializationMode.RoundtripKind)
                            };

                            sdtContentDateControl.Append(new DateFormat { Val = "yyyy-MM-dd" });
                            sdtContentDateControl.Append(new SdtDateMappingType { Val = DateFormatValues.DateTime });
                            sdtContentDateControl.Append(new Calendar { Val = CalendarValues.Gregorian });
                            
                            sdtProperties.Append(sdtContentDateControl);

                            textElement.Text = value;
                            break;
                        }
                        case "checkbox":
                        {
                            // Only the presence of the checked attribute matters, so
                            // checked="false" still produces a checked box.
                            var hasValue = node.Attributes.Any(x => x.Name == "checked");

                            var sdtBlockCheckBox = new SdtContentCheckBox();
                            var check = new Checked();

                            if (hasValue)
                            {
                                check.Val = OnOffValues.One;
                            }
                            else
                            {
                                check.Val = OnOffValues.Zero;
                            }

                            // The checked and unchecked symbols are both given in MS Gothic; Word
                            // switches between them when the box is toggled.
                            var checkState = new CheckedState()
                            {
                                Font = "MS Gothic",
                                Val ="2612"
                            };

                            var uncheckState = new UncheckedState()
                            {
                                Font = "MS Gothic",
                                Val ="2610"
                            };

                            sdtBlockCheckBox.Append(check);
                            sdtBlockCheckBox.Append(checkState);
                            sdtBlockCheckBox.Append(uncheckState);

                            sdtProperties.Append(sdtBlockCheckBox);

                            // The run showing the box glyph uses the same font as the two checkbox
                            // states.
                            var runProperties = new RunProperties();
                            var runFonts = new RunFonts()
                            {
                                Hint = FontTypeHintValues.EastAsia,
                                Ascii = "MS Gothic",
                                HighAnsi = "MS Gothic",
                                EastAsia = "MS Gothic"
                            };

                            runProperties.Append(runFonts);
                            sdtTextRun.Append(runProperties);

                            // The initial glyph must match the Checked value set above.
                            if (hasValue)
                            {
                                textElement.Text = "☒";
                            }
                            else
                            {
                                textElement.Text = "☐";
                            }

                            break;
                        }
                        // Other input types, such as hidden or radio, produce no control.
                        default:
                            skip = true;
                            break;
                    }

                    break;
                }
                default:
                    skip = true;
                    break;
            }

            if (skip)
            {
                return null;
            }
            
            // Properties are appended before content because the structured document tag schema
            // requires sdtPr before sdtContent.
            sdtBlock.Append(sdtProperties);

            sdtTextRun.Append(textElement);
            sdtContentRun.Append(sdtTextRun);
            sdtBlock.Append(sdtContentRun);

            return sdtBlock;
        }
        
        /// <summary>
        /// Converts a child of a formatting element and lets its runs inherit that element's
        /// formatting. The child is parsed with a fresh run, and every property it did not set
        /// itself is cloned from the parent run. Example: &lt;b&gt;x&lt;i&gt;y&lt;/i&gt;&lt;/b&gt;
        /// gives x in bold and y in bold and italic; the i element's own run is dropped because it
        /// holds no content.
        /// </summary>
        private List<Run> ProcessRunsForHtmlNode(OpenXmlPart xmlPart, HtmlNode node, Run parent, string backgroundFromParent, string foregroundFromParent)
        {
            var newRunsToAdd = ParseInlineElementsForTextOrImage(xmlPart, node, null, backgroundFromParent, foregroundFromParent);

            // parent always comes from BuildRun, so RunProperties is never null here.
            var oldProperties = parent.RunProperties;

            newRunsToAdd.ForEach(run =>
            {
                var runProperties = run.RunProperties;
                // Inner settings win: <sup><sub>x</sub></sup> stays subscript. Cloning gives each
                // run its own elements, because an Open XML element can only belong to one parent.
                // Only these seven properties are inherited.
                runProperties.Shading = runProperties.Shading ?? (Shading) oldProperties.Shading?.CloneNode(true);
                runProperties.Color = runProperties.Color ?? (Color) oldProperties.Color?.CloneNode(true);
                runProperties.Underline = runProperties.Underline ?? (Underline) oldProperties.Underline?.CloneNode(true);
                runProperties.Strike = runProperties.Strike ?? (Strike) oldProperties.Strike?.CloneNode(true);
                runProperties.VerticalTextAlignment = runProperties.VerticalTextAlignment ??
                                                      (VerticalTextAlignment) oldProperties.VerticalTextAlignment?.CloneNode(true);
                runProperties.Italic = runProperties.Italic ?? (Italic) oldProperties.Italic?.CloneNode(true);
                runProperties.Bold = runProperties.Bold ?? (Bold) oldProperties.Bold?.CloneNode(true);
            });

            return newRunsToAdd;
        }

        /// <summary>
        /// Converts an inline node into a list of runs. Formatting elements set properties on the
        /// current run and convert their children through ProcessRunsForHtmlNode. Text, img and br
        /// add content to the current run. The current run is added last, and only when it holds
        /// content, so a formatting element's own output is normally just its descendants' runs.
        /// </summary>
        private List<Run> ParseInlineElementsForTextOrImage(OpenXmlPart xmlPart, HtmlNode node, Run parent = null,
            string backgroundFromParent = "", string foregroundFromParent = "")
        {
            var runs = new List<Run>();

            // A top-level call gets a fresh run. Its colours come from the node's own data-oo-
            // attributes, falling back to the values handed down.
            if (parent == null)
            {
                var background = node.GetAttributeValue(KnownAttributeForBackground, "");
                if (background == "")
                {
                    background = backgroundFromParent;
                }

                var foreground = node.GetAttributeValue(KnownAttributeForForeground, "");
                if (foreground == "")
                {
                    foreground = foregroundFromParent;
                }

                parent = BuildRun(background, foreground);
            }

            switch (node.Name)
            {
                case "span":
                case "p":
                {
                    foreach (var childNode in node.ChildNodes)
                    {
                        // span and p children get fresh runs whose colour fallback is this
                        // element's own attributes, empty when absent. Other inherited properties
                        // reach them only through an enclosing ProcessRunsForHtmlNode call.
                        var childRuns = ParseInlineElementsForTextOrImage(xmlPart, childNode, null, node.GetAttributeValue(KnownAttributeForBackground, ""), node.GetAttributeValue(KnownAttributeForForeground, ""));
                        runs.AddRange(childRuns);
                    }

                    break;
                }
                case "a":
                case "code":
                case "time":
                case "label":
                {
                    foreach (var childNode in node.ChildNodes)
                    {
                        // These elements add no formatting of their own; their children still
                        // inherit the current run's properties.
                        runs.AddRange(ProcessRunsForHtmlNode(xmlPart, childNode, parent, backgroundFromParent, foregroundFromParent));
                    }

                    break;
                }
                // The same pattern follows for s, sub, sup, i/em and b/strong. The property is set
                // on the current run and then cloned into every descendant run that lacks it.
                case "u":
                {
                    parent.RunProperties.Underline = new Underline
                    {
                        Val = new EnumValue<UnderlineValues>(UnderlineValues.Single)
                    };

                    foreach (var childNode in node.ChildNodes)
                    {
                        runs.AddRange(ProcessRunsForHtmlNode(xmlPart, childNode, parent, backgroundFromParent, foregroundFromParent));
                    }

                    break;
                }
                case "s":
                {
                    parent.RunProperties.Strike = new Strike();

                    foreach (var childNode in node.ChildNodes)
                    {
                        runs.AddRange(ProcessRunsForHtmlNode(xmlPart, childNode, parent, backgroundFromParent, foregroundFromParent));
                    }

                    break;
                }
                // sub and sup set the same property, so the innermost of nested sub/sup elements
                // decides the position.
                case "sub":
                {
                    parent.RunProperties.VerticalTextAlignment = new VerticalTextAlignment
                    {
                        Val = new EnumValue<VerticalPositionValues>(VerticalPositionValues.Subscript)
                    };

                    foreach (var childNode in node.ChildNodes)
                    {
                        runs.AddRange(ProcessRunsForHtmlNode(xmlPart, childNode, parent, backgroundFromParent, foregroundFromParent));
                    }

                    break;
                }
                case "sup":
                {
                    parent.RunProperties.VerticalTextAlignment = new VerticalTextAlignment
                    {
                        Val = new EnumValue<VerticalPositionValues>(VerticalPositionValues.Superscript)
                    };

                    foreach (var childNode in node.ChildNodes)
                    {
                        runs.AddRange(ProcessRunsForHtmlNode(xmlPart, childNode, parent, backgroundFromParent, foregroundFromParent));
                    }

                    break;
                }
                case "i":
                case "em":
                {
                    parent.RunProperties.Italic = new Italic();

                    foreach (var childNode in node.ChildNodes)
                    {
                        runs.AddRange(ProcessRunsForHtmlNode(xmlPart, childNode, parent, backgroundFromParent, foregroundFromParent));
                    }

                    break;
                }
                case "b":
                case "strong":
                {
                    parent.RunProperties.Bold = new Bold();

                    foreach (var childNode in node.ChildNodes)
                    {
                        runs.AddRange(ProcessRunsForHtmlNode(xmlPart, childNode, parent, backgroundFromParent, foregroundFromParent));
                    }

                    break;
                }
                // An inline br puts the break into the current run, which then holds content and
                // is returned as a run of its own.
                case "br":
                {
                    var brType = node.GetAttributeValue(KnownAttributeForBrType, "textWrapping");
                    var lineBreak = HtmlToWordprocessingOpenXmlElementBuilder.BuildBreak(brType);

                    parent.Append(lineBreak);
                    break;
                }
                default:
                {
                    // Other elements add no formatting of their own. Their children inherit the
                    // current run's properties. A textarea's text is already in its control, and
                    // head, style and script hold no document text.
                    if (node.NodeType == HtmlNodeType.Element && !new[] { "textarea", "head", "style", "script" }.Contains(node.Name))
                    {
                        foreach (var childNode in node.ChildNodes)
                        {
                            runs.AddRange(ProcessRunsForHtmlNode(xmlPart, childNode, parent, backgroundFromParent, foregroundFromParent));
                        }
                    }

                    break;
                }
            }

            // HtmlAgilityPack names text nodes "#text".
            if ((node.NodeType == HtmlNodeType.Text) && (node.Name == "#text"))
            {
                // Whitespace-only text produces no run, so line breaks and indentation between
                // tags are ignored.
                if (!String.IsNullOrWhiteSpace(node.InnerText.Trim()))
                {
                    // Preserve keeps leading, trailing and repeated spaces in Word. The trim below
                    // removes tabs only at the start and end; inner tabs are kept.
                    var textElement = new Text {Space = new EnumValue<SpaceProcessingModeValues>(SpaceProcessingModeValues.Preserve) };

                    // Previously '\n' chars were replaced by "" and the content was temporarily treated as one long line, 
                    // instead of end of line denoting the start of a new line. Thus running the risk of mismatch between the web-content and the word-report.

                    // Now the text of the node only needs to be stripped of tabs, allowing newlines to be included.
                    // Whitespace, as opposed to tabs are still included.
                    // See the web preview for #USE http://demos.telerik.com/kendo-ui/editor/index.
                    var cleanText = node.InnerText.Trim(new char[] {'\t'});

                    //fixInnerTextEscapedCharacters
                    cleanText = cleanText.Replace("&apos;", "\'");
                    // These named entities are replaced by hand. WebUtility.HtmlDecode then
                    // decodes any other references left, such as &nbsp; or numeric ones.
                    cleanText = cleanText.Replace("&quot;", "\"");

                    cleanText = cleanText.Replace("&gt;", ">");
                    cleanText = cleanText.Replace("&lt;", "<");

                    // "&amp;" is replaced last, so an ampersand produced by this replacement is
                    // not turned into another character by the earlier replacements.
                    cleanText = cleanText.Replace("&amp;", "&");

                    textElement.Text = WebUtility.HtmlDecode(cleanText);
                    // The text lands in the current run, which now has more than its properties
                    // and is returned.
                    parent.AppendChild(textElement);
                }
            }
            else if ((node.NodeType == HtmlNodeType.Element) && node.Name == "img")
            {
                // An img without src adds nothing.
                var valueAttr = node.GetAttributeValue("src", string.Empty);

                if (!String.IsNullOrWhiteSpace(valueAttr))
                {
                    // Item1 is used as the image content type and Item2 as base64 image data. An
                    // empty Item2 adds nothing.
                    var dataFromHtmlSrc = HtmlToWordprocessingOpenXmlHtmlHelper.GetDataAndTypeFromImageSrc(valueAttr);

                    if (!string.IsNullOrWhiteSpace(dataFromHtmlSrc.Item2))
                    {
                        // Convert.FromBase64String throws FormatException on invalid data.
                        var imageBytes = Convert.FromBase64String(dataFromHtmlSrc.Item2);
                        var stream = new MemoryStream(imageBytes);

                        ImagePart imagePart = null;
                        // Only main document, header and footer parts can receive an image here.
                        // For any other or null part the image is skipped without error.
                        var mainDocumentPart = xmlPart as MainDocumentPart;
                        if (mainDocumentPart != null)
                        {
                            imagePart = mainDocumentPart.AddImagePart(dataFromHtmlSrc.Item1);
                        }
                        else
                        {
                            var headerPart = xmlPart as HeaderPart;
                            if (headerPart != null)
                            {
                                imagePart = headerPart.AddImagePart(dataFromHtmlSrc.Item1);
                            }
                            else
                            {
                                var footerPart = xmlPart as FooterPart;
                                if (footerPart != null)
                                {
                                    imagePart = footerPart.AddImagePart(dataFromHtmlSrc.Item1);
                                }
                            }
                        }

                        if (imagePart != null)
                        {
                            imagePart.FeedData(stream);
                            // The relationship id comes from ExistingOpenXmlPart, which is the
                            // same part passed in as xmlPart by every caller here.
                            string id = ExistingOpenXmlPart.GetIdOfPart(imagePart);

                            var imageTitle = node.GetAttributeValue(KnownAttributeForImageTitle, String.Empty);
                            var imageDescription = node.GetAttributeValue(KnownAttributeForImageDescription, String.Empty);
                            // Integer attributes default to 0, and 0 means unknown. When both are
                            // known, the image is never decoded.
                            var imageHeight = node.GetAttributeValue(KnownAttributeForImageHeight, 0);
                            var imageWidth = node.GetAttributeValue(KnownAttributeForImageWidth, 0);
                            var imageSizeUnit = node.GetAttributeValue(KnownAttributeForImageSizeUnit, "px");

                            long drawingWidth = 0;
                            long drawingHeight = 0;

                            int targetImageHeight = 0;
                            int targetImageWidth = 0;

                            // precalc known values

                            if (imageHeight != 0 && imageWidth != 0)
                            {
                                targetImageHeight = imageHeight;
                                targetImageWidth = imageWidth;
                            }
                            else
                            {
                                // without having known values, calc image metrics based on the actual image

                                var img = Image.FromStream(new MemoryStream(imageBytes), false, false);

                                // With one known side, the other follows from the decoded image's
                                // aspect ratio using integer division, which truncates. Example:
                                // width 200 for a 400×300 image gives 200*300/400 = 150.
                                if (imageHeight != 0 || imageWidth != 0)
                                {
                                    if (imageHeight == 0)
                                    {
                                        // we know imageWidth - for drawing: imageHeight = imageWidth * img.Height / img.Width;
                                        targetImageHeight = imageWidth * img.Height / img.Width;
                                        targetImageWidth = imageWidth;
                                    }
                                    else
                                    {
                                        // we know imageHeight - for drawing: imageWidth = imageHeight * img.Width / img.Height;
                                        targetImageWidth = imageHeight * img.Width / img.Height;
                                        targetImageHeight = imageHeight;
                                    }
                                }
                                else
                                {
                                    // With no size given, the image's own pixel dimensions are
                                    // used.
                                    targetImageHeight = img.Height;
                                    targetImageWidth = img.Width;
                                }
                            }

                            // now convert to target format

                            if (imageSizeUnit == "px")
                            {
                                // Units other than px, mm and cm leave both drawing sizes at 0.
                                drawingHeight = HtmlToWordprocessingOpenXmlElementBuilder.CalcDrawingSizeWithPixels(targetImageHeight);
                                drawingWidth = HtmlToWordprocessingOpenXmlElementBuilder.CalcDrawingSizeWithPixels(targetImageWidth);
                            }
                            else if (imageSizeUnit == "mm")
                            {
                                drawingHeight = HtmlToWordprocessingOpenXmlElementBuilder.CalcDrawingSizeWithMillimeters(targetImageHeight);
                                drawingWidth = HtmlToWordprocessingOpenXmlElementBuilder.CalcDrawingSizeWithMillimeters(targetImageWidth);
                            }
                            else if (imageSizeUnit == "cm")
                            {
                                // Centimetres are turned into millimetres first; for example, 5 cm
                                // becomes 50 mm.
                                drawingHeight = HtmlToWordprocessingOpenXmlElementBuilder.CalcDrawingSizeWithMillimeters(targetImageHeight * 10);
                                drawingWidth = HtmlToWordprocessingOpenXmlElementBuilder.CalcDrawingSizeWithMillimeters(targetImageWidth * 10);
                            }

                            // The builder receives the sizes as strings in the drawing's units.
                            var drawing = HtmlToWordprocessingOpenXmlElementBuilder.BuildDrawing(id, drawingWidth.ToString(), drawingHeight.ToString(), imageTitle, imageDescription);

                            parent.AppendChild(drawing);
                        }
                    }
                }
            }

            // RunProperties is always the first child, so more than one child means text, a break
            // or a drawing was added. A text node's run (properties plus text) is kept; a bold
            // element's run, whose text went into descendant runs, usually is not.
            if (parent.ChildElements.Count() > 1)
            {
                runs.Add(parent); //only add the run if it holds more than its run properties
            }

            return runs;
        }

        /// <summary>
        /// Always creates RunProperties, even with no colours. Callers set formatting on it without
        /// null checks, and ProcessRunsForHtmlNode depends on it being present.
        /// </summary>
        private static Run BuildRun(string backgroundColor, string foregroundColor)
        {
            var run = new Run();
            run.RunProperties = new RunProperties();
            if (!string.IsNullOrWhiteSpace(backgroundColor))
            {
                if (run.RunProperties.Shading == null)
                {
                    run.RunProperties.Shading = new Shading();
                }

                run.RunProperties.Shading.Fill = backgroundColor;
            }

            if (!string.IsNullOrWhiteSpace(foregroundColor))
            {
                if (run.RunProperties.Color == null)
                {
                    run.RunProperties.Color = new Color();
                }

                run.RunProperties.Color.Val = foregroundColor;
            }

            return run;
        }

        /// <summary>
        /// Builds a Table from a table node. Properties come from data-oo- attributes, the optional
        /// grid from table-columns, and rows from tr elements directly inside the table or inside
        /// thead, tbody or tfoot, in document order.
        /// </summary>
        private OpenXmlElement ParseTable(HtmlNode node)
        {
            var table = new Table();
            var tableProps = new TableProperties();

            //Optional Style
            var style = node.GetAttributeValue(KnownAttributeForStyle, String.Empty);
            // The style element is always written, with an empty value when the attribute is
            // missing.
            var elemStyle = new TableStyle { Val = style };
            tableProps.AppendChild(elemStyle);

            // Read before the width so that centimetre column widths can switch the width unit.
            var colString = node.GetAttributeValue(KnownAttributeForTableColumns, String.Empty);

            //Table width
            TableWidthUnitValues tableWidthUnit;
            // TryParse ignores case, so "pct", "Dxa" and "auto" are all accepted.
            Enum.TryParse(node.GetAttributeValue(KnownAttributeForTableWidthUnit, "Pct"), true,
                out tableWidthUnit);
            // Any "cm" in the column list, for example "3cm,5cm", switches to Auto, so the table
            // width defaults to "0" and each column goes through the length-unit conversion.
            if (colString.ToLowerInvariant().Contains("cm"))
            {
                tableWidthUnit = TableWidthUnitValues.Auto;
            }

            // Only the percentage unit converts the width value; other units write the attribute
            // as given.
            if (tableWidthUnit == TableWidthUnitValues.Pct)
            {
                // percentage values are always set as int times 50
                var tableWidthString =
                    node.GetAttributeValue(KnownAttributeForTableWidth, "100");
                tableWidthString =
                    HtmlToWordprocessingOpenXmlElementBuilder.CalculateFromPercentage(tableWidthString);
                var elemWidth = new TableWidth
                    {Width = tableWidthString, Type = TableWidthUnitValues.Pct};
                tableProps.AppendChild(elemWidth);
            }
            else
            {
                var tableWidthString = node.GetAttributeValue(KnownAttributeForTableWidth, "0");
                var elemWidth = new TableWidth {Width = tableWidthString, Type = tableWidthUnit};
                tableProps.AppendChild(elemWidth);
            }

            TableLayoutValues layoutValue;
            // Tables without the attribute get the Fixed layout, so columns keep their grid
            // widths.
            if (Enum.TryParse(node.GetAttributeValue(KnownAttributeForTableLayout, "Fixed"), true,
                out layoutValue))
            {
                var elemLayout = new TableLayout {Type = new EnumValue<TableLayoutValues>(layoutValue)};
                //TableLayoutValues values: Autofit (default), Fixed
                tableProps.AppendChild(elemLayout);
            }

            // only works if using a named default windows table style! like 'MediumShading1-Accent3'
            /* Possible values:
             * firstRow – Affect First Row of Table
                lastRow – Affect Last Row of Table.
                firstColumn – Affect First Column of Table
                lastColumn – Affect Last Column of Table
                noHBand – Disable Horizontal Banding
                noVBand – Disable Vertical Banding
            */

            var firstRow = node.GetAttributeValue(KnownAttributeForTableLookFirstRow, false);
            // Boolean attributes that are missing or do not parse read as false.
            var lastRow = node.GetAttributeValue(KnownAttributeForTableLookLastRow, false);
            var firstColumn = node.GetAttributeValue(KnownAttributeForTableLookFirstColumn, false);
            var lastColumn = node.GetAttributeValue(KnownAttributeForTableLookLastColumn, false);
            var noHBand = node.GetAttributeValue(KnownAttributeForTableLookNoHBand, false);
            var noVBand = node.GetAttributeValue(KnownAttributeForTableLookNoVBand, false);

            // check if any table looks are set
            if (node.Attributes.Any(x => x.Name.StartsWith(KnownAttributePrefixTableLook)))
            {
                // Once any look attribute is present, all six flags are written, and the ones not
                // given are false.
                if (tableProps.TableLook == null)
                {
                    tableProps.TableLook = new TableLook();
                }

                tableProps.TableLook.FirstRow = new OnOffValue(firstRow);
                tableProps.TableLook.LastRow = new OnOffValue(lastRow);
                tableProps.TableLook.FirstColumn = new OnOffValue(firstColumn);
                tableProps.TableLook.LastColumn = new OnOffValue(lastColumn);
                tableProps.TableLook.NoHorizontalBand = new OnOffValue(noHBand);
                tableProps.TableLook.NoVerticalBand = new OnOffValue(noVBand);
            }

            // Table properties go first, then the grid and rows, matching the schema order for
            // tables.
            table.AppendChild(tableProps);

            // look for grid columns:
            if (!string.IsNullOrWhiteSpace(colString))
            {
                // Each comma-separated entry becomes one grid column, in order.
                var columns = colString.Split(',');
                var tableGrid = new TableGrid();
                foreach (var col in columns)
                {
                    // The same unit decision as for the table width applies, so percentage columns
                    // are converted like the percentage table width.
                    if (tableWidthUnit == TableWidthUnitValues.Pct)
                    {
                        var width = HtmlToWordprocessingOpenXmlElementBuilder.CalculateFromPercentage(col);
                        tableGrid.AppendChild(new GridColumn() {Width = new StringValue(width)});
                    }
                    else
                    {
                        var width = HtmlToWordprocessingOpenXmlElementBuilder.CalculateFromDxaOrLenghtUnit(col.Trim());
                        tableGrid.AppendChild(new GridColumn() {Width = new StringValue(width.Trim())});
                    }

                }

                table.AppendChild(tableGrid);
            }

            //col's
            /* example:
        <tblGrid>
          <gridCol w="1152" />
          <gridCol w="2952" />
        </tblGrid>
        */

            //this parses the whole table by looping through the table childnodes, content is written in table rows
            foreach (var child in node.ChildNodes)
            {
                // Rows inside the section elements are added in place. Other children, such as
                // caption or colgroup, are ignored.
                if ((child.Name == "thead") || (child.Name == "tbody") || (child.Name == "tfoot"))
                {
                    foreach (var tchild in child.ChildNodes)
                    {
                        if (tchild.Name == "tr")
                        {
                            ParseTableRow(tchild, table);
                        }
                    }

                    continue;
                }

                if (child.Name == "tr")
                {
                    ParseTableRow(child, table);
                }
            }

            return table;
        }

        /// <summary>
        /// Appends one TableRow holding a cell for each td or th. Cell content is parsed as block
        /// content, so paragraphs, lists and nested tables inside cells are kept.
        /// </summary>
        private void ParseTableRow(HtmlNode tableChild, Table table)
        {
            var row = new TableRow();

            foreach (var node in tableChild.ChildNodes)
            {
                // td and th are treated the same; a th gets no header formatting of its own.
                if ((node.Name == "td") || node.Name == "th")
                {
                    var tableCell = new TableCell();

                    var background = node.GetAttributeValue(KnownAttributeForBackground, String.Empty);
                    // Cell properties are created only when needed, so a plain cell carries none.
                    if (!string.IsNullOrWhiteSpace(background))
                    {
                        tableCell.TableCellProperties = tableCell.TableCellProperties ?? new TableCellProperties();
                        tableCell.TableCellProperties.Shading = tableCell.TableCellProperties.Shading ?? new Shading();
                        tableCell.TableCellProperties.Shading.Fill = background;
                    }


                    // colspan becomes GridSpan. int.Parse throws when the value is not an integer.
                    if (node.HasAttributes && node.Attributes["colspan"] != null)
                    {
                        tableCell.TableCellProperties = tableCell.TableCellProperties ?? new TableCellProperties();
                        tableCell.TableCellProperties.GridSpan = new GridSpan()
                            {Val = Int32Value.FromInt32(int.Parse(node.Attributes["colspan"].Value))};
                    }

                    var alignment = node.GetAttributeValue(KnownAttributeForAlignment, String.Empty);

                    // Each cell starts with its own pending paragraph, and the cell's alignment is
                    // handed down to the paragraphs created directly inside it.
                    ParseBlockLevelElements(node.ChildNodes, tableCell, null, alignment);

                    // Word requires each table cell to contain at least one paragraph, so an empty
                    // cell gets an empty one.
                    if (!tableCell.HasChildren)
                    {
                        tableCell.AppendChild(new Paragraph());
                    }

                    row.AppendChild(tableCell);
                }
            }

            // A tr without td or th still adds an empty row.
            table.AppendChild(row);
        }
    }
}
