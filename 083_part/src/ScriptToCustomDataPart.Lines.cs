using System.Xml;
using System.Xml.Schema;
using System.Xml.Xsl;
using System.Xml.Xsl.Runtime;
using System.Xml.XPath;
using System;
using System.Collections;
using System.Collections.Generic;
using System.CodeDom.Compiler;


public static partial class ScriptToCustomDataPart {
    
    private static void g(XmlQueryRuntime runtime, XPathNavigator list, XPathNavigator element, double position, double last) {
        XPathNavigator elementNav = null, listNav = null;
        XmlQueryNodeSequence recipientSeq = null, attributeSeq = null, tabSeq = null, tabInternSeq = null;
        ElementContentIterator contentIterator = default(ElementContentIterator);
        XmlQueryOutput output = runtime.Output;
        elementNav = SyncToNavigator(elementNav, element);
        if (XsltFunctions.Contains(elementNav.MoveToAttribute(runtime.GetAtomizedName(2), runtime.GetAtomizedName(1)) ? elementNav.Value : "", "Contact.Recipient.Selected.")) {
            elementNav = SyncToNavigator(elementNav, element);
            if (!XsltFunctions.Contains(elementNav.MoveToAttribute(runtime.GetAtomizedName(2), runtime.GetAtomizedName(1)) ? elementNav.Value : "", "Contact.Recipient.Selected.")) {
                return;
            }
            listNav = SyncToNavigator(listNav, list);
            if (listNav.MoveToAttribute(runtime.GetAtomizedName(18), runtime.GetAtomizedName(1))) {
                listNav = SyncToNavigator(listNav, list);
                if (!listNav.MoveToAttribute(runtime.GetAtomizedName(18), runtime.GetAtomizedName(1)) || string.Equals(listNav.Value, "false")) {
                    return;
                }
            }
        }
        runtime.StartRtfConstruction("file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Converter/ScriptToCustomDataPart.xsl", out output);
        elementNav = SyncToNavigator(elementNav, element);
        string recipientPrefix;
        if (XsltFunctions.Contains(elementNav.MoveToAttribute(runtime.GetAtomizedName(2), runtime.GetAtomizedName(1)) ? elementNav.Value : "", "Contact.Recipient.Selected.")) {
            recipientPrefix = "Contact.Recipient.Selected.";
        } else {
            elementNav = SyncToNavigator(elementNav, element);
            recipientPrefix = string.Concat("Contact.Recipient.", XsltFunctions.SubstringBefore(XsltFunctions.SubstringAfter(elementNav.MoveToAttribute(runtime.GetAtomizedName(2), runtime.GetAtomizedName(1)) ? elementNav.Value : "", "Contact.Recipient."), "."), ".");
        }
        recipientSeq = XmlQueryNodeSequence.CreateOrReuse(recipientSeq, runtime.TextRtfConstruction(recipientPrefix, "file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Converter/ScriptToCustomDataPart.xsl"));
        d(runtime, list, recipientSeq);
        XPathNavigator text = runtime.EndRtfConstruction(out output);
        if (position > 1d && !string.Equals(text.Value, "")) {
            listNav = SyncToNavigator(listNav, list);
            if (listNav.MoveToAttribute(runtime.GetAtomizedName(19), runtime.GetAtomizedName(1))) {
                attributeSeq = XmlQueryNodeSequence.CreateOrReuse(attributeSeq);
                listNav = SyncToNavigator(listNav, list);
                if (listNav.MoveToAttribute(runtime.GetAtomizedName(19), runtime.GetAtomizedName(1))) {
                    attributeSeq.AddClone(listNav);
                }
                tabSeq = XmlQueryNodeSequence.CreateOrReuse(tabSeq, tab(runtime));
                tabInternSeq = XmlQueryNodeSequence.CreateOrReuse(tabInternSeq, tab_intern(runtime));
                aw(runtime, attributeSeq, tabSeq, tabInternSeq);
            }
        }
        output.WriteString(text.Value);
        if (position != last) {
            contentIterator.Create(list, runtime.GetAtomizedName(13), runtime.GetAtomizedName(1));
            if (contentIterator.MoveNext()) {
                output.WriteString(newline(runtime).Value);
            }
        }
    }
    
