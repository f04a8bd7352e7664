using System.Collections.Generic;
using System.Xml.XPath;
using System.Xml.Xsl.Runtime;

#pragma warning disable 1591

/// <summary>
/// Global variables, parameters and the templates that the other parts call but do not hold. They
/// follow Converter/ScriptToCustomDataPart.xsl and the stylesheets it imports.
/// </summary>
public static partial class ScriptToCustomDataPart {

    private static void ca(XmlQueryRuntime runtime, XPathNavigator current) {
        b(runtime, current);
    }

    private static void cb(XmlQueryRuntime runtime) {
        lcid_norm(runtime);
        designmodus(runtime);
    }

    private static XPathNavigator newline(XmlQueryRuntime runtime) { return TextGlobal(runtime, 0, "\n"); }
    private static XPathNavigator newline_intern(XmlQueryRuntime runtime) { return TextGlobal(runtime, 1, "\u00B6"); }
    private static XPathNavigator newlinefix_intern(XmlQueryRuntime runtime) { return TextGlobal(runtime, 2, "\u00A4"); }
    private static XPathNavigator tab(XmlQueryRuntime runtime) { return TextGlobal(runtime, 3, "\t"); }
    private static XPathNavigator tab_intern(XmlQueryRuntime runtime) { return TextGlobal(runtime, 4, "\u21E5"); }
    private static XPathNavigator space(XmlQueryRuntime runtime) { return TextGlobal(runtime, 5, " "); }
    private static XPathNavigator orCondition(XmlQueryRuntime runtime) { return TextGlobal(runtime, 6, " or "); }
    private static XPathNavigator andCondition(XmlQueryRuntime runtime) { return TextGlobal(runtime, 7, " and "); }
    private static XPathNavigator custompart_textElementTyp(XmlQueryRuntime runtime) { return TextGlobal(runtime, 8, "text"); }
    private static XPathNavigator custompart_labelElementTyp(XmlQueryRuntime runtime) { return TextGlobal(runtime, 9, "label"); }
    private static XPathNavigator custompart_ckbElementTyp(XmlQueryRuntime runtime) { return TextGlobal(runtime, 10, "checkbox"); }
    private static XPathNavigator custompart_imageElementTyp(XmlQueryRuntime runtime) { return TextGlobal(runtime, 11, "image"); }
    private static XPathNavigator custompart_timeElementTyp(XmlQueryRuntime runtime) { return TextGlobal(runtime, 12, "time"); }
    private static XPathNavigator custompart_cbbElementTyp(XmlQueryRuntime runtime) { return TextGlobal(runtime, 13, "combobox"); }
    private static XPathNavigator custompart_bookmarkElementTyp(XmlQueryRuntime runtime) { return TextGlobal(runtime, 14, "bookmark"); }
    private static XPathNavigator custompart_xpathElementTyp(XmlQueryRuntime runtime) { return TextGlobal(runtime, 15, "xpath"); }
    private static XPathNavigator custompart_textElementEmpty(XmlQueryRuntime runtime) { return TextGlobal(runtime, 16, "\u00A0"); }
    private static XPathNavigator custompart_emptyImage(XmlQueryRuntime runtime) { return TextGlobal(runtime, 17, "R0lGODlhAQABAIAAAAAAAP///yH5BAEAAAAALAAAAAABAAEAAAIBRAA7"); }
    private static XPathNavigator custompart_defaultImage(XmlQueryRuntime runtime) { return TextGlobal(runtime, 18, "R0lGODlhAQABAIAAAMzMzP///ywAAAAAAQABAAACAkQBADs="); }
    private static XPathNavigator custompart_comboBoxSeparator_intern(XmlQueryRuntime runtime) { return TextGlobal(runtime, 19, "\u00A6"); }
    private static XPathNavigator custompart_contentSectionNameParameter(XmlQueryRuntime runtime) { return TextGlobal(runtime, 20, "Scripting"); }

