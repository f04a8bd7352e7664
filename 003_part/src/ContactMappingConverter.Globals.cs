using System.Collections.Generic;
using System.Xml.XPath;
using System.Xml.Xsl.Runtime;

#pragma warning disable 1591

/// <summary>
/// Global variables, parameters and the templates that the other parts call but do not hold. They
/// follow Converter/ContactMappingConverter.xsl and the stylesheets it imports.
/// </summary>
public static partial class ContactMappingConverter {

    private static void InitializeGlobals(XmlQueryRuntime runtime) {
        Provider_ID(runtime);
        Provider_Name(runtime);
    }

    // Global: /*/ContactMapping/ContactElement
    private static IList<XPathNavigator> mapElements(XmlQueryRuntime runtime) {
        if (!runtime.IsGlobalComputed(0)) {
            XmlQueryNodeSequence elements = new XmlQueryNodeSequence();
            XPathNavigator document = runtime.ExternalContext.DefaultDataSource.Clone();
            document.MoveToRoot();
            if (document.MoveToFirstChild() && document.MoveToChild("ContactMapping", "") && document.MoveToChild("ContactElement", "")) {
                do {
                    if (document.LocalName == "ContactElement" && document.NamespaceURI.Length == 0) {
                        elements.AddClone(document);
                    }
                } while (document.MoveToNext(XPathNodeType.Element));
            }
            runtime.SetGlobalValue(0, elements);
        }
        return (IList<XPathNavigator>)runtime.GetGlobalValue(0);
    }

    private static XPathNavigator persPrefix(XmlQueryRuntime runtime) {
        return TextGlobal(runtime, 1, "Person");
    }

    private static XPathNavigator compPrefix(XmlQueryRuntime runtime) {
        return TextGlobal(runtime, 2, "Company");
    }

    private static XPathNavigator provPrefix(XmlQueryRuntime runtime) {
        return TextGlobal(runtime, 3, "Provider");
    }

    // Global: the document root.
    private static XPathNavigator model(XmlQueryRuntime runtime) {
        if (!runtime.IsGlobalComputed(4)) {
            XPathNavigator root = runtime.ExternalContext.DefaultDataSource.Clone();
            root.MoveToRoot();
            runtime.SetGlobalValue(4, root);
        }
        return (XPathNavigator)runtime.GetGlobalValue(4);
    }

    private static IList<XPathItem> Provider_ID(XmlQueryRuntime runtime) {
        return ParameterGlobal(runtime, 5, "Provider_ID");
    }

    private static IList<XPathItem> Provider_Name(XmlQueryRuntime runtime) {
        return ParameterGlobal(runtime, 6, "Provider_Name");
    }

    private static XPathNavigator newline(XmlQueryRuntime runtime) {
        return TextGlobal(runtime, 7, "\n");
    }

    private static XPathNavigator newline_intern(XmlQueryRuntime runtime) {
        return TextGlobal(runtime, 8, "\u00B6");
    }

    private static XPathNavigator newlinefix_intern(XmlQueryRuntime runtime) {
        return TextGlobal(runtime, 9, "\u00A4");
    }

    private static XPathNavigator tab(XmlQueryRuntime runtime) {
        return TextGlobal(runtime, 10, "\t");
    }

    private static XPathNavigator tab_intern(XmlQueryRuntime runtime) {
        return TextGlobal(runtime, 11, "\u21E5");
    }

    private static XPathNavigator orCondition(XmlQueryRuntime runtime) {
        return TextGlobal(runtime, 12, " or ");
    }

    private static XPathNavigator andCondition(XmlQueryRuntime runtime) {
        return TextGlobal(runtime, 13, " and ");
    }

    private static string addressprovider_defaultExtendentFieldsIDs(XmlQueryRuntime runtime) {
        return "|DetailsColumnMapping|IsWritable|";
    }

    private static XPathNavigator addressprovider_defaultExtendentFieldsPrefix(XmlQueryRuntime runtime) {
        return TextGlobal(runtime, 14, "");
    }

