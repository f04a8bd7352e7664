/*
 * Text-handling helpers that write strings and small XML fragments to the XSLT runtime's current
 * output. They cover case conversion, recursive find-and-replace, removal of leading line breaks
 * and trailing whitespace, row-by-row text splitting, and builders for ContactItem, AddressType,
 * Item, ContactViewOptions and GlobalViewOptions elements. Each method reads runtime.Output when
 * it starts and writes there, so the caller decides where its text lands. Some helpers chain
 * through result tree fragments: one opens a fragment with StartRtfConstruction, lets another
 * helper write into it, then reads it back with EndRtfConstruction and hands it to the next stage.
 * Starts and ends nest like a stack, so each EndRtfConstruction closes the most recently opened
 * fragment and restores the writer that was active before it.
 */
#pragma warning disable 1591

public static partial class ContactMappingConverter {
    
    private static void s(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator @string, System.Xml.XPath.XPathNavigator eliminateStartLineBreak) {
        System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence newlineText = default, tabText = default, stringSequence = default, tabSearch = default, tabReplace = default, newlineSearch = default, newlineReplace = default;
        // Contains matches anywhere in the value, so any text holding "![CDATA[" is copied as a
        // node and gets no line-break processing at all.
        if (System.Xml.Xsl.Runtime.XsltFunctions.Contains(@string.Value, "![CDATA[")) {
            output.XsltCopyOf(@string);
        }
        else {
            // Translate with an empty third argument deletes every character of newline_intern's
            // value, so text made only of those characters and whitespace is skipped entirely.
            if (!string.Equals(System.Xml.Xsl.Runtime.XsltFunctions.Translate(System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(@string.Value), newline_intern(runtime).Value, ""), "")) {
                System.Xml.Xsl.Runtime.XmlQueryRuntime fixRuntime = runtime;
                // Three fragments are opened before anything is written. The first one opened is
                // closed last and feeds v, the second receives the newline replacement, and the
                // innermost receives the raw or trimmed text.
                runtime.StartRtfConstruction("file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Stylesheet/GlobalFunctions.xsl", out output);
                System.Xml.Xsl.Runtime.XmlQueryRuntime newlineRuntime = runtime;
                System.Xml.Xsl.Runtime.XmlQueryNodeSequence previousNewlineText = newlineText;
                runtime.StartRtfConstruction("file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Stylesheet/GlobalFunctions.xsl", out output);
                System.Xml.Xsl.Runtime.XmlQueryRuntime tabRuntime = runtime;
                System.Xml.Xsl.Runtime.XmlQueryNodeSequence previousTabText = tabText;
                runtime.StartRtfConstruction("file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Stylesheet/GlobalFunctions.xsl", out output);
                // Only the exact string "false" keeps leading breaks; any other value, including
                // an empty one, sends the text through t.
                if (string.Equals(eliminateStartLineBreak.Value, "false")) {
                    output.WriteStringUnchecked(@string.Value);
                }
                else {
                    System.Xml.Xsl.Runtime.XmlQueryRuntime trimRuntime = runtime;
                    // t takes an item list, so the node is wrapped in a one-node sequence first.
                    stringSequence = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(stringSequence, @string);
                    t(trimRuntime, stringSequence);
                }
                // Closing the innermost fragment makes the middle fragment the current output, so
                // the tab replacement done by y is written there.
                tabText = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(previousTabText, runtime.EndRtfConstruction(out output));
                System.Xml.Xsl.Runtime.XmlQueryNodeSequence tabInput = tabText;
                tabSearch = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(tabSearch, tab_intern(runtime));
                System.Xml.Xsl.Runtime.XmlQueryNodeSequence tabSearchInput = tabSearch;
                tabReplace = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(tabReplace, tab(runtime));
                y(tabRuntime, tabInput, tabSearchInput, tabReplace);
                // Closing the middle fragment hands its text to the newline replacement, which
                // writes into the outermost fragment.
                newlineText = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(previousNewlineText, runtime.EndRtfConstruction(out output));
                System.Xml.Xsl.Runtime.XmlQueryNodeSequence newlineInput = newlineText;
                newlineSearch = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(newlineSearch, newline_intern(runtime));
                System.Xml.Xsl.Runtime.XmlQueryNodeSequence newlineSearchInput = newlineSearch;
                newlineReplace = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(newlineReplace, newline(runtime));
                y(newlineRuntime, newlineInput, newlineSearchInput, newlineReplace);
                // This last EndRtfConstruction restores the caller's writer, so v's output is the
                // only part of this method that reaches it.
                v(fixRuntime, runtime.EndRtfConstruction(out output));
            }
        }
    }
    
