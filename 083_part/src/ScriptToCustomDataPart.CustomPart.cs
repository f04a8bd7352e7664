/*
 * Writes the XML for a custom data part through the XSLT runtime's output writer. v writes a
 * section wrapper element with optional window-size attributes and then the copied data elements.
 * w works out each data element's type, id, label and content from its parameters and hands them
 * to one per-type writer, such as x for Text elements. w builds its id, label and content as
 * result tree fragments: StartRtfConstruction points the output at a new fragment until
 * EndRtfConstruction hands it back, so the main output must not be written in between. In every
 * writer, attributes are written before any child content.
 */
using System;
using System.CodeDom.Compiler;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Xsl;
using System.Xml.Xsl.Runtime;
using System.Xml.XPath;
using System.Collections;
using System.Collections.Generic;
using Functions = System.Xml.Xsl.Runtime.XsltFunctions;
    public static partial class ScriptToCustomDataPart {
        // Stylesheet wrapper elements
        private static void v(XmlQueryRuntime runtime, XPathNavigator unserializedElementFormat, string sectionName, XPathNavigator customPartElements, string groups, string windowWidth, string windowHeight, string minWindowWidth, string maxWindowWidth, string minWindowHeight, string maxWindowHeight) {
            // Writes the section element around the data nodes: a computed name, optional
            // attributes, then the copied elements and any groups text.
            XmlQueryOutput output = runtime.Output;
            // The name is computed at run time, so it is written with WriteStartElementComputed.
            // An empty sectionName falls back to "CustomContentSection".
            output.WriteStartElementComputed(runtime.TextRtfConstruction(sectionName.Length != 0 && !String.Equals(sectionName, "") ? sectionName: "CustomContentSection", "file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/CustomXmlPart.xsl").Value, 0);
            // The comparison is case-sensitive and exact, so only the value "true" selects the
            // unserialized format; "True" or an empty value still writes Name. The Name value
            // comes from custompart_contentSectionNameParameter, not from sectionName.
            if (!String.Equals(unserializedElementFormat.Value, "true")) {
                output.WriteStartAttributeLocalName("Name");
                output.WriteStringUnchecked(custompart_contentSectionNameParameter(runtime).Value);
                output.WriteEndAttribute();
            }

            // Each window-size attribute is written only when its string is non-empty, and the
            // value is copied exactly as passed in.
            if (windowWidth.Length != 0) {
                output.WriteStartAttributeLocalName("WindowWidth");
                output.WriteStringUnchecked(windowWidth);
                output.WriteEndAttribute();
            }

            if (windowHeight.Length != 0) {
                output.WriteStartAttributeLocalName("WindowHeight");
                output.WriteStringUnchecked(windowHeight);
                output.WriteEndAttribute();
            }
            
            if (minWindowWidth.Length != 0) {
                output.WriteStartAttributeLocalName("MinWindowWidth");
                output.WriteStringUnchecked(minWindowWidth);
                output.WriteEndAttribute();
            }
            
            if (maxWindowWidth.Length != 0) {
                output.WriteStartAttributeLocalName("MaxWindowWidth");
                output.WriteStringUnchecked(maxWindowWidth);
                output.WriteEndAttribute();
            }
            
            if (minWindowHeight.Length != 0) {
                output.WriteStartAttributeLocalName("MinWindowHeight");
                output.WriteStringUnchecked(minWindowHeight);
                output.WriteEndAttribute();
            }
            
            if (maxWindowHeight.Length != 0) {
                output.WriteStartAttributeLocalName("MaxWindowHeight");
                output.WriteStringUnchecked(maxWindowHeight);
                output.WriteEndAttribute();
            }
            
            // All attributes must already be written at this point, because child content follows.
            // In the unserialized format the elements are copied straight under the section;
            // otherwise they are wrapped in a DataNodes element.
            if (String.Equals(unserializedElementFormat.Value, "true")) {
                output.XsltCopyOf(customPartElements);
            }
            else {
                output.WriteStartElementLocalName("DataNodes");
                output.XsltCopyOf(customPartElements);
                output.WriteEndElement();
            }

            // groups is written as text after the data nodes, so it always ends up as element
            // content and never as an attribute.
            if (groups.Length != 0) {
                output.WriteString(groups);
            }
            
            output.WriteEndElement();
        }

        /// <summary>
        /// Maps typ to a canonical element type, derives the element's id, label and content as
        /// fragments, fills in defaults for locked, tracked and visible, then calls the one writer
        /// that matches the type.
        /// </summary>
        private static void w(XmlQueryRuntime runtime, XPathNavigator current, XPathNavigator unserializedElementFormat, XPathNavigator typ, IList<XPathNavigator> id, string label, XPathNavigator content, XPathNavigator contentEliminateStartLineBreak, string locked, IList<XPathNavigator> tracked, string isChecked, string isDocumentParam, string row, string column, string columnSpan, string multiline, string multilineRows, string tooltip, string required, string regex, string validationMessage, string isInputEnabled, string visible, string selectedContent, string isSearchEnabled, string isEditable, string keys, string view, string isNowDefault, string dateformat, string calendar, IList<XPathNavigator> name, IList<XPathNavigator> update, string xpath, bool designmodus, string nameprefix) {
            XmlQueryOutput output = runtime.Output;
            // Each type is accepted in up to three spellings. For example, "CheckBox", "checkbox"
            // and "CheckBoxNode" all map to custompart_ckbElementTyp, while Bookmark has only two.
            // The comparisons are exact, so any other value, including "TEXT" or an empty string,
            // falls back to the text type.
            XPathNavigator elementType = runtime.TextRtfConstruction(!String.Equals(typ.Value, "Text") && !String.Equals(typ.Value, "text") && !String.Equals(typ.Value, "TextNode") ? !String.Equals(typ.Value, "Label") && !String.Equals(typ.Value, "label") && !String.Equals(typ.Value, "LabelNode") ? !String.Equals(typ.Value, "CheckBox") && !String.Equals(typ.Value, "checkbox") && !String.Equals(typ.Value, "CheckBoxNode") ? !String.Equals(typ.Value, "Image") && !String.Equals(typ.Value, "image") && !String.Equals(typ.Value, "ImageNode") ? !String.Equals(typ.Value, "Time") && !String.Equals(typ.Value, "time") && !String.Equals(typ.Value, "DateTimeNode") ? !String.Equals(typ.Value, "ComboBox") && !String.Equals(typ.Value, "combobox") && !String.Equals(typ.Value, "ComboBoxNode") ? !String.Equals(typ.Value, "Bookmark") && !String.Equals(typ.Value, "bookmark") ? !String.Equals(typ.Value, "XPath") && !String.Equals(typ.Value, "xpath") && !String.Equals(typ.Value, "XPathNode") ? custompart_textElementTyp(runtime).Value: custompart_xpathElementTyp(runtime).Value: custompart_bookmarkElementTyp(runtime).Value: custompart_cbbElementTyp(runtime).Value: custompart_timeElementTyp(runtime).Value: custompart_imageElementTyp(runtime).Value: custompart_ckbElementTyp(runtime).Value: custompart_labelElementTyp(runtime).Value: custompart_textElementTyp(runtime).Value, "file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/CustomXmlPart.xsl");

            string elementName;
            // The id is taken from the first source that applies, each with nameprefix in front: a
            // non-empty id, then the label with spaces removed, then "Id" when current has a
            // non-empty child element, and finally content's qualified name with spaces removed.
            // For example, prefix "Doc." and label "First Name" give "Doc.FirstName". A value
            // taken from id keeps its spaces.
            if (HasNonEmptyValue(id)) {
                elementName = String.Concat(nameprefix, id[0].Value);
            }
            else if (label.Length != 0 && !String.Equals(label, "")) {
                elementName = Functions.Translate(String.Concat(nameprefix, label), " ", "");
            }
            else if (HasNonEmptyChildElement(runtime, current)) {
                elementName = String.Concat(nameprefix, "Id");
            }
            else {
                elementName = Functions.Translate(String.Concat(nameprefix, QualifiedName(content)), " ", "");
            }

            XPathNavigator elementId = runtime.TextRtfConstruction(elementName, "file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/CustomXmlPart.xsl");
            // From here until EndRtfConstruction, output refers to the label fragment and not to
            // the main output.
            runtime.StartRtfConstruction("file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/CustomXmlPart.xsl", out output);
            // The label uses a different order from the id. A document parameter always uses the
            // raw label, even when it is empty, and the label is tried before the id. Spaces are
            // kept, so "First Name" becomes "Doc.First Name".
            if (isDocumentParam.Length != 0 && String.Equals(isDocumentParam, "true")) {
                output.WriteStringUnchecked(label);
            }
            else if (label.Length != 0 && !String.Equals(label, "")) {
                if (nameprefix.Length != 0) {
                    output.WriteStringUnchecked(String.Concat(nameprefix, label));
                }
                else {
                    // Without a prefix, the label is written as given.
                    output.WriteStringUnchecked(label);
                }
            }
            else if (HasNonEmptyValue(id)) {
                output.WriteStringUnchecked(String.Concat(nameprefix, id[0].Value));
            }
            else if (HasNonEmptyChildElement(runtime, current)) {
                output.WriteStringUnchecked(String.Concat(nameprefix, "Id"));
            }
            else {
                output.WriteStringUnchecked(String.Concat(nameprefix, QualifiedName(content)));
            }

            XPathNavigator elementLabel = runtime.EndRtfConstruction(out output);
            // Content counts as empty when its value is empty, or when it is only whitespace after
            // removing the newline_intern characters. For example, "  " followed by a newline
            // gives "true".
            XPathNavigator isContentEmpty = runtime.TextRtfConstruction(!String.Equals(content.Value, "") && !String.Equals(Functions.NormalizeSpace(Functions.Translate(content.Value, newline_intern(runtime).Value, "")), "") ? "false" : "true", "file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/CustomXmlPart.xsl");
            runtime.StartRtfConstruction("file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/CustomXmlPart.xsl", out output);
            // Outside design mode, a hidden view or empty content writes nothing, except that an
            // image gets custompart_emptyImage so it still has a value.
            if (!designmodus && (String.Equals(view, "false") || String.Equals(isContentEmpty.Value, "true"))) {
                if (String.Equals(elementType.Value, custompart_imageElementTyp(runtime).Value)) {
                    output.WriteStringUnchecked(custompart_emptyImage(runtime).Value);
                }
            }
            else if (!designmodus || String.Equals(isContentEmpty.Value, "false")) {
                WriteElementContent(runtime, output, current, typ, content, contentEliminateStartLineBreak, elementId);
            }
            else if (String.Equals(elementType.Value, custompart_cbbElementTyp(runtime).Value) || String.Equals(elementType.Value, custompart_ckbElementTyp(runtime).Value)) {
                output.WriteStringUnchecked(content.Value);
            }
            else if (String.Equals(elementType.Value, custompart_textElementTyp(runtime).Value)) {
                // Text elements show their label between "#" marks as the design placeholder. ah
                // writes the label fragment into the content fragment.
                output.WriteStringUnchecked("#");
                ah(runtime, new XmlQueryNodeSequence(elementLabel));
                output.WriteStringUnchecked("#");
            }
            else if (String.Equals(elementType.Value, custompart_imageElementTyp(runtime).Value)) {
                output.WriteStringUnchecked(custompart_defaultImage(runtime).Value);
            }
            else {
                // Time elements get a fixed timestamp string so a date value is present. Every
                // other type gets a fixed placeholder text.
                output.WriteStringUnchecked(String.Equals(elementType.Value, custompart_timeElementTyp(runtime).Value) ? "2012-04-27T00:00:01.0000001+01:00" : "#JalneTro Daten#");
            }

            XPathNavigator elementContent = runtime.EndRtfConstruction(out output);
            // Defaults: locked becomes "false" and visible becomes "true" when empty. tracked
            // takes its first item only when HasNonEmptyValue accepts the list; otherwise it is
            // "false".
            XPathNavigator lockedValue = runtime.TextRtfConstruction(locked.Length == 0 || String.Equals(locked, "") ? "false" : locked, "file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/CustomXmlPart.xsl");
            XPathNavigator trackedValue = runtime.TextRtfConstruction(HasNonEmptyValue(tracked) ? tracked[0].Value : "false", "file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/CustomXmlPart.xsl");
            XPathNavigator visibleValue = runtime.TextRtfConstruction(visible.Length == 0 || String.Equals(visible, "") ? "true" : visible, "file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/CustomXmlPart.xsl");
            // The writer is chosen by matching elementType against literal lowercase names. A type
            // value that matches none of them writes no element at all.
            if (String.Equals(elementType.Value, "text")) {
                x(runtime, elementType, elementId, elementLabel, elementContent, contentEliminateStartLineBreak, lockedValue, trackedValue, row, column, columnSpan, visibleValue, multiline, multilineRows, tooltip, required, regex, validationMessage, unserializedElementFormat);
            }
            else if (String.Equals(elementType.Value, "label")) {
                y(runtime, elementType, elementId, elementLabel, elementContent, lockedValue, row, column, columnSpan, visibleValue, tooltip);
            }
            else if (String.Equals(elementType.Value, "checkbox")) {
                // isChecked is turned into a fragment only here, and defaults to "false" when
                // empty.
                z(runtime, elementType, elementId, elementLabel, elementContent, lockedValue, trackedValue, runtime.TextRtfConstruction(isChecked.Length == 0 || String.Equals(isChecked, "") ? "false" : isChecked, "file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/CustomXmlPart.xsl"), row, column, columnSpan, visibleValue, tooltip, isInputEnabled, unserializedElementFormat);
            }
            else if (String.Equals(elementType.Value, "image")) {
                aa(runtime, elementType, elementId, elementLabel, elementContent, lockedValue, row, column, columnSpan, visibleValue, unserializedElementFormat);
            }
            else if (String.Equals(elementType.Value, "time")) {
                ab(runtime, elementType, elementId, elementLabel, elementContent, lockedValue, trackedValue, row, column, columnSpan, visibleValue, tooltip, isNowDefault, dateformat, calendar);
            }
            else if (String.Equals(elementType.Value, "combobox")) {
                ac(runtime, elementType, elementId, elementLabel, elementContent, lockedValue, trackedValue, row, column, columnSpan, visibleValue, tooltip, selectedContent, keys, isSearchEnabled, isEditable);
            }
            else if (String.Equals(elementType.Value, "bookmark")) {
                // Bookmarks get the raw name and update lists and the content, but no label or
                // layout values.
                ad(runtime, elementType, elementId, name, update, elementContent);
            }
            else if (String.Equals(elementType.Value, "xpath")) {
                // The xpath writer gets a constant "false" fragment in the slot after tracked, and
                // the raw xpath string.
                ae(runtime, elementType, elementId, elementLabel, lockedValue, trackedValue, runtime.TextRtfConstruction("false", "file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/CustomXmlPart.xsl"), xpath);
            }
        }

        /// <summary>
        /// Writes a data element's real content in one of three ways: its child elements, its text
        /// content through ao, or its plain string value.
        /// </summary>
        private static void WriteElementContent(XmlQueryRuntime runtime, XmlQueryOutput output, XPathNavigator current, XPathNavigator typ, XPathNavigator content, XPathNavigator contentEliminateStartLineBreak, XPathNavigator elementId) {
            // Substring uses XPath's 1-based positions. With length n, a start of n-2 and a length
            // of 3 cover the last three characters. For example, "Doc.Id" has length 6, so it
            // reads positions 4 to 6 and gets ".Id". A bare "Id", with no prefix, fails this test
            // and falls through to the next branch.
            if (HasNonEmptyChildElement(runtime, current) && String.Equals(Functions.Substring(elementId.Value, XsltConvert.ToDouble(elementId.Value.Length) - 2d, 3d), ".Id")) {
                // Both ao calls pass an empty string as their third argument.
                ao(runtime, CollectChildElements(runtime, current), contentEliminateStartLineBreak, new XmlQueryItemSequence(XmlILStorageConverter.StringToAtomicValue("", 1, runtime)));
            }
            else if (String.Equals(typ.Value, "Text") || String.Equals(typ.Value, "text") || String.Equals(typ.Value, "TextNode")) {
                ao(runtime, new XmlQueryNodeSequence(content), contentEliminateStartLineBreak, new XmlQueryItemSequence(XmlILStorageConverter.StringToAtomicValue("", 1, runtime)));
            }
            else {
                output.WriteStringUnchecked(content.Value);
            }
        }

        /// <summary>
        /// Returns true at the first matching child element whose string value is non-empty, and
        /// stops there. With no matching children it returns false.
        /// </summary>
        private static bool HasNonEmptyChildElement(XmlQueryRuntime runtime, XPathNavigator current) {
            ElementContentIterator children = new ElementContentIterator();
            // This uses the same atomized names as CollectChildElements, so both methods see the
            // same set of children.
            children.Create(current, runtime.GetAtomizedName(40), runtime.GetAtomizedName(1));
            while (children.MoveNext()) {
                if (!String.Equals(children.Current.Value, "")) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Unlike HasNonEmptyChildElement, this keeps every matching child, including empty ones,
        /// in document order.
        /// </summary>
        private static XmlQueryNodeSequence CollectChildElements(XmlQueryRuntime runtime, XPathNavigator current) {
            XmlQueryNodeSequence nodes = new XmlQueryNodeSequence();
            ElementContentIterator children = new ElementContentIterator();
            children.Create(current, runtime.GetAtomizedName(40), runtime.GetAtomizedName(1));
            while (children.MoveNext()) {
                nodes.AddClone(children.Current);
            }

            return nodes;
        }

        /// <summary>
        /// Returns "prefix:local" when the node has a prefix, for example "w:body", and the bare
        /// local name otherwise.
        /// </summary>
        private static string QualifiedName(XPathNavigator node) {
            string prefix = node.Prefix;
            string localName = node.LocalName;
            return prefix.Length != 0 ? String.Concat(prefix, ":", localName) : localName;
        }

        // Stylesheet declaration: Text
        private static void x(XmlQueryRuntime runtime, XPathNavigator type, XPathNavigator id, XPathNavigator label, XPathNavigator content, XPathNavigator contentEliminateStartLineBreak, XPathNavigator locked, XPathNavigator tracked, string row, string column, string columnSpan, XPathNavigator visible, string multiline, string multilineRows, string tooltip, string required, string regex, string validationMessage, XPathNavigator unserializedElementFormat) {
            // Writes one Text element. id, locked, tracked, label and visible are always written.
            // The layout and validation attributes are written only when they have a value.
            XmlQueryOutput output = runtime.Output;
            output.WriteStartElementLocalName("Text");
            output.WriteStartAttributeUnchecked("id");
            output.WriteStringUnchecked(id.Value);
            output.WriteEndAttributeUnchecked();
            output.WriteStartAttributeUnchecked("locked");
            output.WriteStringUnchecked(locked.Value);
            output.WriteEndAttributeUnchecked();
            output.WriteStartAttributeUnchecked("tracked");
            output.WriteStringUnchecked(tracked.Value);
            output.WriteEndAttributeUnchecked();
            output.WriteStartAttributeUnchecked("label");
            output.WriteStringUnchecked(label.Value);
            output.WriteEndAttributeUnchecked();
            if (row.Length != 0) {
                output.WriteStartAttributeUnchecked("row");
                output.WriteStringUnchecked(row);
                output.WriteEndAttributeUnchecked();
            }

            if (column.Length != 0) {
                output.WriteStartAttributeUnchecked("column");
                output.WriteStringUnchecked(column);
                output.WriteEndAttributeUnchecked();
            }

            if (columnSpan.Length != 0) {
                output.WriteStartAttributeUnchecked("columnSpan");
                output.WriteStringUnchecked(columnSpan);
                output.WriteEndAttributeUnchecked();
            }
            
            output.WriteStartAttributeUnchecked("visible");
            output.WriteStringUnchecked(visible.Value);
            output.WriteEndAttributeUnchecked();
            // multiline and required are written only when they are exactly "true". Any other
            // value, including "false", leaves the attribute out.
            if (multiline.Length != 0 && String.Equals(multiline, "true")) {
                output.WriteStartAttributeUnchecked("multiline");
                output.WriteStringUnchecked(multiline);
                output.WriteEndAttributeUnchecked();
            }

            if (multilineRows.Length != 0) {
                output.WriteStartAttributeUnchecked("multilineRows");
                output.WriteStringUnchecked(multilineRows);
                output.WriteEndAttributeUnchecked();
            }

            // A tooltip made only of whitespace is left out, because NormalizeSpace turns it into
            // an empty string. A tooltip that is kept is written with its original spacing.
            if (tooltip.Length != 0 && !String.Equals(Functions.NormalizeSpace(tooltip), "")) {
                output.WriteStartAttributeUnchecked("Tooltip");
                output.WriteStringUnchecked(tooltip);
                output.WriteEndAttributeUnchecked();
            }

            if (required.Length != 0 && String.Equals(required, "true")) {
                output.WriteStartAttributeUnchecked("Required");
                output.WriteStringUnchecked(required);
                output.WriteEndAttributeUnchecked();
            }

            if (regex.Length != 0) {
                output.WriteStartAttributeUnchecked("Regex");
                output.WriteStringUnchecked(regex);
                output.WriteEndAttributeUnchecked();
            }

            if (validationMessage.Length != 0) {
                output.WriteStartAttributeUnchecked("ValidationMessage");
                output.WriteStringUnchecked(validationMessage);
                output.WriteEndAttributeUnchecked();
            }
            
            // The call comes after every attribute and before the element is closed, so whatever
            // printCustomPartElement writes goes inside Text. Its arguments are in the reverse
            // order of x's parameters.
            printCustomPartElement(runtime, unserializedElementFormat, validationMessage, regex, required, tooltip, multilineRows, multiline, visible, columnSpan, column, row, tracked, locked, contentEliminateStartLineBreak, content, label, id, type);
            output.WriteEndElement();
        }
    }
