/*
 * Turns Word content controls that are bound to XML data into a repeating XSLT block. LoopFor
 * replaces each control's data binding with an xsl:value-of that reads the same path, made
 * relative. It then wraps the body's child elements in an xsl:for-each over xpath, inside a new
 * w:sdtContent element.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace JalneTro.AddIn.Shared.ExtendedBinding
{
    public static class ExtendedBindingXmlWrapper
    {
        public static XElement LoopFor(string xpath, XElement body, XmlNamespaceManager nsManager)
        {
            // Edits a reparsed copy, so the caller's element is left untouched; only the copy's
            // children are emitted, not the body element itself.
            XDocument tempDoc = XDocument.Parse(body.ToString());
            StringBuilder sb = new StringBuilder();

            sb.Append("<w:sdtContent xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><xsl:for-each xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\" select=\"" + xpath + "\">");

            foreach (XElement e in tempDoc.Root.Elements())
            {
                IEnumerable<XElement> contentControls = e.XPathSelectElements("./w:sdt", nsManager);
                // A child that is itself a w:sdt is handled as the control; any other child
                // contributes its direct w:sdt children.
                if (e.Name.LocalName == "sdt")
                {
                    contentControls = e.XPathSelectElements(".", nsManager);
                }

                foreach (XElement contentControl in contentControls)
                {
                    XElement dataBinding = contentControl.XPathSelectElement("./w:sdtPr/w:dataBinding", nsManager);
                    // Each "//" becomes "./", so a binding on "//item" is read relative to the
                    // current for-each node.
                    string attXPath = dataBinding.Attribute(XName.Get("xpath", nsManager.LookupNamespace("w"))).Value.Replace("//", "./");
                    dataBinding.Remove();

                    XElement contentElement = contentControl.XPathSelectElement("./w:sdtContent//w:t", nsManager);
                    contentElement.Value = "";

                    XElement xsl = XElement.Parse("<xsl:value-of xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\" select=\"" + attXPath + "\" />");
                    contentElement.Add(xsl);
                }

                sb.Append(e);
            }

            sb.Append("</xsl:for-each></w:sdtContent>");
            return XElement.Parse(sb.ToString());
        }
    }
}