    /// <summary>
    /// Drops line breaks at the start of the text by recursion. If the normalized text begins with
    /// newline_intern's value, it recurses on the text after that value; otherwise it checks "\n"
    /// and then "\r" the same way. Once none of the three matches, the text is written as is. Each
    /// removed break costs one level of recursion.
    /// </summary>
    private static void t(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> @string) {
        System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        System.Xml.Xsl.Runtime.XmlQueryItemSequence afterNewline = default;
        if (System.Xml.Xsl.Runtime.XsltFunctions.StartsWith(System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(System.Xml.Xsl.Runtime.XsltConvert.ToString(@string)), newline_intern(runtime).Value)) {
            System.Xml.Xsl.Runtime.XmlQueryRuntime newlineRuntime = runtime;
            // The cut is made on the raw text rather than the normalized one, so the spacing
            // inside what follows is kept.
            afterNewline = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(afterNewline, ((System.Xml.XPath.XPathItem)(System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue(System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(System.Xml.Xsl.Runtime.XsltConvert.ToString(@string), newline_intern(runtime).Value), 1, runtime))));
            t(newlineRuntime, afterNewline);
        }
        else {
            System.Xml.Xsl.Runtime.XmlQueryItemSequence afterLineFeed = default;
            if (System.Xml.Xsl.Runtime.XsltFunctions.StartsWith(System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(System.Xml.Xsl.Runtime.XsltConvert.ToString(@string)), "\n")) {
                System.Xml.Xsl.Runtime.XmlQueryRuntime lineFeedRuntime = runtime;
                afterLineFeed = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(afterLineFeed, ((System.Xml.XPath.XPathItem)(System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue(System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(System.Xml.Xsl.Runtime.XsltConvert.ToString(@string), "\n"), 1, runtime))));
                t(lineFeedRuntime, afterLineFeed);
            }
            else {
                System.Xml.Xsl.Runtime.XmlQueryItemSequence afterReturn = default;
                if (System.Xml.Xsl.Runtime.XsltFunctions.StartsWith(System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(System.Xml.Xsl.Runtime.XsltConvert.ToString(@string)), "\r")) {
                    System.Xml.Xsl.Runtime.XmlQueryRuntime returnRuntime = runtime;
                    afterReturn = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(afterReturn, ((System.Xml.XPath.XPathItem)(System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue(System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(System.Xml.Xsl.Runtime.XsltConvert.ToString(@string), "\r"), 1, runtime))));
                    t(returnRuntime, afterReturn);
                }
                else {
                    output.WriteString(System.Xml.Xsl.Runtime.XsltConvert.ToString(@string));
                }
            }
        }
    }
    
    /// <summary>
    /// Removes trailing characters one at a time for as long as dropping the last character leaves
    /// the normalize-space value unchanged, which holds for trailing whitespace; the rest is then
    /// written. Example: "ab  " becomes "ab " and then "ab", and stops there because normalizing
    /// "a" differs from "ab", so "ab" is written. Empty or whitespace-only input is written
    /// unchanged.
    /// </summary>
    private static void u(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, string @string) {
        System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        // XPath substring is 1-based, so substring(s, 1, length - 1) is every character except the
        // last.
        if ((((@string.Length != 0) && !string.Equals(System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(@string), "")) 
                    && string.Equals(System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(System.Xml.Xsl.Runtime.XsltFunctions.Substring(@string, 1, (System.Xml.Xsl.Runtime.XsltConvert.ToDouble(@string.Length) - 1))), System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(@string)))) {
            u(runtime, System.Xml.Xsl.Runtime.XsltFunctions.Substring(@string, 1, (System.Xml.Xsl.Runtime.XsltConvert.ToDouble(@string.Length) - 1)));
        }
        else {
            output.WriteString(@string);
        }
    }
    
    /// <summary>
    /// Writes the node's text with every occurrence of newlinefix_intern's value replaced by
    /// newline's value, leaving the scan to y. It is the last stage of s.
    /// </summary>
    private static void v(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator @string) {
        System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        System.Xml.Xsl.Runtime.XmlQueryRuntime replaceRuntime = runtime;
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence stringSequence = default;
        stringSequence = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(stringSequence, @string);
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence textInput = stringSequence;
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence fixSequence = default;
        fixSequence = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(fixSequence, newlinefix_intern(runtime));
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence searchInput = fixSequence;
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence newlineSequence = default;
        newlineSequence = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(newlineSequence, newline(runtime));
        y(replaceRuntime, textInput, searchInput, newlineSequence);
    }
    
