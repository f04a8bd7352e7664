/*
 * Fills bound placeholders in a PowerPoint package with values carried in the package's own custom
 * XML. BindToBindingMarkup flattens the package into one Flat OPC XML document and walks the slide
 * and slide-master parts. For every picture or shape whose name starts with '###', it looks up an
 * Image, Text, DateTime or ComboBox element with the matching id. Images have their binary part
 * replaced and their width rescaled to the new aspect ratio, while text shapes are rewritten
 * through ReplaceTextInShape. The edited flat XML is turned back into package bytes, and missing
 * image data is reported as warnings on the result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Office.CustomUI;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Presentation;
using JalneTro.DocumentEngine.Helpers;
using JalneTro.Shared.Helper;
using HorizontalAlignmentValues = System.Drawing.StringAlignment;
using VerticalAlignmentValues = System.Drawing.StringAlignment;
using System.Drawing;
using Ap = DocumentFormat.OpenXml.ExtendedProperties;
using A = DocumentFormat.OpenXml.Drawing;
using JalneTro.Shared.NetStandard.Infrastructure;

namespace JalneTro.DocumentEngine.Documents.PowerPoint
{
    public class PowerPointBinder : IWantToBindExistingCustomXml
    {
        /// <summary>
        /// Tolerance for treating a shape height as zero before dividing by the image height.
        /// </summary>
        public const double Epsilon = 1e-008;

        public ExecutionResult<byte[]> BindToBindingMarkup(byte[] data)
        {
            ExecutionResult result = ExecutionResult.OK();

            // Copying the bytes into an expandable MemoryStream lets the package be opened for
            // editing without touching the caller's array.
            MemoryStream stream = new MemoryStream();
            stream.Write(data, 0, data.Length);
            stream.Position = 0;

            PresentationDocument presentationDocument = PresentationDocument.Open(stream, true);
            XDocument flatDocument = presentationDocument.Package.OpcToFlatOpc();

            // All later edits act on the flat XML copy, so the package and stream can be closed
            // right after flattening.
            presentationDocument.Close();
            stream.Close();

            XmlNamespaceManager namespaceManager = XmlHelper.CreateNamespaceManager();

            IEnumerable<XElement> slideParts = flatDocument.XPathSelectElements("//pkg:part[starts-with(@pkg:name, '/ppt/slides/slide')]", namespaceManager); 
            IEnumerable<XElement> masterParts = flatDocument.XPathSelectElements("//pkg:part[starts-with(@pkg:name, '/ppt/slideMasters/slideMaster')]", namespaceManager); 

            List<XElement> parts = new List<XElement>();
            parts.AddRange(slideParts);
            parts.AddRange(masterParts);
            
            foreach (XElement slide in parts)
            {
                foreach (XElement imageShape in slide.XPathSelectElements(".//p:pic[starts-with(p:nvPicPr/p:cNvPr/@name, '###')]", namespaceManager))  
                {
                    // Every '###' is removed from the name, so a picture named '###Logo' binds to
                    // the element with id 'Logo'.
                    string id = imageShape.XPathSelectElement("p:nvPicPr/p:cNvPr", namespaceManager).Attribute("name").Value.Replace("###", "");
                    string relId = imageShape.XPathSelectElement("p:blipFill/a:blip", namespaceManager).Attribute(XName.Get("embed", namespaceManager.LookupNamespace("r"))).Value;
                    // The relationship part is found by inserting _rels into the part name, e.g.
                    // '/ppt/slides/slide2.xml' becomes '/ppt/slides/_rels/slide2.xml.rels'. For a
                    // master the first replace changes nothing and that lookup yields null, so the
                    // second query uses the slideMasters path instead.
                    string imageRelTargetLocation = (flatDocument.XPathSelectElement(
                                $"//pkg:part[@pkg:name = '{slide.Attribute(XName.Get("name", namespaceManager.LookupNamespace("pkg"))).Value.Replace("/slides/", "/slides/_rels/")}.rels']"
                               + $"//rel:Relationship[@Id='{relId}']", namespaceManager)

                                               ?? flatDocument.XPathSelectElement(
                                                   $"//pkg:part[@pkg:name = '{slide.Attribute(XName.Get("name", namespaceManager.LookupNamespace("pkg"))).Value.Replace("/slideMasters/", "/slideMasters/_rels/")}.rels']"
                                                   + $"//rel:Relationship[@Id='{relId}']", namespaceManager))
                                                   .Attribute("Target").Value;

                    XElement imageXElement = flatDocument.XPathSelectElement("//Image[@id = '" + id + "']", namespaceManager);

                    if (imageXElement != null)
                    {
                        // The image part is the one whose name ends with the target minus its
                        // leading dots, e.g. '../media/image3.png' matches
                        // '/ppt/media/image3.png'. Its base64 content is replaced by the Image
                        // element's text.
                        flatDocument.XPathSelectElement(
                                $"//pkg:part[substring(@pkg:name, string-length(@pkg:name) - string-length('{imageRelTargetLocation.TrimStart('.')}') + 1) = '{imageRelTargetLocation.TrimStart('.')}']/pkg:binaryData",
                                namespaceManager).SetValue(imageXElement.Value);


                        // The new image is decoded only to read its pixel width and height.
                        Bitmap imagePlaceholder = new Bitmap(new MemoryStream(Convert.FromBase64String(imageXElement.Value)));
                        XElement extXElement = imageShape.XPathSelectElement("p:spPr/a:xfrm/a:ext", namespaceManager);
                        double height = Convert.ToDouble(extXElement.Attribute("cy").Value);
                        double adjustedWidth = 0;
                        // Example: a 400×200 pixel image in a shape 914400 EMU high gets cx = 400
                        // × 914400 / 200 = 1828800; a zero height leaves cx at 0.
                        if (Math.Abs(height - 0) > Epsilon) // If Height = 0 => Image isn't shown (Width == 0 ==> White Square) ...
                        {
                            adjustedWidth = (imagePlaceholder.Width * height / imagePlaceholder.Height);
                            // Keep aspect ratio! ...
                            // Obtaining the aspect ratio by dividing the width by the height and multiplying the result by the adjusted height ...
                        }
                        extXElement.SetAttributeValue("cx", (int)Math.Round(adjustedWidth, MidpointRounding.AwayFromZero));
                    }
                    else
                    {
                        // The shape keeps its old picture and binding carries on; only a warning
                        // is recorded.
                        string message = "ImageData not found for PowerPoint Binding '" + id + "'";
                        result.AddWarning(message, message);
                    }
                }

                // Shapes marked with '###' take their text from the first matching Text element,
                // else a DateTime, else a ComboBox. With none of these the shape is left as it is
                // and no warning is added.
                foreach (XElement textElement in slide.XPathSelectElements("//p:sp[starts-with(p:nvSpPr/p:cNvPr/@name, '###')]", namespaceManager))
                {
                    string id = textElement.XPathSelectElement("p:nvSpPr/p:cNvPr", namespaceManager).Attribute("name").Value.Replace("###", ""); 
                    
                    XElement textBlock = flatDocument.XPathSelectElement("//Text[@id = '" + id + "']", namespaceManager);
                    if (textBlock != null)
                    {
                        ReplaceTextInShape(textElement, textBlock.Value);
                    }
                    else
                    {
                        XElement dateBlock = flatDocument.XPathSelectElement("//DateTime[@id = '" + id + "']", namespaceManager);
                        if (dateBlock != null)
                        {
                            var formatAttribute = dateBlock.Attribute("format");

                            // With a non-blank format the value is parsed with DateTime.Parse and
                            // reformatted, and any exception from parsing or formatting falls back
                            // to the raw text. The continue skips the unformatted write below.
                            if (formatAttribute != null && !string.IsNullOrWhiteSpace(formatAttribute.Value))
                            {
                                try
                                {
                                    ReplaceTextInShape(textElement,
                                    DateTime.Parse(dateBlock.Value).ToString(formatAttribute.Value));

                                    continue;
                                }
                                catch (Exception)
                                {
                                    ReplaceTextInShape(textElement, dateBlock.Value);
                                    continue;
                                }
                            }

                            ReplaceTextInShape(textElement, dateBlock.Value);
                        }
                        else
                        {
                            XElement comboBlock = flatDocument.XPathSelectElement("//ComboBox[@id = '" + id + "']", namespaceManager);
                            if (comboBlock != null)
                            {
                                var attr = comboBlock.Attribute("selectedValue");
                                // The selectedValue attribute, when present, wins over the
                                // element's own text.
                                ReplaceTextInShape(textElement, attr != null ? attr.Value : comboBlock.Value);
                            }
                        }
                    }
                }
            }

            // The flat XML is rebuilt into a package stream, and its bytes become the result value
            // along with any warnings.
            stream = flatDocument.FlatToOpc();
            stream.Position = 0;

            return result.WithValue(stream.ToArray());
        }

        /// <summary>
        /// Writes the replacement into the first run of the shape's first paragraph and removes
        /// that paragraph's other runs, so the first run's formatting is kept. Runs are found by
        /// the local name 'r' among all descendants, and other paragraphs are not changed. A
        /// paragraph without runs is left untouched.
        /// </summary>
        public void ReplaceTextInShape(XElement shapeElement, string replacement)
        {
            XmlNamespaceManager namespaceManager = XmlHelper.CreateNamespaceManager();
            var textRunElements = shapeElement.XPathSelectElement("p:txBody/a:p", namespaceManager)
                .Descendants().Where(e => e.Name.LocalName == "r").ToList();
                

            var firstRunElement = textRunElements.FirstOrDefault();
            if (firstRunElement == null)
            {
                return;
            }

            // Set the new text ...
            firstRunElement.Descendants().First(e => e.Name.LocalName == "t").SetValue(replacement);

            // Remove the other run elements ...
            if (textRunElements.Count > 1)
            {
                for (int i = 1; i < textRunElements.Count; i++)
                {
                    textRunElements[i].Remove();
                }
            }
        }
    }

    public static class PowerPointDocumentExtensions
    {
        /// <summary>
        /// Loads each custom XML part in turn and returns the first whose root element is in the
        /// namespace ns, or null when none matches.
        /// </summary>
        public static CustomXmlPart FindCustomXmlPartByNamespace(this PresentationPart presentationPart, string ns)
        {
            return presentationPart.CustomXmlParts.FirstOrDefault<CustomXmlPart>(
                        t =>
                        {
                            XElement element = XDocument.Load(t.GetStream()).Root;
                            return element != null && element.Name.NamespaceName == ns;
                        }
                );
        }
    }

}
