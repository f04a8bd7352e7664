using System;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.Xsl.Runtime;
using System.Xml.XPath;
using System.Collections.Generic;
using System.CodeDom.Compiler;

[GeneratedCodeAttribute("System.Xml.Xsl.XslCompiledTransform", "4.0.0.0")]
public static partial class ScriptToCustomDataPart {
    private static XPathNavigator SyncToNavigator(XPathNavigator navigatorThis, XPathNavigator navigatorArg) {
        if (((navigatorThis != null) && (navigatorThis.MoveTo(navigatorArg) != false)))
            return navigatorThis;
        return navigatorArg.Clone();
    }
    
    private static void Execute(XmlQueryRuntime runtime) {
        cb(runtime);
        Root(runtime);
    }
    
    private static void Root(XmlQueryRuntime runtime) {
        XmlQueryOutput output = runtime.Output;
        output.WriteStartRoot();
        ca(runtime, runtime.ExternalContext.DefaultDataSource);
        output.WriteEndRoot();
    }
    
    private static void b(XmlQueryRuntime runtime, XPathNavigator context) {
        DescendantIterator elementIter = default(DescendantIterator);
        XPathNavigator rootNav = null;
        DescendantIterator imageIter = default(DescendantIterator);
        DescendantIterator snippetIter = default(DescendantIterator);
        XmlQueryNodeSequence firstAttributeSeq = null;
        XPathNavigator firstAttributeNav = null;
        XmlQueryNodeSequence secondAttributeSeq = null;
        XPathNavigator secondAttributeNav = null;
        XmlQueryNodeSequence thirdAttributeSeq = null;
        XPathNavigator thirdAttributeNav = null;
        XmlQueryNodeSequence fourthAttributeSeq = null;
        XPathNavigator fourthAttributeNav = null;
        XmlQueryOutput output = runtime.Output;
        XmlQueryRuntime outerRuntime = runtime;
        XPathNavigator trueFlag = runtime.TextRtfConstruction("true", "file:///c:/Users/CydeTo/Dev/Source/Repos/JalneTro/JalneTro.Shared/Converter/ScriptToCustomDataPart.xsl");
        string emptyText = "";
        runtime.StartRtfConstruction("file:///c:/Users/CydeTo/Dev/Source/Repos/JalneTro/JalneTro.Shared/Converter/ScriptToCustomDataPart.xsl", out output);
        rootNav = SyncToNavigator(rootNav, context);
        rootNav.MoveToRoot();
        elementIter.Create(rootNav, runtime.GetNameFilter(0), false);
        while (elementIter.MoveNext()) {
            XmlQueryRuntime itemRuntime = runtime;
            XPathNavigator current = elementIter.Current;
            XPathNavigator itemFlag = runtime.TextRtfConstruction("true", "file:///c:/Users/CydeTo/Dev/Source/Repos/JalneTro/JalneTro.Shared/Converter/ScriptToCustomDataPart.xsl");
            XmlQueryRuntime kindRuntime = runtime;
            imageIter.Create(elementIter.Current, runtime.GetTypeFilter(XPathNodeType.Element), false);
            string kind = null;
            while (imageIter.MoveNext()) {
                string imagePrefix = imageIter.Current.Prefix;
                string imageLocalName = imageIter.Current.LocalName;
                string imageName = (imagePrefix.Length != 0 ? (imagePrefix + (":" + imageLocalName)) : imageLocalName);
                if (string.Equals(imageName, "Image")) {
                    kind = "image";
                    break;
                }
            }
            if (kind == null) {
                kind = "text";
                snippetIter.Create(elementIter.Current, runtime.GetTypeFilter(XPathNodeType.Element), false);
                while (snippetIter.MoveNext()) {
                    string snippetPrefix = snippetIter.Current.Prefix;
                    string snippetLocalName = snippetIter.Current.LocalName;
                    string snippetName = (snippetPrefix.Length != 0 ? (snippetPrefix + (":" + snippetLocalName)) : snippetLocalName);
                    if (string.Equals(snippetName, "Snippet")) {
                        kind = "bookmark";
                        break;
                    }
                }
            }
            XPathNavigator kindNav = kindRuntime.TextRtfConstruction(kind, "file:///c:/Users/CydeTo/Dev/Source/Repos/JalneTro/JalneTro.Shared/Converter/ScriptToCustomDataPart.xsl");
            firstAttributeSeq = XmlQueryNodeSequence.CreateOrReuse(firstAttributeSeq);
            XmlQueryNodeSequence firstAttributeTarget = firstAttributeSeq;
            firstAttributeNav = SyncToNavigator(firstAttributeNav, elementIter.Current);
            if (firstAttributeNav.MoveToAttribute(runtime.GetAtomizedName(2), runtime.GetAtomizedName(1))) {
                firstAttributeTarget.AddClone(firstAttributeNav);
                firstAttributeTarget = firstAttributeSeq;
            }
            XmlQueryNodeSequence firstAttributeArg = firstAttributeSeq;
            string emptyArg6 = "";
            runtime.StartRtfConstruction("file:///c:/Users/CydeTo/Dev/Source/Repos/JalneTro/JalneTro.Shared/Converter/ScriptToCustomDataPart.xsl", out output);
            c(runtime, elementIter.Current);
            XPathNavigator contentNav = runtime.EndRtfConstruction(out output);
            XPathNavigator falseFlag = runtime.TextRtfConstruction("false", "file:///c:/Users/CydeTo/Dev/Source/Repos/JalneTro/JalneTro.Shared/Converter/ScriptToCustomDataPart.xsl");
            string emptyArg9 = "";
            secondAttributeSeq = XmlQueryNodeSequence.CreateOrReuse(secondAttributeSeq);
            XmlQueryNodeSequence secondAttributeTarget = secondAttributeSeq;
            secondAttributeNav = SyncToNavigator(secondAttributeNav, elementIter.Current);
            if (secondAttributeNav.MoveToAttribute(runtime.GetAtomizedName(3), runtime.GetAtomizedName(1))) {
                secondAttributeTarget.AddClone(secondAttributeNav);
                secondAttributeTarget = secondAttributeSeq;
            }
            XmlQueryNodeSequence secondAttributeArg = secondAttributeSeq;
            string emptyArg11 = "";
            string emptyArg12 = "";
            string emptyArg13 = "";
            string emptyArg14 = "";
            string emptyArg15 = "";
            string emptyArg16 = "";
            string emptyArg17 = "";
            string emptyArg18 = "";
            string emptyArg19 = "";
            string emptyArg20 = "";
            string emptyArg21 = "";
            string emptyArg22 = "";
            string emptyArg23 = "";
            string emptyArg24 = "";
            string emptyArg25 = "";
            string emptyArg26 = "";
            string emptyArg27 = "";
            string emptyArg28 = "";
            string emptyArg29 = "";
            string emptyArg30 = "";
            string emptyArg31 = "";
            thirdAttributeSeq = XmlQueryNodeSequence.CreateOrReuse(thirdAttributeSeq);
            XmlQueryNodeSequence thirdAttributeTarget = thirdAttributeSeq;
            thirdAttributeNav = SyncToNavigator(thirdAttributeNav, elementIter.Current);
            if (thirdAttributeNav.MoveToAttribute(runtime.GetAtomizedName(4), runtime.GetAtomizedName(1))) {
                thirdAttributeTarget.AddClone(thirdAttributeNav);
                thirdAttributeTarget = thirdAttributeSeq;
            }
            XmlQueryNodeSequence thirdAttributeArg = thirdAttributeSeq;
            fourthAttributeSeq = XmlQueryNodeSequence.CreateOrReuse(fourthAttributeSeq);
            XmlQueryNodeSequence fourthAttributeTarget = fourthAttributeSeq;
            fourthAttributeNav = SyncToNavigator(fourthAttributeNav, elementIter.Current);
            if (fourthAttributeNav.MoveToAttribute(runtime.GetAtomizedName(5), runtime.GetAtomizedName(1))) {
                fourthAttributeTarget.AddClone(fourthAttributeNav);
                fourthAttributeTarget = fourthAttributeSeq;
            }
            XmlQueryNodeSequence fourthAttributeArg = fourthAttributeSeq;
            w(itemRuntime, current, itemFlag, kindNav, firstAttributeArg, emptyArg6, contentNav, falseFlag, emptyArg9, secondAttributeArg, emptyArg11, emptyArg12, emptyArg13, emptyArg14, emptyArg15, emptyArg16, emptyArg17, emptyArg18, emptyArg19, emptyArg20, emptyArg21, emptyArg22, emptyArg23, emptyArg24, emptyArg25, emptyArg26, emptyArg27, emptyArg28, emptyArg29, emptyArg30, emptyArg31, thirdAttributeArg, fourthAttributeArg, "", designmodus(runtime), "CustomElements.");
        }
        v(outerRuntime, trueFlag, emptyText, runtime.EndRtfConstruction(out output), "", "", "", "", "", "", "");
    }
    