    /// <summary>
    /// Upper-cases by translate: each character of the first list becomes the one at the same
    /// position in the second. The lists cover ASCII letters and a set of Latin accented letters;
    /// other characters pass unchanged, so "müller-ß" becomes "MÜLLER-ß".
    /// </summary>
    private static void w(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> text) {
        System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        output.WriteStringUnchecked(System.Xml.Xsl.Runtime.XsltFunctions.Translate(System.Xml.Xsl.Runtime.XsltConvert.ToString(text), "abcdefghijklmnopqrstuvwxyzàáâãäåæçèéêëìíîïðñòóôõöøùúûüýþÿžšœ", "ABCDEFGHIJKLMNOPQRSTUVWXYZÀÁÂÃÄÅÆÇÈÉÊËÌÍÎÏÐÑÒÓÔÕÖØÙÚÛÜÝÞŸŽŠŒ"));
    }
    
    /// <summary>
    /// Inverse of w, using the same two lists swapped. "MÜLLER" becomes "müller", and characters
    /// outside the lists, such as digits, stay as they are.
    /// </summary>
    private static void x(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> text) {
        System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        output.WriteStringUnchecked(System.Xml.Xsl.Runtime.XsltFunctions.Translate(System.Xml.Xsl.Runtime.XsltConvert.ToString(text), "ABCDEFGHIJKLMNOPQRSTUVWXYZÀÁÂÃÄÅÆÇÈÉÊËÌÍÎÏÐÑÒÓÔÕÖØÙÚÛÜÝÞŸŽŠŒ", "abcdefghijklmnopqrstuvwxyzàáâãäåæçèéêëìíîïðñòóôõöøùúûüýþÿžšœ"));
    }
    