    private static XPathNavigator addressprovider_dynamicExtendentFieldsPrefix(XmlQueryRuntime runtime) {
        return TextGlobal(runtime, 15, "Dynamic.");
    }

    private static XPathNavigator TextGlobal(XmlQueryRuntime runtime, int index, string text) {
        if (!runtime.IsGlobalComputed(index)) {
            runtime.SetGlobalValue(index, runtime.TextRtfConstruction(text, "file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Stylesheet/GlobalFunctions.xsl"));
        }
        return (XPathNavigator)runtime.GetGlobalValue(index);
    }

    private static IList<XPathItem> ParameterGlobal(XmlQueryRuntime runtime, int index, string name) {
        if (!runtime.IsGlobalComputed(index)) {
            object value = runtime.ExternalContext.GetParameter(name, "");
            runtime.SetGlobalValue(index, XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue(value == null ? "" : value.ToString(), 1, runtime)));
        }
        return (IList<XPathItem>)runtime.GetGlobalValue(index);
    }

    /// <summary>
    /// The mapping elements whose id equals one of the given ids, in mapping order.
    /// </summary>
    private static XmlQueryNodeSequence MapElementsWithId(XmlQueryRuntime runtime, params string[] ids) {
        XmlQueryNodeSequence matches = new XmlQueryNodeSequence();
        IList<XPathNavigator> elements = mapElements(runtime);
        for (int index = 0; index < elements.Count; index++) {
            string id = elements[index].GetAttribute("id", "");
            if (System.Array.IndexOf(ids, id) >= 0) {
                matches.AddClone(elements[index]);
            }
        }
        return matches;
    }

    private static XPathNavigator MappedText(XmlQueryRuntime runtime, XmlQueryNodeSequence matches, XPathNavigator data) {
        XmlQueryOutput output;
        runtime.StartRtfConstruction("file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl", out output);
        l(runtime, matches, data, XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime)));
        return runtime.EndRtfConstruction(out output);
    }

    /// <summary>
    /// Writes the ContactList: one ContactItem per contact data node (the children of the root, or
    /// the elements named by the last step of ContactItemXPath).
    /// </summary>
    private static void ApplyRootTemplate(XmlQueryRuntime runtime, XPathNavigator current) {
        XmlQueryOutput output = runtime.Output;
        output.WriteStartElementLocalName("ContactList");
        af(runtime);
        XPathNavigator root = current.Clone();
        root.MoveToRoot();
        string itemName = root.Evaluate("normalize-space(/*/ContactMapping/ContactItemXPath)").ToString();
        if (itemName.Contains("/")) {
            itemName = itemName.Substring(itemName.LastIndexOf('/') + 1);
        }
        XPathNodeIterator items = root.Select(itemName.Length == 0 ? "/*/*[name() != 'ContactMapping']" : "//*[name() = '" + itemName.Replace("'", "") + "']");
        int position = 0;
        while (items.MoveNext()) {
            position++;
            XPathNavigator contact = items.Current.Clone();
            XPathNavigator type = MappedText(runtime, MapElementsWithId(runtime, "ContactType"), contact);
            XPathNavigator id = MappedText(runtime, MapElementsWithId(runtime, "ID", provPrefix(runtime).Value + "_ID"), contact);
            runtime.StartRtfConstruction("file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl", out output);
            aa(runtime, type);
            if (type.Value != "Person" && type.Value != "Private") {
                d(runtime, contact);
            }
            if (type.Value == "Person" || type.Value == "Private" || type.Value == "CompanyAndPerson") {
                mapPerson(runtime, contact);
            }
            g(runtime, contact);
            Execute0(runtime, contact);
            WriteContactOptions(runtime, contact, type);
            XPathNavigator contactItem = runtime.EndRtfConstruction(out output);
            z(runtime, runtime.TextRtfConstruction(id.Value.Length != 0 ? id.Value : position.ToString(), "file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl"), contactItem);
        }
        output.WriteEndElement();
    }

    /// <summary>
    /// The private address and communication of a person.
    /// </summary>
    private static void func_fullConversion(XmlQueryRuntime runtime, XPathNavigator data) {
        XPathNavigator typ = runtime.TextRtfConstruction("private", "file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
        e(runtime, data, typ);
        f(runtime, data, typ);
    }

    /// <summary>
    /// The rest of the Address element: plain City, post office box and country.
    /// </summary>
    private static void bg(XmlQueryRuntime runtime, bool writeUnprefixed, XPathNavigator prefix, XPathNavigator companyName, XPathNavigator typ, XPathNavigator address) {
        string p = prefix.Value;
        if (writeUnprefixed) {
            AddressField(runtime, "City", MapElementsWithId(runtime, "City"), "ZipCode", MapElementsWithId(runtime, "ZipCode"), address);
        }
        AddressField(runtime, "PostOfficeBox", writeUnprefixed ? MapElementsWithId(runtime, p + "_PostOfficeBox", "PostOfficeBox") : MapElementsWithId(runtime, p + "_PostOfficeBox"), null, null, address);
        AddressField(runtime, "PostOfficeBoxCity", writeUnprefixed ? MapElementsWithId(runtime, p + "_PostOfficeBoxCity", "PostOfficeBoxCity") : MapElementsWithId(runtime, p + "_PostOfficeBoxCity"),
            "ZipCode", writeUnprefixed ? MapElementsWithId(runtime, p + "_PostOfficeBoxZipCode", "PostOfficeBoxZipCode") : MapElementsWithId(runtime, p + "_PostOfficeBoxZipCode"), address);
        AddressField(runtime, "Country", writeUnprefixed ? MapElementsWithId(runtime, p + "_Country", "Country") : MapElementsWithId(runtime, p + "_Country"),
            "ShortCode", writeUnprefixed ? MapElementsWithId(runtime, p + "_CountryCode", "CountryCode") : MapElementsWithId(runtime, p + "_CountryCode"), address);
    }

    private static void AddressField(XmlQueryRuntime runtime, string name, XmlQueryNodeSequence matches, string attributeName, XmlQueryNodeSequence attributeMatches, XPathNavigator address) {
        XmlQueryItemSequence empty = XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        IList<XPathItem> attribute1name = attributeName == null ? (IList<XPathItem>)empty : XmlQueryNodeSequence.CreateOrReuse(null, runtime.TextRtfConstruction(attributeName, "file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl"));
        IList<XPathItem> attribute1xpath = attributeMatches == null ? (IList<XPathItem>)empty : attributeMatches;
        k(runtime, runtime.TextRtfConstruction(name, "file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl"), matches, empty, attribute1name, attribute1xpath, empty, "", "", "", address);
    }

    /// <summary>
    /// The value of one mapping element: a constant (in double quotes or isText="true") or the value
    /// at its path below data, functions applied; "date" values become ISO dates, "multiline" values
    /// keep their line breaks.
    /// </summary>
    private static void bb(XmlQueryRuntime runtime, XPathNavigator xpath, IList<XPathNavigator> data, IList<XPathItem> datatype, string xpathRestElements) {
        XmlQueryOutput output = runtime.Output;
        XPathNavigator xpathNorm = runtime.TextRtfConstruction(XsltFunctions.NormalizeSpace(xpath.Value), "file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl");
        runtime.StartRtfConstruction("file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl", out output);
        if (XsltFunctions.StartsWith(xpathNorm.Value, "\"")) {
            query_constantxpath(runtime, xpathNorm, xpathNorm, xpathRestElements, datatype, data, xpath);
        }
        else if (xpath.GetAttribute("isText", "") == "true") {
            ag(runtime, XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue(xpath.Value, 1, runtime)), xpath, "");
        }
        else {
            string raw = SelectPathValue(data, xpathNorm.Value);
            ag(runtime, XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue(raw, 1, runtime)), xpath, "");
        }
        XPathNavigator value = runtime.EndRtfConstruction(out output);
        string type = XsltConvert.ToString(datatype);
        if (type == "date") {
            o(runtime, value);
        }
        else if (type == "multiline") {
            runtime.StartRtfConstruction("file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl", out output);
            ad(runtime, value.Value);
            XPathNavigator marked = runtime.EndRtfConstruction(out output);
            y(runtime, XmlQueryNodeSequence.CreateOrReuse(null, marked), XmlQueryNodeSequence.CreateOrReuse(null, newline_intern(runtime)), XmlQueryNodeSequence.CreateOrReuse(null, newline(runtime)));
        }
        else {
            output.WriteString(value.Value);
        }
    }

    /// <summary>
    /// The value of a path below nodes: steps by element name, "@name" for attributes, "." and "..".
    /// </summary>
    private static string SelectPathValue(IList<XPathNavigator> nodes, string path) {
        List<XPathNavigator> current = new List<XPathNavigator>(nodes);
        foreach (string part in path.Split('/')) {
            string step = part.Trim();
            List<XPathNavigator> next = new List<XPathNavigator>();
            foreach (XPathNavigator node in current) {
                XPathNavigator navigator = node.Clone();
                if (step == ".") {
                    next.Add(navigator);
                }
                else if (step == "..") {
                    if (navigator.MoveToParent()) {
                        next.Add(navigator);
                    }
                }
                else if (step.StartsWith("@")) {
                    if (navigator.MoveToAttribute(step.Substring(1), "")) {
                        next.Add(navigator);
                    }
                }
                else if (navigator.MoveToFirstChild()) {
                    do {
                        if (navigator.NodeType == XPathNodeType.Element && navigator.Name == step) {
                            next.Add(navigator.Clone());
                        }
                    } while (navigator.MoveToNext());
                }
            }
            current = next;
        }
        return current.Count == 0 ? "" : current[0].Value;
    }

    /// <summary>
    /// One comparison: "left = right", "left != right" or a single operand that must not be empty.
    /// Operands in quotes are literals, others paths below data or data model node ids.
    /// </summary>
    private static void query_addcondition_partial(XmlQueryRuntime runtime, XPathNavigator lineprefix, IList<XPathNavigator> conditionsElement, IList<XPathNavigator> condition, string relativUrl, XPathNavigator model, XPathNavigator data, IList<XPathItem> datatype) {
        XmlQueryOutput output = runtime.Output;
        string test = XsltFunctions.NormalizeSpace(condition.Count == 0 ? "" : condition[0].Value);
        string op = test.Contains("!=") ? "!=" : (test.Contains("=") ? "=" : "");
        if (op.Length == 0) {
            output.WriteString(XsltFunctions.NormalizeSpace(ConditionOperand(test, relativUrl, model, data)).Length != 0 ? "true" : "false");
            return;
        }
        string left = ConditionOperand(XsltFunctions.NormalizeSpace(XsltFunctions.SubstringBefore(test, op)), relativUrl, model, data);
        string right = ConditionOperand(XsltFunctions.NormalizeSpace(XsltFunctions.SubstringAfter(test, op)), relativUrl, model, data);
        output.WriteString((op == "=") == (left == right) ? "true" : "false");
    }

    private static string ConditionOperand(string operand, string relativUrl, XPathNavigator model, XPathNavigator data) {
        if (operand.StartsWith("'") || operand.StartsWith("\"")) {
            return XsltFunctions.Translate(operand, "'\"", "");
        }
        if (data != null) {
            return SelectPathValue(new XPathNavigator[] { data }, operand);
        }
        string url = relativUrl.Length != 0 && operand.StartsWith("Contact.Recipient.Selected.") ? relativUrl + operand.Substring("Contact.Recipient.Selected.".Length) : operand;
        XPathNodeIterator nodes = model.Select("//DataModel//*[@id = '" + url.Replace("'", "") + "']");
        return nodes.MoveNext() ? nodes.Current.Value : "";
    }

    /// <summary>
    /// Copies the items: nodes as they are, atomic values as text.
    /// </summary>
    private static void __root(XmlQueryRuntime runtime, IList<XPathItem> content) {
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