    private static void c(XmlQueryRuntime runtime, XPathNavigator content) {
        DescendantIterator childIter = default(DescendantIterator);
        XmlQueryItemSequence textUrlSeq = null;
        XmlQueryItemSequence imageUrlSeq = null;
        XmlQueryOutput output = runtime.Output;
        childIter.Create(content, runtime.GetTypeFilter(XPathNodeType.Element), false);
        bool hasImage = false;
        while (childIter.MoveNext()) {
            string childPrefix = childIter.Current.Prefix;
            string childLocalName = childIter.Current.LocalName;
            string childName = (childPrefix.Length != 0 ? (childPrefix + (":" + childLocalName)) : childLocalName);
            if (string.Equals(childName, "Image")) {
                hasImage = true;
                break;
            }
        }
        if (hasImage) {
            XmlQueryRuntime imageRuntime = runtime;
            XPathNavigator imageContent = content;
            imageUrlSeq = XmlQueryItemSequence.CreateOrReuse(imageUrlSeq, ((XPathItem)(XmlILStorageConverter.StringToAtomicValue("", 1, runtime))));
            h(imageRuntime, imageContent, imageUrlSeq);
        }
        else {
            XmlQueryRuntime textRuntime = runtime;
            XPathNavigator textContent = content;
            textUrlSeq = XmlQueryItemSequence.CreateOrReuse(textUrlSeq, ((XPathItem)(XmlILStorageConverter.StringToAtomicValue("", 1, runtime))));
            d(textRuntime, textContent, textUrlSeq);
        }
    }
    