    /// <summary>
    /// Replace-all by recursion. It writes the text before the first occurrence of replace, then
    /// by, then recurses on the text after that occurrence. When a check fails or no occurrence is
    /// left, the remaining text is written unchanged. Traced with every check passing, text
    /// "a;b;c", replace ";" and by ", " write "a", ", ", "b", ", ", "c". Recursion depth grows by
    /// one per occurrence.
    /// </summary>
    private static void y(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> text, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> replace, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> by) {
        System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        System.Xml.Xsl.Runtime.XmlQueryItemSequence emptyForReplace = default, emptyForText = default, remainder = default;
        // An item list that converts to false, such as an empty one, skips all replacing and
        // writes the text as is.
        if (System.Xml.Xsl.Runtime.XsltConvert.ToBoolean(replace)) {
            System.Xml.Xsl.Runtime.XsltLibrary replaceLibrary = runtime.XsltFunctions;
            double replaceOperator = 1;
            System.Collections.Generic.IList<System.Xml.XPath.XPathItem> replaceInput = replace;
            emptyForReplace = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(emptyForReplace, ((System.Xml.XPath.XPathItem)(System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 1, runtime))));
            // replace and then text each go through the same EqualityOperator test against a
            // one-item empty-string sequence. Replacing starts only if both tests pass and text
            // also converts to true.
            if ((replaceLibrary.EqualityOperator(replaceOperator, replaceInput, emptyForReplace) && System.Xml.Xsl.Runtime.XsltConvert.ToBoolean(text))) {
                System.Xml.Xsl.Runtime.XsltLibrary textLibrary = runtime.XsltFunctions;
                double textOperator = 1;
                System.Collections.Generic.IList<System.Xml.XPath.XPathItem> textInput = text;
                emptyForText = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(emptyForText, ((System.Xml.XPath.XPathItem)(System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 1, runtime))));
                // Contains is checked before cutting, so SubstringBefore and SubstringAfter find
                // the search string in this branch.
                if ((textLibrary.EqualityOperator(textOperator, textInput, emptyForText) && System.Xml.Xsl.Runtime.XsltFunctions.Contains(System.Xml.Xsl.Runtime.XsltConvert.ToString(text), System.Xml.Xsl.Runtime.XsltConvert.ToString(replace)))) {
                    output.WriteString(System.Xml.Xsl.Runtime.XsltFunctions.SubstringBefore(System.Xml.Xsl.Runtime.XsltConvert.ToString(text), System.Xml.Xsl.Runtime.XsltConvert.ToString(replace)));
                    output.WriteString(System.Xml.Xsl.Runtime.XsltConvert.ToString(by));
                    System.Xml.Xsl.Runtime.XmlQueryRuntime recurseRuntime = runtime;
                    // The remainder is wrapped as a new atomic string item because the recursive
                    // call takes an item list, not a string.
                    remainder = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(remainder, ((System.Xml.XPath.XPathItem)(System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue(System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(System.Xml.Xsl.Runtime.XsltConvert.ToString(text), System.Xml.Xsl.Runtime.XsltConvert.ToString(replace)), 1, runtime))));
                    y(recurseRuntime, remainder, replace, by);
                }
                else {
                    output.WriteString(System.Xml.Xsl.Runtime.XsltConvert.ToString(text));
                }
            }
            else {
                output.WriteString(System.Xml.Xsl.Runtime.XsltConvert.ToString(text));
            }
        }
        else {
            output.WriteString(System.Xml.Xsl.Runtime.XsltConvert.ToString(text));
        }
    }
    
    /// <summary>
    /// Wraps a copy of contactItem in a ContactItem element whose id attribute holds id's string
    /// value. The attribute is written before the copy because attributes must come before child
    /// content.
    /// </summary>
    private static void z(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator id, System.Xml.XPath.XPathNavigator contactItem) {
        System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        output.WriteStartElementLocalName("ContactItem");
        output.WriteStartAttributeUnchecked("id");
        output.WriteStringUnchecked(id.Value);
        output.WriteEndAttributeUnchecked();
        output.XsltCopyOf(contactItem);
        output.WriteEndElement();
    }
    
    /// <summary>
    /// Maps type to an AddressType element: "CompanyAndPerson" gives "CompanyAndPersonData",
    /// "Person" gives "PersonData", and any other non-empty value, "Private" included, gives
    /// "CompanyData". An empty value writes nothing.
    /// </summary>
    private static void aa(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator type) {
        System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        if (!string.Equals(type.Value, "")) {
            output.WriteStartElementLocalName("AddressType");
            output.StartElementContentUnchecked();
            output.WriteStringUnchecked((string.Equals(type.Value, "CompanyAndPerson") ? "CompanyAndPersonData" : (string.Equals(type.Value, "Person") ? "PersonData" : "CompanyData")));
            output.WriteEndElement();
        }
    }
    
    /// <summary>
    /// Writes an Item element whose Key attribute is a prefix followed by key and whose content is
    /// text's value. Nothing is written when either text's value or key is empty.
    /// </summary>
    private static void ab(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, string key, System.Xml.XPath.XPathNavigator text) {
        System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        if (((!string.Equals(text.Value, "") && (key.Length != 0)) 
                    && !string.Equals(key, ""))) {
            output.WriteStartElementLocalName("Item");
            output.WriteStartAttributeUnchecked("Key");
            // The prefix is addressprovider_defaultExtendentFieldsPrefix's value when key occurs
            // in addressprovider_defaultExtendentFieldsIDs, and
            // addressprovider_dynamicExtendentFieldsPrefix's value otherwise. The test is
            // substring containment, so a key that is only part of a longer entry also counts.
            output.WriteStringUnchecked((System.Xml.Xsl.Runtime.XsltFunctions.Contains(addressprovider_defaultExtendentFieldsIDs(runtime), key) ? addressprovider_defaultExtendentFieldsPrefix(runtime).Value : addressprovider_dynamicExtendentFieldsPrefix(runtime).Value));
            output.WriteStringUnchecked(key);
            output.WriteEndAttributeUnchecked();
            output.StartElementContentUnchecked();
            output.WriteStringUnchecked(text.Value);
            output.WriteEndElement();
        }
    }
    
    /// <summary>
    /// Splits normalized text at each occurrence of newline_intern's value and writes the rows back
    /// with that separator, recursing once per separator. A row is written only when it is
    /// non-empty and either lastRowView is "true" or non-blank text follows it. Recursive calls
    /// pass an empty lastRowView and "1" as count. Traced with N as a separator that survives
    /// normalize-space and lastRowView "true", "aNbNc" writes "a", N, "b", N, and nothing for "c",
    /// because nothing follows it.
    /// </summary>
    private static void ac(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, string text, string lastRowView, System.Xml.XPath.XPathNavigator count) {
        System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        System.Xml.XPath.XPathNavigator normalized = default, firstRow = default;
        // The text is normalized on every call, so runs of whitespace collapse to single spaces
        // before the row split.
        normalized = runtime.TextRtfConstruction(System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(text), "file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Stylesheet/SearchProvider.xsl");
        // Without a separator the first row is the whole normalized text; with one, it is the
        // normalized part before the first separator.
        firstRow = runtime.TextRtfConstruction((System.Xml.Xsl.Runtime.XsltFunctions.Contains(normalized.Value, newline_intern(runtime).Value) ? System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(System.Xml.Xsl.Runtime.XsltFunctions.SubstringBefore(normalized.Value, newline_intern(runtime).Value)) : normalized.Value), "file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Stylesheet/SearchProvider.xsl");
        if (!string.Equals(firstRow.Value, "")) {
            if ((string.Equals(lastRowView, "true") || !string.Equals(System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(normalized.Value, newline_intern(runtime).Value)), ""))) {
                output.WriteString(firstRow.Value);
            }
        }
        // The separator is written whenever one exists, even when the row before it was
        // suppressed.
        if (System.Xml.Xsl.Runtime.XsltFunctions.Contains(normalized.Value, newline_intern(runtime).Value)) {
            output.WriteString(newline_intern(runtime).Value);
            ac(runtime, System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(normalized.Value, newline_intern(runtime).Value), "", runtime.TextRtfConstruction("1", "file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Stylesheet/SearchProvider.xsl"));
        }
    }
    
    /// <summary>
    /// Deletes every "\r" and turns every "\n" into the first character of newline_intern's value,
    /// then applies normalize-space. The translations run first because normalize-space would
    /// otherwise turn the breaks into spaces before they could be mapped.
    /// </summary>
    private static void ad(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, string text) {
        System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        output.WriteString(System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(System.Xml.Xsl.Runtime.XsltFunctions.Translate(System.Xml.Xsl.Runtime.XsltFunctions.Translate(text, runtime.TextRtfConstruction("\r", "file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Stylesheet/SearchProvider.xsl").Value, ""), runtime.TextRtfConstruction("\n", "file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Stylesheet/SearchProvider.xsl").Value, newline_intern(runtime).Value)));
    }
    
    /// <summary>
    /// Writes a ContactViewOptions element whose attributes are the view flags with defaults filled
    /// in. query_addressattributes then writes inside the same element, after these attributes and
    /// before the element is closed.
    /// </summary>
    private static void ae(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator type, System.Xml.XPath.XPathNavigator addressingType, System.Xml.XPath.XPathNavigator showProviderLayout, System.Xml.XPath.XPathNavigator personOverFirm, System.Xml.XPath.XPathNavigator countryView, System.Xml.XPath.XPathNavigator countryCodeView, System.Xml.XPath.XPathNavigator salutationView, System.Xml.XPath.XPathNavigator salutationSeparatetLine, System.Xml.XPath.XPathNavigator secondNameView, System.Xml.XPath.XPathNavigator positionView, System.Xml.XPath.XPathNavigator interneAddress) {
        System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        output.WriteStartElementLocalName("ContactViewOptions");
        output.WriteStartAttributeUnchecked("SelectedAddress");
        // Only "Person" and "Private" select "Private"; every other type, including an empty one,
        // selects "Business".
        output.WriteStringUnchecked(((string.Equals(type.Value, "Person") || string.Equals(type.Value, "Private")) ? "Private" : "Business"));
        output.WriteEndAttributeUnchecked();
        output.WriteStartAttributeUnchecked("AddressingType");
        // An empty addressingType falls back to "An".
        output.WriteStringUnchecked((string.Equals(addressingType.Value, "") ? "An" : addressingType.Value));
        output.WriteEndAttributeUnchecked();
        output.WriteStartAttributeUnchecked("ShowProviderLayout");
        // Each simple flag keeps "true" only when the value is exactly "true"; "True", "1" or an
        // empty value all become "false".
        output.WriteStringUnchecked((string.Equals(showProviderLayout.Value, "true") ? showProviderLayout.Value : "false"));
        output.WriteEndAttributeUnchecked();
        output.WriteStartAttributeUnchecked("PersonOverFirm");
        output.WriteStringUnchecked((string.Equals(personOverFirm.Value, "true") ? personOverFirm.Value : "false"));
        output.WriteEndAttributeUnchecked();
        output.WriteStartAttributeUnchecked("CountryView");
        output.WriteStringUnchecked((string.Equals(countryView.Value, "true") ? countryView.Value : "false"));
        output.WriteEndAttributeUnchecked();
        output.WriteStartAttributeUnchecked("CountryCodeView");
        output.WriteStringUnchecked((string.Equals(countryCodeView.Value, "true") ? countryCodeView.Value : "false"));
        output.WriteEndAttributeUnchecked();
        output.WriteStartAttributeUnchecked("SalutationView");
        // An explicit "true" or "false" is kept. Any other value takes a default from type: "true"
        // for Person, Private, CompanyAndPerson and CompanyAndPersonData, and "false" otherwise.
        output.WriteStringUnchecked(((!string.Equals(salutationView.Value, "true") && !string.Equals(salutationView.Value, "false")) ? ((string.Equals(type.Value, "Person") || (string.Equals(type.Value, "Private") || (string.Equals(type.Value, "CompanyAndPerson") || string.Equals(type.Value, "CompanyAndPersonData")))) ? "true" : "false") : salutationView.Value));
        output.WriteEndAttributeUnchecked();
        output.WriteStartAttributeUnchecked("SalutationSeparatetLine");
        // The default here is "true" only for Person and Private, so CompanyAndPerson gets "false"
        // for this attribute although it gets "true" for SalutationView.
        output.WriteStringUnchecked(((!string.Equals(salutationSeparatetLine.Value, "true") && !string.Equals(salutationSeparatetLine.Value, "false")) ? ((string.Equals(type.Value, "Person") || string.Equals(type.Value, "Private")) ? "true" : "false") : salutationSeparatetLine.Value));
        output.WriteEndAttributeUnchecked();
        output.WriteStartAttributeUnchecked("SecondNameView");
        output.WriteStringUnchecked((string.Equals(secondNameView.Value, "true") ? secondNameView.Value : "false"));
        output.WriteEndAttributeUnchecked();
        // The arguments reach query_addressattributes in the reverse order of this method's
        // parameters, interneAddress first and type last. positionView is passed on there and is
        // not written here.
        query_addressattributes(runtime, interneAddress, positionView, secondNameView, salutationSeparatetLine, salutationView, countryCodeView, countryView, personOverFirm, showProviderLayout, addressingType, type);
        output.WriteEndElement();
    }
    
    /// <summary>
    /// Writes a GlobalViewOptions element with the fixed attributes OutputFilter "all" and
    /// MergeAddressList "false".
    /// </summary>
    private static void af(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime) {
        System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        output.WriteStartElementLocalName("GlobalViewOptions");
        output.WriteStartAttributeUnchecked("OutputFilter");
        output.WriteStringUnchecked("all");
        output.WriteEndAttributeUnchecked();
        output.WriteStartAttributeUnchecked("MergeAddressList");
        output.WriteStringUnchecked("false");
        output.WriteEndAttributeUnchecked();
        output.WriteEndElement();
    }
    
    /// <summary>
    /// Runs ApplyFunctions on text into a temporary fragment and writes to the caller's output only
    /// the part of the fragment's string value before "##ENDFUNCTION##". If that marker is absent,
    /// substring-before yields an empty string and nothing visible is written.
    /// </summary>
    private static void ag(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> text, System.Xml.XPath.XPathNavigator functions, string lcid) {
        System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        // The caller's writer is saved because StartRtfConstruction replaces output with the
        // fragment's writer.
        System.Xml.Xsl.Runtime.XmlQueryOutput resultOutput = output;
        runtime.StartRtfConstruction("file:///c:/Users/devuser/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl", out output);
        System.Xml.Xsl.Runtime.XmlQueryItemSequence firstEmpty = default, secondEmpty = default;
        // ApplyFunctions receives two separate one-item sequences, each holding an empty string,
        // as its last two arguments.
        firstEmpty = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(firstEmpty, ((System.Xml.XPath.XPathItem)(System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 1, runtime))));
        secondEmpty = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(secondEmpty, ((System.Xml.XPath.XPathItem)(System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 1, runtime))));
        ApplyFunctions(runtime, text, functions, lcid, firstEmpty, secondEmpty);
        System.Xml.XPath.XPathNavigator result = runtime.EndRtfConstruction(out output);
        // The result goes to the saved writer because output, after EndRtfConstruction, is
        // whatever writer that call restores.
        resultOutput.WriteString(System.Xml.Xsl.Runtime.XsltFunctions.SubstringBefore(result.Value, "##ENDFUNCTION##"));
    }
}

#pragma warning restore 1591