    private static void h(XmlQueryRuntime runtime, XPathNavigator line, IList<XPathItem> relativUrl) {
        XmlQueryNodeSequence children = null;
        children = XmlQueryNodeSequence.CreateOrReuse(children);
        NodeKindContentIterator childIterator = default(NodeKindContentIterator);
        childIterator.Create(line, XPathNodeType.Element);
        while (childIterator.MoveNext()) {
            children.AddClone(childIterator.Current);
        }
        double last = XsltConvert.ToDouble(children.Count);
        int position = 0;
        XmlQueryItemSequence emptyString = null;
        for (int index = 0; index < children.Count; index++) {
            XPathNavigator child = children[index];
            position++;
            string prefix = child.Prefix;
            string localName = child.LocalName;
            if (string.Equals(prefix.Length != 0 ? string.Concat(prefix, ":", localName) : localName, "Element")) {
                i(runtime, child, child, line, XsltConvert.ToDouble(position), last, relativUrl);
            }
            m(runtime, child, child, relativUrl);
            emptyString = XmlQueryItemSequence.CreateOrReuse(emptyString, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
            q(runtime, child, child, relativUrl, emptyString);
            u(runtime, child, child, relativUrl);
            f(runtime, child, child);
            n(runtime, child, child, line, XsltConvert.ToDouble(position), last, relativUrl);
            s(runtime, child, child, relativUrl);
        }
    }
    
    private static void i(XmlQueryRuntime runtime, XPathNavigator context, XPathNavigator element, XPathNavigator line, double pos, double last, IList<XPathItem> relativUrl) {
        XmlQueryItemSequence emptyString = null, emptyItem = null, positionSeq = null;
        XPathNavigator elementNav = null;
        XmlQueryNodeSequence urlSeq = null, indentSeq = null, tabSeq = null, tabInternSeq = null;
        XmlQueryNodeSequence elementSeq = null, lcidSeq = null, linkSeq = null, lineSeq = null;
        XmlQueryNodeSequence ancestorSeq = null, conditionSeq = null, numberSeq = null;
        AncestorIterator ancestorIterator = default(AncestorIterator);
        XmlQueryOutput output = runtime.Output;
        string elementPrefix = element.Prefix;
        string elementLocalName = element.LocalName;
        string elementName = elementPrefix.Length != 0 ? string.Concat(elementPrefix, ":", elementLocalName) : elementLocalName;
        if (!string.Equals(elementName, "Element") && !string.Equals(elementName, "Link")) {
            return;
        }
        bool useRelativeUrl = false;
        if (XsltConvert.ToBoolean(relativUrl)) {
            emptyString = XmlQueryItemSequence.CreateOrReuse(emptyString, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
            useRelativeUrl = runtime.XsltFunctions.EqualityOperator(1d, relativUrl, emptyString);
        }
        string url;
        elementNav = SyncToNavigator(elementNav, element);
        string fieldName = elementNav.MoveToAttribute(runtime.GetAtomizedName(2), runtime.GetAtomizedName(1)) ? elementNav.Value : "";
        if (useRelativeUrl) {
            if (XsltFunctions.StartsWith(fieldName, "Contact.Recipient.Selected.")) {
                url = string.Concat(XsltConvert.ToString(relativUrl), XsltFunctions.SubstringAfter(fieldName, "Contact.Recipient.Selected."));
            } else {
                url = string.Concat(XsltConvert.ToString(relativUrl), fieldName);
            }
        } else {
            url = fieldName;
        }
        XPathNavigator urlText = runtime.TextRtfConstruction(url, "file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Converter/ScriptToCustomDataPart.xsl");
        runtime.StartRtfConstruction("file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Converter/ScriptToCustomDataPart.xsl", out output);
        urlSeq = XmlQueryNodeSequence.CreateOrReuse(urlSeq, urlText);
        runtime.StartRtfConstruction("file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Converter/ScriptToCustomDataPart.xsl", out output);
        indentSeq = XmlQueryNodeSequence.CreateOrReuse(indentSeq);
        elementNav = SyncToNavigator(elementNav, element);
        if (elementNav.MoveToAttribute(runtime.GetAtomizedName(20), runtime.GetAtomizedName(1))) {
            indentSeq.AddClone(elementNav);
        }
        tabSeq = XmlQueryNodeSequence.CreateOrReuse(tabSeq, tab(runtime));
        tabInternSeq = XmlQueryNodeSequence.CreateOrReuse(tabInternSeq, tab_intern(runtime));
        aw(runtime, indentSeq, tabSeq, tabInternSeq);
        XPathNavigator indent = runtime.EndRtfConstruction(out output);
        elementSeq = XmlQueryNodeSequence.CreateOrReuse(elementSeq, element);
        emptyItem = XmlQueryItemSequence.CreateOrReuse(emptyItem, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        lcidSeq = XmlQueryNodeSequence.CreateOrReuse(lcidSeq, lcid_norm(runtime));
        bo(runtime, context, urlSeq, indent, elementSeq, emptyItem, lcidSeq);
        XPathNavigator content = runtime.EndRtfConstruction(out output);
        runtime.StartRtfConstruction("file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Converter/ScriptToCustomDataPart.xsl", out output);
        linkSeq = XmlQueryNodeSequence.CreateOrReuse(linkSeq, urlText);
        k(runtime, context, linkSeq, element, relativUrl);
        XPathNavigator linkText = runtime.EndRtfConstruction(out output);
        if (!string.Equals(XsltFunctions.NormalizeSpace(linkText.Value), "") && !string.Equals(custompart_textElementEmpty(runtime).Value, XsltFunctions.NormalizeSpace(linkText.Value)) && !string.Equals(space(runtime).Value, XsltFunctions.NormalizeSpace(linkText.Value))) {
            elementNav = SyncToNavigator(elementNav, element);
            if (elementNav.MoveToAttribute(runtime.GetAtomizedName(2), runtime.GetAtomizedName(1)) && !string.Equals(elementNav.Value, "") && !string.Equals(XsltFunctions.NormalizeSpace(content.Value), "") && !string.Equals(custompart_textElementEmpty(runtime).Value, XsltFunctions.NormalizeSpace(content.Value)) && !string.Equals(space(runtime).Value, XsltFunctions.NormalizeSpace(content.Value))) {
                indentSeq = XmlQueryNodeSequence.CreateOrReuse(indentSeq);
                elementNav = SyncToNavigator(elementNav, element);
                if (elementNav.MoveToAttribute(runtime.GetAtomizedName(6), runtime.GetAtomizedName(1))) {
                    indentSeq.AddClone(elementNav);
                }
                tabSeq = XmlQueryNodeSequence.CreateOrReuse(tabSeq, tab(runtime));
                tabInternSeq = XmlQueryNodeSequence.CreateOrReuse(tabInternSeq, tab_intern(runtime));
                aw(runtime, indentSeq, tabSeq, tabInternSeq);
                output.WriteString(linkText.Value);
                indentSeq = XmlQueryNodeSequence.CreateOrReuse(indentSeq);
                elementNav = SyncToNavigator(elementNav, element);
                if (elementNav.MoveToAttribute(runtime.GetAtomizedName(7), runtime.GetAtomizedName(1))) {
                    indentSeq.AddClone(elementNav);
                }
                tabSeq = XmlQueryNodeSequence.CreateOrReuse(tabSeq, tab(runtime));
                tabInternSeq = XmlQueryNodeSequence.CreateOrReuse(tabInternSeq, tab_intern(runtime));
                aw(runtime, indentSeq, tabSeq, tabInternSeq);
                runtime.StartRtfConstruction("file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Converter/ScriptToCustomDataPart.xsl", out output);
                lineSeq = XmlQueryNodeSequence.CreateOrReuse(lineSeq, line);
                positionSeq = XmlQueryItemSequence.CreateOrReuse(positionSeq, XmlILStorageConverter.DoubleToAtomicValue(pos, 2, runtime));
                l(runtime, lineSeq, positionSeq, relativUrl);
                string linePrefix = line.Prefix;
                string lineLocalName = line.LocalName;
                if (string.Equals(linePrefix.Length != 0 ? string.Concat(linePrefix, ":", lineLocalName) : lineLocalName, "Condition")) {
                    ancestorSeq = XmlQueryNodeSequence.CreateOrReuse(ancestorSeq);
                    ancestorIterator.Create(line, runtime.GetNameFilter(2), false);
                    if (ancestorIterator.MoveNext()) {
                        ancestorSeq.AddClone(ancestorIterator.Current);
                    }
                    runtime.StartRtfConstruction("file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Converter/ScriptToCustomDataPart.xsl", out output);
                    conditionSeq = XmlQueryNodeSequence.CreateOrReuse(conditionSeq, line);
                    j(runtime, conditionSeq);
                    numberSeq = XmlQueryNodeSequence.CreateOrReuse(numberSeq, runtime.EndRtfConstruction(out output));
                    l(runtime, ancestorSeq, numberSeq, relativUrl);
                }
                XPathNavigator lineText = runtime.EndRtfConstruction(out output);
                if (!string.Equals(elementName, "Link") && !string.Equals(XsltFunctions.NormalizeSpace(lineText.Value), "") && !string.Equals(custompart_textElementEmpty(runtime).Value, XsltFunctions.NormalizeSpace(lineText.Value)) && !string.Equals(space(runtime).Value, XsltFunctions.NormalizeSpace(lineText.Value))) {
                    indentSeq = XmlQueryNodeSequence.CreateOrReuse(indentSeq);
                    elementNav = SyncToNavigator(elementNav, element);
                    if (elementNav.MoveToAttribute(runtime.GetAtomizedName(19), runtime.GetAtomizedName(1))) {
                        indentSeq.AddClone(elementNav);
                    }
                    tabSeq = XmlQueryNodeSequence.CreateOrReuse(tabSeq, tab(runtime));
                    tabInternSeq = XmlQueryNodeSequence.CreateOrReuse(tabInternSeq, tab_intern(runtime));
                    aw(runtime, indentSeq, tabSeq, tabInternSeq);
                }
            }
        }
    }
    
    private static void j(XmlQueryRuntime runtime, IList<XPathNavigator> condition) {
        XmlQueryNodeSequence parents = null, precedingSiblings = null;
        XPathNavigator parentNav = null;
        PrecedingSiblingDocOrderIterator siblingIterator = default(PrecedingSiblingDocOrderIterator);
        XmlQueryOutput output = runtime.Output;
        string firstName = "";
        if (condition.Count > 0) {
            string prefix = condition[0].Prefix;
            string localName = condition[0].LocalName;
            firstName = prefix.Length != 0 ? string.Concat(prefix, ":", localName) : localName;
        }
        if (string.Equals(firstName, "Condition")) {
            parents = XmlQueryNodeSequence.CreateOrReuse(parents);
            for (int index = 0; index < condition.Count; index++) {
                parentNav = SyncToNavigator(parentNav, condition[index]);
                if (parentNav.MoveToParent()) {
                    parents.AddClone(parentNav);
                }
            }
            IList<XPathNavigator> distinctParents = runtime.DocOrderDistinct(parents);
            string parentName = "";
            if (distinctParents.Count > 0) {
                string parentPrefix = distinctParents[0].Prefix;
                string parentLocalName = distinctParents[0].LocalName;
                parentName = parentPrefix.Length != 0 ? string.Concat(parentPrefix, ":", parentLocalName) : parentLocalName;
            }
            if (string.Equals(parentName, "Condition")) {
                j(runtime, distinctParents);
                return;
            }
            precedingSiblings = XmlQueryNodeSequence.CreateOrReuse(precedingSiblings);
            for (int index = 0; index < condition.Count; index++) {
                siblingIterator.Create(condition[index], runtime.GetTypeFilter(XPathNodeType.Element));
                while (siblingIterator.MoveNext()) {
                    precedingSiblings.AddClone(siblingIterator.Current);
                }
            }
            output.WriteString(XsltConvert.ToString(XsltConvert.ToDouble(runtime.DocOrderDistinct(precedingSiblings).Count) + 1d));
        } else {
            output.WriteString("1000");
        }
    }
}