    // Global: normalize-space($LCID)
    private static XPathNavigator lcid_norm(XmlQueryRuntime runtime) {
        return TextGlobal(runtime, 21, XsltFunctions.NormalizeSpace(Parameter(runtime, "LCID")));
    }

    // Global: $Cmd = 'Design'
    private static bool designmodus(XmlQueryRuntime runtime) {
        if (!runtime.IsGlobalComputed(22)) {
            runtime.SetGlobalValue(22, Parameter(runtime, "Cmd") == "Design");
        }
        return (bool)runtime.GetGlobalValue(22);
    }

    private static string Parameter(XmlQueryRuntime runtime, string name) {
        object value = runtime.ExternalContext.GetParameter(name, "");
        return value == null ? "" : value.ToString();
    }

    private static XPathNavigator TextGlobal(XmlQueryRuntime runtime, int index, string text) {
        if (!runtime.IsGlobalComputed(index)) {
            runtime.SetGlobalValue(index, runtime.TextRtfConstruction(text, "file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/GlobalFunctions.xsl"));
        }
        return (XPathNavigator)runtime.GetGlobalValue(index);
    }

    private static XmlQueryNodeSequence Attribute(XPathNavigator element, string name) {
        XmlQueryNodeSequence attribute = new XmlQueryNodeSequence();
        XPathNavigator navigator = element.Clone();
        if (navigator.MoveToAttribute(name, "")) {
            attribute.AddClone(navigator);
        }
        return attribute;
    }

    /// <summary>
    /// True when the element's "when" condition holds and its "whenNot" condition does not.
    /// </summary>
    private static bool ConditionsHold(XmlQueryRuntime runtime, XPathNavigator context, XPathNavigator element, IList<XPathItem> relativUrl) {
        XmlQueryOutput output;
        runtime.StartRtfConstruction("file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Converter/ScriptToCustomDataPart.xsl", out output);
        evaluateConditions(runtime, context, Attribute(element, "when"), relativUrl, "", "", "");
        XPathNavigator whenResult = runtime.EndRtfConstruction(out output);
        runtime.StartRtfConstruction("file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Converter/ScriptToCustomDataPart.xsl", out output);
        evaluateConditionsIfNotEmpty(runtime, context, Attribute(element, "whenNot"), relativUrl, "", "", "");
        XPathNavigator whenNotResult = runtime.EndRtfConstruction(out output);
        return whenResult.Value == "true" && whenNotResult.Value != "true";
    }

    /// <summary>
    /// Version 2: the content that follows a line, Conditions included when they hold.
    /// </summary>
    private static void e(XmlQueryRuntime runtime, XPathNavigator context, XPathNavigator line, IList<XPathItem> relativUrl) {
        XPathNavigator sibling = line.Clone();
        while (sibling.MoveToNext(XPathNodeType.Element)) {
            if (QualifiedName(sibling) == "Line") {
                h(runtime, sibling.Clone(), relativUrl);
            }
            else if (QualifiedName(sibling) == "Condition" && ConditionsHold(runtime, sibling, sibling, relativUrl)) {
                d(runtime, sibling.Clone(), relativUrl);
            }
        }
    }

    /// <summary>
    /// A line ends with a line break when non-blank content follows it; in version 2 the last line of
    /// a Condition also looks at the content after the Condition.
    /// </summary>
    private static void bz(XmlQueryRuntime runtime, XPathNavigator line, XPathNavigator lineBody, XPathNavigator version, XPathNavigator lineContent, IList<XPathItem> relativUrl, XPathNavigator rootTag) {
        XmlQueryOutput output = runtime.Output;
        if (XsltFunctions.NormalizeSpace(lineBody.Value).Length != 0) {
            output.WriteString(newline_intern(runtime).Value);
        }
        else if (version.Value == "2" && QualifiedName(rootTag) == "Condition") {
            runtime.StartRtfConstruction("file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Converter/ScriptToCustomDataPart.xsl", out output);
            e(runtime, rootTag, rootTag, relativUrl);
            XPathNavigator following = runtime.EndRtfConstruction(out output);
            XPathNavigator parent = rootTag.Clone();
            parent.MoveToParent();
            bz(runtime, rootTag, following, version, lineContent, relativUrl, parent);
        }
    }