    private static void d(XmlQueryRuntime runtime, XPathNavigator rootTag, IList<XPathItem> relativUrl) {
        XmlQueryNodeSequence children = null;
        NodeKindContentIterator childIter = default(NodeKindContentIterator);
        XmlQueryNodeSequence leadingSeq = null;
        XPathNavigator leadingNav = null;
        XmlQueryNodeSequence leadingTabSeq = null;
        XmlQueryNodeSequence leadingTabInternSeq = null;
        XmlQueryNodeSequence trailingSeq = null;
        XPathNavigator trailingNav = null;
        XmlQueryNodeSequence trailingTabSeq = null;
        XmlQueryNodeSequence trailingTabInternSeq = null;
        AncestorDocOrderIterator ancestorIter = default(AncestorDocOrderIterator);
        XPathNavigator inheritedNav = null;
        DescendantIterator documentIter = default(DescendantIterator);
        XPathNavigator documentNav = null;
        XPathNavigator documentValueNav = null;
        FollowingSiblingIterator siblingIter = default(FollowingSiblingIterator);
        XPathNavigator flagNav = null;
        XPathNavigator flagValueNav = null;
        XmlQueryNodeSequence firstConditionSeq = null;
        XPathNavigator firstConditionNav = null;
        XmlQueryNodeSequence secondConditionSeq = null;
        XPathNavigator secondConditionNav = null;
        XmlQueryOutput output = runtime.Output;
        children = XmlQueryNodeSequence.CreateOrReuse(children);
        XmlQueryNodeSequence childTarget = children;
        childIter.Create(rootTag, XPathNodeType.Element);
        while (childIter.MoveNext()) {
            childTarget.AddClone(childIter.Current);
            childTarget = children;
        }
        double childCount = XsltConvert.ToDouble(children.Count);
        int position = 0;
        for (int index = 0; (index < children.Count); index = (index + 1)) {
            XPathNavigator child = children[index];
            position = (position + 1);
            string childPrefix = child.Prefix;
            string childLocalName = child.LocalName;
            string childName = (childPrefix.Length != 0 ? (childPrefix + (":" + childLocalName)) : childLocalName);
            if (string.Equals(childName, "Line")) {
                runtime.StartRtfConstruction("file:///c:/Users/CydeTo/Dev/Source/Repos/JalneTro/JalneTro.Shared/Converter/ScriptToCustomDataPart.xsl", out output);
                h(runtime, child, relativUrl);
                XPathNavigator lineContent = runtime.EndRtfConstruction(out output);
                if (!string.Equals(XsltFunctions.NormalizeSpace(lineContent.Value), "")) {
                    XmlQueryRuntime leadingRuntime = runtime;
                    leadingSeq = XmlQueryNodeSequence.CreateOrReuse(leadingSeq);
                    XmlQueryNodeSequence leadingTarget = leadingSeq;
                    leadingNav = SyncToNavigator(leadingNav, child);
                    if (leadingNav.MoveToAttribute(runtime.GetAtomizedName(6), runtime.GetAtomizedName(1))) {
                        leadingTarget.AddClone(leadingNav);
                        leadingTarget = leadingSeq;
                    }
                    XmlQueryNodeSequence leadingArg = leadingSeq;
                    leadingTabSeq = XmlQueryNodeSequence.CreateOrReuse(leadingTabSeq, tab(runtime));
                    XmlQueryNodeSequence leadingTabArg = leadingTabSeq;
                    leadingTabInternSeq = XmlQueryNodeSequence.CreateOrReuse(leadingTabInternSeq, tab_intern(runtime));
                    aw(leadingRuntime, leadingArg, leadingTabArg, leadingTabInternSeq);
                    output.XsltCopyOf(lineContent);
                    XmlQueryRuntime trailingRuntime = runtime;
                    trailingSeq = XmlQueryNodeSequence.CreateOrReuse(trailingSeq);
                    XmlQueryNodeSequence trailingTarget = trailingSeq;
                    trailingNav = SyncToNavigator(trailingNav, child);
                    if (trailingNav.MoveToAttribute(runtime.GetAtomizedName(7), runtime.GetAtomizedName(1))) {
                        trailingTarget.AddClone(trailingNav);
                        trailingTarget = trailingSeq;
                    }
                    XmlQueryNodeSequence trailingArg = trailingSeq;
                    trailingTabSeq = XmlQueryNodeSequence.CreateOrReuse(trailingTabSeq, tab(runtime));
                    XmlQueryNodeSequence trailingTabArg = trailingTabSeq;
                    trailingTabInternSeq = XmlQueryNodeSequence.CreateOrReuse(trailingTabInternSeq, tab_intern(runtime));
                    aw(trailingRuntime, trailingArg, trailingTabArg, trailingTabInternSeq);
                    XmlQueryRuntime valueRuntime = runtime;
                    string inheritedValue = "";
                    ancestorIter.Create(child, runtime.GetNameFilter(0), false);
                    while (ancestorIter.MoveNext()) {
                        inheritedNav = SyncToNavigator(inheritedNav, ancestorIter.Current);
                        if (inheritedNav.MoveToAttribute(runtime.GetAtomizedName(8), runtime.GetAtomizedName(1))) {
                            inheritedValue = inheritedNav.Value;
                            break;
                        }
                    }
                    string lineValue = XsltFunctions.NormalizeSpace(inheritedValue);
                    if (string.Equals(lineValue, "")) {
                        string documentValue = "";
                        documentNav = SyncToNavigator(documentNav, child);
                        documentNav.MoveToRoot();
                        documentIter.Create(documentNav, runtime.GetNameFilter(1), false);
                        while (documentIter.MoveNext()) {
                            documentValueNav = SyncToNavigator(documentValueNav, documentIter.Current);
                            if (documentValueNav.MoveToAttribute(runtime.GetAtomizedName(8), runtime.GetAtomizedName(1))) {
                                documentValue = documentValueNav.Value;
                                break;
                            }
                        }
                        lineValue = XsltFunctions.NormalizeSpace(documentValue);
                    }
                    XPathNavigator valueNav = valueRuntime.TextRtfConstruction(lineValue, "file:///c:/Users/CydeTo/Dev/Source/Repos/JalneTro/JalneTro.Shared/Converter/ScriptToCustomDataPart.xsl");
                    runtime.StartRtfConstruction("file:///c:/Users/CydeTo/Dev/Source/Repos/JalneTro/JalneTro.Shared/Converter/ScriptToCustomDataPart.xsl", out output);
                    if (string.Equals(valueNav.Value, "2")) {
                        e(runtime, child, child, relativUrl);
                    }
                    else {
                        siblingIter.Create(child, runtime.GetTypeFilter(XPathNodeType.Element));
                        while (siblingIter.MoveNext()) {
                            h(runtime, siblingIter.Current, relativUrl);
                        }
                    }
                    XPathNavigator lineBody = runtime.EndRtfConstruction(out output);
                    bz(runtime, child, lineBody, valueNav, lineContent, relativUrl, rootTag);
                }
                else {
                    flagNav = SyncToNavigator(flagNav, child);
                    if (flagNav.MoveToAttribute(runtime.GetAtomizedName(10), runtime.GetAtomizedName(1))) {
                        flagValueNav = SyncToNavigator(flagValueNav, child);
                        if (flagValueNav.MoveToAttribute(runtime.GetAtomizedName(10), runtime.GetAtomizedName(1)) && string.Equals(flagValueNav.Value, "true")) {
                            output.WriteString(newlinefix_intern(runtime).Value);
                        }
                    }
                }
            }
            else {
                string conditionPrefix = child.Prefix;
                string conditionLocalName = child.LocalName;
                if (string.Equals((conditionPrefix.Length != 0 ? (conditionPrefix + (":" + conditionLocalName)) : conditionLocalName), "Condition")) {
                    runtime.StartRtfConstruction("file:///c:/Users/CydeTo/Dev/Source/Repos/JalneTro/JalneTro.Shared/Converter/ScriptToCustomDataPart.xsl", out output);
                    XmlQueryRuntime firstConditionRuntime = runtime;
                    XPathNavigator firstConditionNode = child;
                    firstConditionSeq = XmlQueryNodeSequence.CreateOrReuse(firstConditionSeq);
                    XmlQueryNodeSequence firstConditionTarget = firstConditionSeq;
                    firstConditionNav = SyncToNavigator(firstConditionNav, child);
                    if (firstConditionNav.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1))) {
                        firstConditionTarget.AddClone(firstConditionNav);
                        firstConditionTarget = firstConditionSeq;
                    }
                    evaluateConditions(firstConditionRuntime, firstConditionNode, firstConditionSeq, relativUrl, "", "", "");
                    XPathNavigator firstResult = runtime.EndRtfConstruction(out output);
                    runtime.StartRtfConstruction("file:///c:/Users/CydeTo/Dev/Source/Repos/JalneTro/JalneTro.Shared/Converter/ScriptToCustomDataPart.xsl", out output);
                    XmlQueryRuntime secondConditionRuntime = runtime;
                    XPathNavigator secondConditionNode = child;
                    secondConditionSeq = XmlQueryNodeSequence.CreateOrReuse(secondConditionSeq);
                    XmlQueryNodeSequence secondConditionTarget = secondConditionSeq;
                    secondConditionNav = SyncToNavigator(secondConditionNav, child);
                    if (secondConditionNav.MoveToAttribute(runtime.GetAtomizedName(12), runtime.GetAtomizedName(1))) {
                        secondConditionTarget.AddClone(secondConditionNav);
                        secondConditionTarget = secondConditionSeq;
                    }
                    evaluateConditionsIfNotEmpty(secondConditionRuntime, secondConditionNode, secondConditionSeq, relativUrl, "", "", "");
                    XPathNavigator secondResult = runtime.EndRtfConstruction(out output);
                    if (string.Equals(firstResult.Value, "true")) {
                        if (!string.Equals(secondResult.Value, "true")) {
                            d(runtime, child, relativUrl);
                        }
                    }
                }
                else {
                    string listPrefix = child.Prefix;
                    string listLocalName = child.LocalName;
                    if (string.Equals((listPrefix.Length != 0 ? (listPrefix + (":" + listLocalName)) : listLocalName), "List")) {
                        f(runtime, child, child);
                    }
                    else {
                        string snippetPrefix = child.Prefix;
                        string snippetLocalName = child.LocalName;
                        if (string.Equals((snippetPrefix.Length != 0 ? (snippetPrefix + (":" + snippetLocalName)) : snippetLocalName), "Snippet")) {
                            s(runtime, child, child, relativUrl);
                        }
                        else {
                            string elementPrefix = child.Prefix;
                            string elementLocalName = child.LocalName;
                            if (string.Equals((elementPrefix.Length != 0 ? (elementPrefix + (":" + elementLocalName)) : elementLocalName), "Element")) {
                                i(runtime, child, child, rootTag, XsltConvert.ToDouble(position), childCount, relativUrl);
                            }
                            m(runtime, child, child, relativUrl);
                            u(runtime, child, child, relativUrl);
                            n(runtime, child, child, rootTag, XsltConvert.ToDouble(position), childCount, relativUrl);
                            s(runtime, child, child, relativUrl);
                        }
                    }
                }
            }
        }
    }
    
    private static void f(XmlQueryRuntime runtime, XPathNavigator nodeList, XPathNavigator list) {
        XPathNavigator filterNav = null;
        XPathNavigator filterValueNav = null;
        XmlQueryNodeSequence filteredItems = null;
        DescendantIterator filteredIter = default(DescendantIterator);
        XPathNavigator filteredRoot = null;
        XPathNavigator filteredStartNav = null;
        XPathNavigator filteredContainsNav = null;
        XPathNavigator filteredSpecNav = null;
        XPathNavigator filterCompareNav = null;
        XmlQueryNodeSequence items = null;
        DescendantIterator itemIter = default(DescendantIterator);
        XPathNavigator itemRoot = null;
        XPathNavigator itemStartNav = null;
        XPathNavigator itemContainsNav = null;
        XPathNavigator itemSpecNav = null;
        XmlQueryOutput output = runtime.Output;
        string listPrefix = list.Prefix;
        string listLocalName = list.LocalName;
        if ((string.Equals((listPrefix.Length != 0 ? (listPrefix + (":" + listLocalName)) : listLocalName), "List") != false)) {
            filterNav = SyncToNavigator(filterNav, list);
            if (filterNav.MoveToAttribute(runtime.GetAtomizedName(16), runtime.GetAtomizedName(1))) {
                filterValueNav = SyncToNavigator(filterValueNav, list);
                if ((filterValueNav.MoveToAttribute(runtime.GetAtomizedName(16), runtime.GetAtomizedName(1)) && !string.Equals(filterValueNav.Value, ""))) {
                    filteredItems = XmlQueryNodeSequence.CreateOrReuse(filteredItems);
                    XmlQueryNodeSequence filteredTarget = filteredItems;
                    filteredRoot = SyncToNavigator(filteredRoot, nodeList);
                    filteredRoot.MoveToRoot();
                    filteredIter.Create(filteredRoot, runtime.GetNameFilter(5), false);
                    while (filteredIter.MoveNext()) {
                        filteredStartNav = SyncToNavigator(filteredStartNav, filteredIter.Current);
                        string filteredStartValue = (filteredStartNav.MoveToAttribute(runtime.GetAtomizedName(2), runtime.GetAtomizedName(1)) ? filteredStartNav.Value : "");
                        if (XsltFunctions.StartsWith(filteredStartValue, "Contact.Recipient.")) {
                            filteredContainsNav = SyncToNavigator(filteredContainsNav, filteredIter.Current);
                            string filteredContainsValue = (filteredContainsNav.MoveToAttribute(runtime.GetAtomizedName(2), runtime.GetAtomizedName(1)) ? filteredContainsNav.Value : "");
                            if (XsltFunctions.Contains(filteredContainsValue, ".AddressingType")) {
                                filteredSpecNav = SyncToNavigator(filteredSpecNav, filteredIter.Current);
                                string filteredSpecValue = (filteredSpecNav.MoveToAttribute(runtime.GetAtomizedName(2), runtime.GetAtomizedName(1)) ? filteredSpecNav.Value : "");
                                if (!XsltFunctions.Contains(filteredSpecValue, ".Spec")) {
                                    filterCompareNav = SyncToNavigator(filterCompareNav, list);
                                    if (filterCompareNav.MoveToAttribute(runtime.GetAtomizedName(16), runtime.GetAtomizedName(1))) {
                                        if (string.Equals(filterCompareNav.Value, filteredIter.Current.Value)) {
                                            filteredTarget.AddClone(filteredIter.Current);
                                            filteredTarget = filteredItems;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    int filteredPosition = 0;
                    for (int filteredIndex = 0; (filteredIndex < filteredItems.Count); filteredIndex = (filteredIndex + 1)) {
                        XPathNavigator filteredItem = filteredItems[filteredIndex];
                        filteredPosition = (filteredPosition + 1);
                        g(runtime, list, filteredItem, XsltConvert.ToDouble(filteredPosition), XsltConvert.ToDouble(filteredItems.Count));
                    }
                    return;
                }
            }
            items = XmlQueryNodeSequence.CreateOrReuse(items);
            XmlQueryNodeSequence itemTarget = items;
            itemRoot = SyncToNavigator(itemRoot, nodeList);
            itemRoot.MoveToRoot();
            itemIter.Create(itemRoot, runtime.GetNameFilter(5), false);
            while (itemIter.MoveNext()) {
                itemStartNav = SyncToNavigator(itemStartNav, itemIter.Current);
                string itemStartValue = (itemStartNav.MoveToAttribute(runtime.GetAtomizedName(2), runtime.GetAtomizedName(1)) ? itemStartNav.Value : "");
                if (XsltFunctions.StartsWith(itemStartValue, "Contact.Recipient.")) {
                    itemContainsNav = SyncToNavigator(itemContainsNav, itemIter.Current);
                    string itemContainsValue = (itemContainsNav.MoveToAttribute(runtime.GetAtomizedName(2), runtime.GetAtomizedName(1)) ? itemContainsNav.Value : "");
                    if (XsltFunctions.Contains(itemContainsValue, ".AddressingType")) {
                        itemSpecNav = SyncToNavigator(itemSpecNav, itemIter.Current);
                        string itemSpecValue = (itemSpecNav.MoveToAttribute(runtime.GetAtomizedName(2), runtime.GetAtomizedName(1)) ? itemSpecNav.Value : "");
                        if (!XsltFunctions.Contains(itemSpecValue, ".Spec")) {
                            itemTarget.AddClone(itemIter.Current);
                            itemTarget = items;
                        }
                    }
                }
            }
            int itemPosition = 0;
            for (int itemIndex = 0; (itemIndex < items.Count); itemIndex = (itemIndex + 1)) {
                XPathNavigator item = items[itemIndex];
                itemPosition = (itemPosition + 1);
                g(runtime, list, item, XsltConvert.ToDouble(itemPosition), XsltConvert.ToDouble(items.Count));
            }
        }
    }
}
