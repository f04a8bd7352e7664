/*
 * Turns delimited strings into XML on the query runtime's output writer, with each method writing
 * straight to runtime.Output rather than returning values. af splits a snippet string into Snippet
 * elements, and ag splits a separated list into Item/Key/Value elements; both call themselves on
 * the text that remains after each piece. aj, ak and ai write a value either as copied items or
 * inside a raw CDATA section, formatted by element type. al, am and an convert between dotted
 * day-first dates and dashed year-first dates, and pass any other input through unchanged.
 */
#pragma warning disable 1591

public static partial class ScriptToCustomDataPart
{

    /// <summary>
    /// Expects snippet text shaped like "##StartSnippet::...#ID:x#TYPE:y#CONTENT:z#EndSnippet##",
    /// possibly several in a row. It writes one Snippet element for the first one and then calls
    /// itself on whatever follows "#EndSnippet##".
    /// </summary>
    private static void af(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> snippets, System.Xml.XPath.XPathNavigator type)
    {
        System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        // SubstringAfter and SubstringBefore match the first occurrence, so only the first snippet
        // in the string is read here. Without the start marker, content, type and id all receive
        // the whole string unchanged.
        System.Xml.XPath.XPathNavigator snippetContent = runtime.TextRtfConstruction((System.Xml.Xsl.Runtime.XsltFunctions.Contains(System.Xml.Xsl.Runtime.XsltConvert.ToString(snippets), "##StartSnippet::") ? System.Xml.Xsl.Runtime.XsltFunctions.SubstringBefore(System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(System.Xml.Xsl.Runtime.XsltConvert.ToString(snippets), "#CONTENT:"), "#EndSnippet##") : System.Xml.Xsl.Runtime.XsltConvert.ToString(snippets)), "file:///c:/Users/jdoe/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/CustomXmlPart.xsl");
        System.Xml.XPath.XPathNavigator snippetType = runtime.TextRtfConstruction((System.Xml.Xsl.Runtime.XsltFunctions.Contains(System.Xml.Xsl.Runtime.XsltConvert.ToString(snippets), "##StartSnippet::") ? System.Xml.Xsl.Runtime.XsltFunctions.SubstringBefore(System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(System.Xml.Xsl.Runtime.XsltConvert.ToString(snippets), "#TYPE:"), "#CONTENT:") : System.Xml.Xsl.Runtime.XsltConvert.ToString(snippets)), "file:///c:/Users/jdoe/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/CustomXmlPart.xsl");
        // For "##StartSnippet::#ID:7#TYPE:text#CONTENT:hi#EndSnippet##" the id is "7", the type is
        // "text" and the content is "hi".
        System.Xml.XPath.XPathNavigator snippetId = runtime.TextRtfConstruction((System.Xml.Xsl.Runtime.XsltFunctions.Contains(System.Xml.Xsl.Runtime.XsltConvert.ToString(snippets), "##StartSnippet::") ? System.Xml.Xsl.Runtime.XsltFunctions.SubstringBefore(System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(System.Xml.Xsl.Runtime.XsltConvert.ToString(snippets), "#ID:"), "#TYPE:") : System.Xml.Xsl.Runtime.XsltConvert.ToString(snippets)), "file:///c:/Users/jdoe/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/CustomXmlPart.xsl");
        if (System.Xml.Xsl.Runtime.XsltConvert.ToBoolean(snippets))
        {
            System.Xml.Xsl.Runtime.XmlQueryItemSequence emptySequence = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(null, System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
            // Opcode 1 is the XPath not-equal comparison, so together with the boolean test above,
            // an empty string or empty sequence produces no element.
            if (runtime.XsltFunctions.EqualityOperator(1d, snippets, emptySequence))
            {
                output.WriteStartElementLocalName("Snippet");
                // The blank test uses the normalized value, but the attribute receives the raw
                // value, so surrounding whitespace is kept.
                if (!string.Equals(System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(snippetId.Value), ""))
                {
                    output.WriteStartAttributeUnchecked("id");
                    output.WriteStringUnchecked(snippetId.Value);
                    output.WriteEndAttributeUnchecked();
                }
                if (!string.Equals(System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(snippetType.Value), ""))
                {
                    output.WriteStartAttributeUnchecked("type");
                    output.WriteStringUnchecked(snippetType.Value);
                    output.WriteEndAttributeUnchecked();
                }
                if (!string.Equals(System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(snippetContent.Value), ""))
                {
                    System.Xml.Xsl.Runtime.XmlQueryNodeSequence contentSequence = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(null, snippetContent);
                    System.Xml.Xsl.Runtime.XmlQueryItemSequence lineBreakSequence = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(null, System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
                    // The content goes through aj with an empty line-break flag, using the type
                    // passed in by the caller, not the parsed snippet type.
                    aj(runtime, type, contentSequence, lineBreakSequence);
                } // end if
                output.WriteEndElement();
            } // end if
        } // end if
        if (System.Xml.Xsl.Runtime.XsltConvert.ToBoolean(snippets))
        {
            if (!string.Equals(System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(System.Xml.Xsl.Runtime.XsltConvert.ToString(snippets)), ""))
            {
                // Recursion continues only if another start marker follows the first end marker.
                // Trailing text without a marker is dropped, and the recursive call ends the chain
                // when nothing is left.
                if (System.Xml.Xsl.Runtime.XsltFunctions.Contains(System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(System.Xml.Xsl.Runtime.XsltConvert.ToString(snippets), "#EndSnippet##"), "##StartSnippet::"))
                {
                    System.Xml.Xsl.Runtime.XmlQueryItemSequence remainingSnippets = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(null, System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue(System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(System.Xml.Xsl.Runtime.XsltConvert.ToString(snippets), "#EndSnippet##"), 1, runtime));
                    af(runtime, remainingSnippets, type);
                } // end if
            } // end if
        } // end if
    }

    /// <summary>
    /// Walks content and keys in step, both split on the combo-box separator. For each piece it
    /// writes Item, containing Key and Value elements that each hold a "string" child, and then
    /// calls itself with the remainder and count plus one.
    /// </summary>
    private static void ag(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator type, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> content, string keys, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> count)
    {
        System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        // The key is the text of keys up to the first separator, or all of keys when no separator
        // is present.
        System.Xml.XPath.XPathNavigator key = runtime.TextRtfConstruction((System.Xml.Xsl.Runtime.XsltFunctions.Contains(keys, custompart_comboBoxSeparator_intern(runtime).Value) ? System.Xml.Xsl.Runtime.XsltFunctions.SubstringBefore(keys, custompart_comboBoxSeparator_intern(runtime).Value) : keys), "file:///c:/Users/jdoe/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/CustomXmlPart.xsl");
        if (System.Xml.Xsl.Runtime.XsltConvert.ToBoolean(content))
        {
            System.Xml.Xsl.Runtime.XmlQueryItemSequence emptySequence = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(null, System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
            // Opcode 1 is not-equal, so an empty current piece produces no Item, while the
            // recursion below still runs.
            if (runtime.XsltFunctions.EqualityOperator(1d, content, emptySequence))
            {
                output.WriteStartElementLocalName("Item");
                output.WriteStartElementLocalName("Key");
                // With no key for this position, the key is built as "key" followed by the string
                // form of count. For example, count 3 gives "key3".
                if (string.Equals(key.Value, ""))
                {
                    System.Xml.XPath.XPathNavigator keyElementName = runtime.TextRtfConstruction("string", "file:///c:/Users/jdoe/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/CustomXmlPart.xsl");
                    System.Xml.Xsl.Runtime.XmlQueryItemSequence generatedKey = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(null, System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue(string.Concat("key", System.Xml.Xsl.Runtime.XsltConvert.ToString(count)), 1, runtime));
                    ai(runtime, keyElementName, type, generatedKey, "");
                }
                else
                {
                    System.Xml.XPath.XPathNavigator keyElementName = runtime.TextRtfConstruction("string", "file:///c:/Users/jdoe/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/CustomXmlPart.xsl");
                    System.Xml.Xsl.Runtime.XmlQueryNodeSequence keySequence = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(null, key);
                    ai(runtime, keyElementName, type, keySequence, "");
                } // end if
                output.WriteEndElement();
                output.WriteStartElementLocalName("Value");
                System.Xml.XPath.XPathNavigator valueElementName = runtime.TextRtfConstruction("string", "file:///c:/Users/jdoe/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/CustomXmlPart.xsl");
                // The value is the content piece before the first separator; the text after it is
                // handled by the recursive call.
                System.Xml.Xsl.Runtime.XmlQueryNodeSequence valueSequence = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(null, runtime.TextRtfConstruction((System.Xml.Xsl.Runtime.XsltFunctions.Contains(System.Xml.Xsl.Runtime.XsltConvert.ToString(content), custompart_comboBoxSeparator_intern(runtime).Value) ? System.Xml.Xsl.Runtime.XsltFunctions.SubstringBefore(System.Xml.Xsl.Runtime.XsltConvert.ToString(content), custompart_comboBoxSeparator_intern(runtime).Value) : System.Xml.Xsl.Runtime.XsltConvert.ToString(content)), "file:///c:/Users/jdoe/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/CustomXmlPart.xsl"));
                ai(runtime, valueElementName, type, valueSequence, "");
                output.WriteEndElement();
                output.WriteEndElement();
            } // end if
        } // end if
        // Recursion stops once the content holds no separator. Keys are split in parallel, so once
        // keys runs out, the later items get generated keys.
        if (System.Xml.Xsl.Runtime.XsltFunctions.Contains(System.Xml.Xsl.Runtime.XsltConvert.ToString(content), custompart_comboBoxSeparator_intern(runtime).Value))
        {
            System.Xml.Xsl.Runtime.XmlQueryItemSequence remainingContent = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(null, System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue(System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(System.Xml.Xsl.Runtime.XsltConvert.ToString(content), custompart_comboBoxSeparator_intern(runtime).Value), 1, runtime));
            string remainingKeys = System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(keys, custompart_comboBoxSeparator_intern(runtime).Value);
            // Count is passed as a double atomic value, converted from the incoming count and
            // increased by one.
            System.Xml.Xsl.Runtime.XmlQueryItemSequence nextCount = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(null, System.Xml.Xsl.Runtime.XmlILStorageConverter.DoubleToAtomicValue(System.Xml.Xsl.Runtime.XsltConvert.ToDouble(count) + 1d, 2, runtime));
            ag(runtime, type, remainingContent, remainingKeys, nextCount);
        } // end if
    }

    /// <summary>
    /// Writes only the text after the last ".". Each call removes everything up to the first dot,
    /// so "a.b.c" recurses to "b.c", then to "c", and writes "c".
    /// </summary>
    private static void ah(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> content)
    {
        System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        if (System.Xml.Xsl.Runtime.XsltFunctions.Contains(System.Xml.Xsl.Runtime.XsltConvert.ToString(content), "."))
        {
            System.Xml.Xsl.Runtime.XmlQueryItemSequence remainingContent = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(null, System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue(System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(System.Xml.Xsl.Runtime.XsltConvert.ToString(content), "."), 1, runtime));
            ah(runtime, remainingContent);
        }
        else
        {
            output.WriteString(System.Xml.Xsl.Runtime.XsltConvert.ToString(content));
        } // end if
    }

    /// <summary>
    /// Wraps aj's output in an element whose name is taken from elementName at run time. The
    /// line-break flag string is wrapped into a one-item sequence before it is passed on.
    /// </summary>
    private static void ai(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator elementName, System.Xml.XPath.XPathNavigator type, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> content, string contentEliminateStartLineBreak)
    {
        System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        output.WriteStartElementComputed(elementName.Value, 1);
        System.Xml.Xsl.Runtime.XmlQueryItemSequence lineBreakSequence = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(null, System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue(contentEliminateStartLineBreak, 1, runtime));
        aj(runtime, type, content, lineBreakSequence);
        output.WriteEndElement();
    }

    /// <summary>
    /// Writes content either as is or inside a CDATA section, depending on whether its string form
    /// already contains a CDATA opener.
    /// </summary>
    private static void aj(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator type, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> content, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> contentEliminateStartLineBreak)
    {
        System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        // Checking for "![CDATA[" keeps a CDATA section from being nested inside another one.
        if (System.Xml.Xsl.Runtime.XsltFunctions.Contains(System.Xml.Xsl.Runtime.XsltConvert.ToString(content), "![CDATA["))
        {
            for (int index = 0; index < content.Count; index++)
            {
                System.Xml.XPath.XPathItem item = content[index];
                if (item.IsNode)
                {
                    // Nodes are copied deep with XsltCopyOf, and atomic items are written as text.
                    output.XsltCopyOf((System.Xml.XPath.XPathNavigator)item);
                }
                else
                {
                    output.WriteString(System.Xml.Xsl.Runtime.XsltConvert.ToString(item));
                } // end if
            }
        }
        else
        {
            // WriteRaw emits the delimiters unescaped, so ak's output ends up between a literal
            // "<![CDATA[" and "]]>".
            output.WriteRaw("<![CDATA[");
            ak(runtime, type, content, contentEliminateStartLineBreak);
            output.WriteRaw("]]>");
        } // end else
    }

    /// <summary>
    /// Chooses a formatting by comparing type.Value with the text, image, combo-box and time type
    /// values, in that order. Any other type writes the content string as it is.
    /// </summary>
    private static void ak(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator type, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> content, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> contentEliminateStartLineBreak)
    {
        System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        if (string.Equals(type.Value, custompart_textElementTyp(runtime).Value))
        {
            System.Xml.Xsl.Runtime.XmlQueryNodeSequence emptyTextSequence = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(null, custompart_textElementEmpty(runtime));
            // Opcode 0 is equality: content equal to the empty-text value is written directly, and
            // everything else goes to ap together with the line-break flag.
            if (runtime.XsltFunctions.EqualityOperator(0d, content, emptyTextSequence))
            {
                output.WriteString(System.Xml.Xsl.Runtime.XsltConvert.ToString(content));
            } // end if
            else
            {
                ap(runtime, content, contentEliminateStartLineBreak);
            } // end else
        }
        else if (string.Equals(type.Value, custompart_imageElementTyp(runtime).Value))
        {
            // Image content is written unchanged as a string.
            output.WriteString(System.Xml.Xsl.Runtime.XsltConvert.ToString(content));
        }
        else if (string.Equals(type.Value, custompart_cbbElementTyp(runtime).Value))
        {
            if (System.Xml.Xsl.Runtime.XsltConvert.ToBoolean(content))
            {
                System.Xml.Xsl.Runtime.XmlQueryItemSequence emptySequence = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(null, System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
                if (runtime.XsltFunctions.EqualityOperator(1d, content, emptySequence))
                {
                    // Only the first line, the text before the first newline value, is written for
                    // a combo box, and only when the content is non-empty.
                    output.WriteString(runtime.TextRtfConstruction((System.Xml.Xsl.Runtime.XsltFunctions.Contains(System.Xml.Xsl.Runtime.XsltConvert.ToString(content), newline_intern(runtime).Value) ? System.Xml.Xsl.Runtime.XsltFunctions.SubstringBefore(System.Xml.Xsl.Runtime.XsltConvert.ToString(content), newline_intern(runtime).Value) : System.Xml.Xsl.Runtime.XsltConvert.ToString(content)), "file:///c:/Users/jdoe/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/CustomXmlPart.xsl").Value);
                } // end if
            } // end if
            // The remaining lines become Item entries through ag, starting with no keys and an
            // empty count, so every key there is generated.
            if (System.Xml.Xsl.Runtime.XsltFunctions.Contains(System.Xml.Xsl.Runtime.XsltConvert.ToString(content), newline_intern(runtime).Value))
            {
                System.Xml.Xsl.Runtime.XmlQueryItemSequence remainingContent = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(null, System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue(System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(System.Xml.Xsl.Runtime.XsltConvert.ToString(content), newline_intern(runtime).Value), 1, runtime));
                System.Xml.Xsl.Runtime.XmlQueryItemSequence startCount = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(null, System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
                ag(runtime, type, remainingContent, "", startCount);
            } // end if
        }
        else
        {
            string text;
            if (string.Equals(type.Value, custompart_timeElementTyp(runtime).Value))
            {
                // A time value defaults to this fixed string and is replaced only when the content
                // is non-empty and not equal to "".
                text = "1901-01-01T00:00:00Z";
                if (System.Xml.Xsl.Runtime.XsltConvert.ToBoolean(content))
                {
                    System.Xml.Xsl.Runtime.XmlQueryItemSequence emptySequence = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(null, System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
                    if (runtime.XsltFunctions.EqualityOperator(1d, content, emptySequence))
                    {
                        text = System.Xml.Xsl.Runtime.XsltConvert.ToString(content);
                    } // end if
                } // end if
            }
            else
            {
                text = System.Xml.Xsl.Runtime.XsltConvert.ToString(content);
            } // end if
            output.WriteString(text);
        } // end if
    }

    /// <summary>
    /// Dates that already contain "T" or "-" are written unchanged, and only dotted dates are
    /// converted by am. Anything else is also written unchanged.
    /// </summary>
    private static void al(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator date)
    {
        System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        if (System.Xml.Xsl.Runtime.XsltFunctions.Contains(date.Value, "T") || System.Xml.Xsl.Runtime.XsltFunctions.Contains(date.Value, "-"))
        {
            output.WriteString(date.Value);
        } // end if
        else if (System.Xml.Xsl.Runtime.XsltFunctions.Contains(date.Value, "."))
        {
            am(runtime, date);
        }
        else
        {
            output.WriteString(date.Value);
        } // end if
    }

    /// <summary>
    /// Rearranges a day-first dotted date of at most 19 characters, such as "31.12.2020 13:45:30",
    /// into "2020-12-31T13:45:30". It uses XPath Substring, which counts from 1.
    /// </summary>
    private static void am(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator date)
    {
        System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        // An empty value, the exact string "01.01.4501 00:00:00", or a value longer than 19
        // characters falls through to the else branch and is written unchanged.
        if (!string.Equals(date.Value, "") && !string.Equals(date.Value, "01.01.4501 00:00:00") && System.Xml.Xsl.Runtime.XsltFunctions.Contains(date.Value, ".") && date.Value.Length <= 19)
        {
            // Characters 7 to 10 give the year, characters 4 to 5 the month, and characters 1 to 2
            // the day.
            output.WriteString(System.Xml.Xsl.Runtime.XsltFunctions.Substring(date.Value, 7d, 4d));
            output.WriteString("-");
            output.WriteString(System.Xml.Xsl.Runtime.XsltFunctions.Substring(date.Value, 4d, 2d));
            output.WriteString("-");
            output.WriteString(System.Xml.Xsl.Runtime.XsltFunctions.Substring(date.Value, 1d, 2d));
            // A value of up to 11 characters is treated as a date only, so "31.12.2020" becomes
            // "2020-12-31T00:00:00".
            if (date.Value.Length <= 11)
            {
                output.WriteString("T00:00:00");
            } // end if
            else if (date.Value.Length <= 17)
            {
                output.WriteString("T");
                // Values of 12 to 17 characters carry hours and minutes. For "31.12.2020 13:45",
                // characters 12 to 16 give "13:45", and ":00" is appended for the seconds.
                output.WriteString(System.Xml.Xsl.Runtime.XsltFunctions.Substring(date.Value, 12d, 5d));
                output.WriteString(":00");
            }
            else if (date.Value.Length <= 19)
            {
                output.WriteString("T");
                // Values of 18 or 19 characters use eight characters from position 12 as the full
                // time, so no seconds are added.
                output.WriteString(System.Xml.Xsl.Runtime.XsltFunctions.Substring(date.Value, 12d, 8d));
            } // end if
        }
        else
        {
            output.WriteString(date.Value);
        } // end else
    }

    /// <summary>
    /// Does the reverse of am, turning a dashed year-first date into day-first dotted form. For
    /// example, "2020-12-31T13:45" becomes "31.12.2020 13:45:00". Inputs that are not converted are
    /// written unchanged.
    /// </summary>
    private static void an(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> date)
    {
        System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        bool converted = false;
        if (System.Xml.Xsl.Runtime.XsltConvert.ToBoolean(date))
        {
            System.Xml.Xsl.Runtime.XmlQueryItemSequence emptySequence = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(null, System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
            // Opcode 1 is not-equal, so empty input skips conversion and is written unchanged by
            // the fallback at the end.
            if (runtime.XsltFunctions.EqualityOperator(1d, date, emptySequence))
            {
                if (System.Xml.Xsl.Runtime.XsltFunctions.Contains(System.Xml.Xsl.Runtime.XsltConvert.ToString(date), "-") || System.Xml.Xsl.Runtime.XsltFunctions.Contains(System.Xml.Xsl.Runtime.XsltConvert.ToString(date), "-"))
                {
                    // Conversion is limited to at most 20 characters. A 20-character value gets
                    // only its date part written, because none of the time branches below matches
                    // that length.
                    if (System.Xml.Xsl.Runtime.XsltConvert.ToString(date).Length <= 20)
                    {
                        // Characters 9 to 10 give the day, characters 6 to 7 the month, and
                        // characters 1 to 4 the year.
                        output.WriteString(System.Xml.Xsl.Runtime.XsltFunctions.Substring(System.Xml.Xsl.Runtime.XsltConvert.ToString(date), 9d, 2d));
                        output.WriteString(".");
                        output.WriteString(System.Xml.Xsl.Runtime.XsltFunctions.Substring(System.Xml.Xsl.Runtime.XsltConvert.ToString(date), 6d, 2d));
                        output.WriteString(".");
                        output.WriteString(System.Xml.Xsl.Runtime.XsltFunctions.Substring(System.Xml.Xsl.Runtime.XsltConvert.ToString(date), 1d, 4d));
                        // A plain "2020-12-31" of 10 characters gets " 00:00:00" appended.
                        if (System.Xml.Xsl.Runtime.XsltConvert.ToString(date).Length <= 10)
                        {
                            output.WriteString(" 00:00:00");
                        } // end if
                        else if (System.Xml.Xsl.Runtime.XsltConvert.ToString(date).Length <= 16)
                        {
                            output.WriteString(" ");
                            // For 11 to 16 characters, the five characters at position 12 are the
                            // hours and minutes, and zero seconds are added.
                            output.WriteString(System.Xml.Xsl.Runtime.XsltFunctions.Substring(System.Xml.Xsl.Runtime.XsltConvert.ToString(date), 12d, 5d));
                            output.WriteString(":00");
                        }
                        else if (System.Xml.Xsl.Runtime.XsltConvert.ToString(date).Length <= 19)
                        {
                            output.WriteString(" ");
                            output.WriteString(System.Xml.Xsl.Runtime.XsltFunctions.Substring(System.Xml.Xsl.Runtime.XsltConvert.ToString(date), 12d, 8d));
                        } // end if
                        // This flag blocks the fallback below, so a converted date is never also
                        // written in its original form.
                        converted = true;
                    } // end if
                } // end if
            } // end if
        } // end if
        if (!converted)
        {
            output.WriteString(System.Xml.Xsl.Runtime.XsltConvert.ToString(date));
        } // end if
    }
}