    /// <summary>
    /// The elements of a line after position pos, only to test whether anything follows.
    /// </summary>
    private static void l(XmlQueryRuntime runtime, IList<XPathNavigator> line, IList<XPathItem> pos, IList<XPathItem> relativUrl) {
        if (line.Count == 0) {
            return;
        }
        double start = XsltConvert.ToDouble(pos);
        XmlQueryNodeSequence children = new XmlQueryNodeSequence();
        XPathNavigator child = line[0].Clone();
        if (child.MoveToFirstChild()) {
            do {
                if (child.NodeType == XPathNodeType.Element) {
                    children.AddClone(child);
                }
            } while (child.MoveToNext());
        }
        for (int index = 0; index < children.Count; index++) {
            if (index + 1 > start) {
                XPathNavigator element = children[index];
                if (QualifiedName(element) == "Element") {
                    i(runtime, element, element, line[0], index + 1, children.Count, relativUrl);
                }
                m(runtime, element, element, relativUrl);
                q(runtime, element, element, relativUrl, XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime)));
                u(runtime, element, element, relativUrl);
                f(runtime, element, element);
                n(runtime, element, element, line[0], index + 1, children.Count, relativUrl);
                s(runtime, element, element, relativUrl);
            }
        }
    }

    /// <summary>
    /// A Text element: its text, chosen by language.
    /// </summary>
    private static void m(XmlQueryRuntime runtime, XPathNavigator context, XPathNavigator element, IList<XPathItem> relativUrl) {
        if (QualifiedName(element) == "Text") {
            t(runtime, element);
        }
    }

    /// <summary>
    /// A Link element is written like an Element, as an anchor.
    /// </summary>
    private static void n(XmlQueryRuntime runtime, XPathNavigator context, XPathNavigator element, XPathNavigator line, double pos, double last, IList<XPathItem> relativUrl) {
        if (QualifiedName(element) == "Link") {
            i(runtime, context, element, line, pos, last, relativUrl);
        }
    }

    /// <summary>
    /// The text written for an Element (its value) or a Link (an anchor around it).
    /// </summary>
    private static void k(XmlQueryRuntime runtime, XPathNavigator context, IList<XPathNavigator> url, XPathNavigator element, IList<XPathItem> relativUrl) {
        XmlQueryOutput output;
        runtime.StartRtfConstruction("file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Converter/ScriptToCustomDataPart.xsl", out output);
        runtime.StartRtfConstruction("file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Converter/ScriptToCustomDataPart.xsl", out output);
        aw(runtime, Attribute(element, "indent"), XmlQueryNodeSequence.CreateOrReuse(null, tab(runtime)), XmlQueryNodeSequence.CreateOrReuse(null, tab_intern(runtime)));
        XPathNavigator indent = runtime.EndRtfConstruction(out output);
        bo(runtime, context, url, indent, XmlQueryNodeSequence.CreateOrReuse(null, element), XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime)), XmlQueryNodeSequence.CreateOrReuse(null, lcid_norm(runtime)));
        XPathNavigator value = runtime.EndRtfConstruction(out output);
        if (QualifiedName(element) == "Link") {
            XmlQueryNodeSequence text = Attribute(element, "text");
            o(runtime, Attribute(element, "type"), value, text.Count != 0 ? text[0] : value, Attribute(element, "imageName"), Attribute(element, "imageURL"), Attribute(element, "imageWidth"), Attribute(element, "imageHeight"),
                Attribute(element, "bindingImage"), Attribute(element, "imageSize"), Attribute(element, "imageDataBase64"), Attribute(element, "imageAltText"), Attribute(element, "style"), Attribute(element, "styleName"));
        }
        else {
            output.WriteString(value.Value);
        }
    }

    /// <summary>
    /// The value of the data model node with id url, functions applied, one line per line break with
    /// indent in front. A quoted url is a constant.
    /// </summary>
    private static void bo(XmlQueryRuntime runtime, XPathNavigator context, IList<XPathNavigator> url, XPathNavigator indent, IList<XPathNavigator> element, IList<XPathItem> datatype, IList<XPathItem> lcid) {
        XmlQueryOutput output;
        XPathNavigator urlNorm = runtime.TextRtfConstruction(XsltFunctions.NormalizeSpace(url.Count == 0 ? "" : url[0].Value), "file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Converter/ScriptToCustomDataPart.xsl");
        if (XsltFunctions.StartsWith(urlNorm.Value, "\"")) {
            printQuotedXPath(runtime, urlNorm, urlNorm, "", XsltConvert.ToString(datatype), XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime)), element[0]);
            return;
        }
        runtime.StartRtfConstruction("file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Converter/ScriptToCustomDataPart.xsl", out output);
        ao(runtime, XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue(DataModelValue(context, urlNorm.Value), 1, runtime)),
            runtime.TextRtfConstruction("false", "file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Converter/ScriptToCustomDataPart.xsl"),
            XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime)));
        XPathNavigator converted = runtime.EndRtfConstruction(out output);
        runtime.StartRtfConstruction("file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Converter/ScriptToCustomDataPart.xsl", out output);
        ax(runtime, XmlQueryNodeSequence.CreateOrReuse(null, converted), element[0], lcid);
        XPathNavigator functioned = runtime.EndRtfConstruction(out output);
        printWithLineBreak(runtime, XmlQueryNodeSequence.CreateOrReuse(null, functioned), indent);
    }

    private static string DataModelValue(XPathNavigator context, string id) {
        XPathNodeIterator nodes = context.Select("//DataModel//*[@id = '" + id.Replace("'", "") + "']");
        return nodes.MoveNext() ? nodes.Current.Value : "";
    }

    /// <summary>
    /// The image of a link, from a URL or inline base64 data.
    /// </summary>
    private static void bw(XmlQueryRuntime runtime, XPathNavigator link, IList<XPathNavigator> styleName, IList<XPathNavigator> style, IList<XPathNavigator> imageAltText, IList<XPathNavigator> imageDataBase64, IList<XPathNavigator> imageSize, IList<XPathNavigator> bindingImage, IList<XPathNavigator> imageHeight, IList<XPathNavigator> imageWidth, IList<XPathNavigator> imageURL, IList<XPathNavigator> imageName, XPathNavigator text, XPathNavigator uri, IList<XPathNavigator> type) {
        XmlQueryOutput output = runtime.Output;
        if (!HasNonEmptyValue(imageURL) && !HasNonEmptyValue(imageDataBase64)) {
            return;
        }
        output.WriteStartElementLocalName("img");
        output.WriteStartAttributeUnchecked("src");
        output.WriteStringUnchecked(HasNonEmptyValue(imageDataBase64) ? "data:image/png;base64," + imageDataBase64[0].Value : imageURL[0].Value);
        output.WriteEndAttributeUnchecked();
        if (HasNonEmptyValue(imageWidth)) {
            output.WriteStartAttributeUnchecked("width");
            output.WriteStringUnchecked(imageWidth[0].Value);
            output.WriteEndAttributeUnchecked();
        }
        if (HasNonEmptyValue(imageHeight)) {
            output.WriteStartAttributeUnchecked("height");
            output.WriteStringUnchecked(imageHeight[0].Value);
            output.WriteEndAttributeUnchecked();
        }
        if (HasNonEmptyValue(imageAltText)) {
            output.WriteStartAttributeUnchecked("alt");
            output.WriteStringUnchecked(imageAltText[0].Value);
            output.WriteEndAttributeUnchecked();
        }
        output.WriteEndElement();
    }

    /// <summary>
    /// "true" when a later image of the same node will be shown, else "false".
    /// </summary>
    private static void r(XmlQueryRuntime runtime, XPathNavigator imageElement, IList<XPathItem> relativUrl) {
        XmlQueryOutput output = runtime.Output;
        XPathNavigator node = imageElement.Clone();
        while (node.MoveToParent() && QualifiedName(node) != "CustomDataNode") {
        }
        bool shown = false;
        XPathNodeIterator images = imageElement.Select("following::Image");
        while (!shown && images.MoveNext()) {
            XPathNavigator imageNode = images.Current.Clone();
            while (imageNode.MoveToParent() && QualifiedName(imageNode) != "CustomDataNode") {
            }
            if (imageNode.IsSamePosition(node) && ConditionsHold(runtime, images.Current, images.Current, relativUrl)) {
                string id = XsltFunctions.NormalizeSpace(images.Current.GetAttribute("id", ""));
                XPathNodeIterator modelImages = images.Current.Select("//Image[@id = '" + id.Replace("'", "") + "'][ancestor::DataModel]");
                bool found = false, empty = false;
                while (modelImages.MoveNext()) {
                    found = true;
                    empty |= modelImages.Current.Value == custompart_emptyImage(runtime).Value;
                }
                shown = found && !empty;
            }
        }
        output.WriteString(shown ? "true" : "false");
    }

    /// <summary>
    /// One comparison: "left = right", "left != right" or a single operand that must not be empty.
    /// Operands in quotes are literals, others data model node ids (relative to relativUrl in lists).
    /// </summary>
    private static void evaluateSingleCondition(XmlQueryRuntime runtime, XPathNavigator context, IList<XPathNavigator> conditionsElement, IList<XPathNavigator> condition, IList<XPathItem> relativUrl, string model, string data, string datatype) {
        XmlQueryOutput output = runtime.Output;
        string test = XsltFunctions.NormalizeSpace(condition.Count == 0 ? "" : condition[0].Value);
        string op = test.Contains("!=") ? "!=" : (test.Contains("=") ? "=" : "");
        if (op.Length == 0) {
            output.WriteString(XsltFunctions.NormalizeSpace(ConditionOperand(context, test, XsltConvert.ToString(relativUrl))).Length != 0 ? "true" : "false");
            return;
        }
        string left = ConditionOperand(context, XsltFunctions.NormalizeSpace(XsltFunctions.SubstringBefore(test, op)), XsltConvert.ToString(relativUrl));
        string right = ConditionOperand(context, XsltFunctions.NormalizeSpace(XsltFunctions.SubstringAfter(test, op)), XsltConvert.ToString(relativUrl));
        output.WriteString((op == "=") == (left == right) ? "true" : "false");
    }

    private static string ConditionOperand(XPathNavigator context, string operand, string relativUrl) {
        if (operand.StartsWith("'") || operand.StartsWith("\"")) {
            return XsltFunctions.Translate(operand, "'\"", "");
        }
        return DataModelValue(context, relativUrl.Length != 0 && operand.StartsWith("Contact.Recipient.Selected.") ? relativUrl + operand.Substring("Contact.Recipient.Selected.".Length) : operand);
    }

    /// <summary>
    /// Copies the items: nodes as they are, atomic values as text.
    /// </summary>
    private static void copyOf(XmlQueryRuntime runtime, IList<XPathItem> content) {
        XmlQueryOutput output = runtime.Output;
        for (int index = 0; index < content.Count; index++) {
            if (content[index].IsNode) {
                output.XsltCopyOf((XPathNavigator)content[index]);
            }
            else {
                output.WriteString(XsltConvert.ToString(content[index]));
            }
        }
    }
}

#pragma warning restore 1591
