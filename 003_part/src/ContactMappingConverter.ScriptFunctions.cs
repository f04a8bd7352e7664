/*
 * Runs a named chain of text transformations over a value for an XSLT runtime. ApplyFunctions
 * collects the attributes of a functions element whose qualified names start with "f" and
 * dispatches each one, by name prefix, to a helper here or to script extension methods. Each
 * helper writes its result to the runtime output, and ApplyFunctions captures that output as a
 * fragment. That fragment becomes the text for a recursive call, along with the function's
 * position and the total count. Some helpers call methods on the early-bound script object 0, and
 * any null they return raises a runtime exception.
 */
#pragma warning disable 1591

/// <summary>
///Transform Class
///</summary>
public static partial class ContactMappingConverter {
    
    // Applies each function attribute (name starting with "f") of the functions node to the text in turn
    private static void ApplyFunctions(System.Xml.Xsl.Runtime.XmlQueryRuntime @as, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> text, System.Xml.XPath.XPathNavigator functions, string lcid, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> count, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> last) {
        // If the functions node's string value starts with a double-quote character, no function
        // runs and only query_endfunction is called. Otherwise each matching attribute is applied
        // to text, and each result is fed back into ApplyFunctions with its position and the
        // function total. The count and last arguments carry those values between calls.
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence functionNodes = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.Xsl.Runtime.AttributeIterator attributes = default(System.Xml.Xsl.Runtime.AttributeIterator);
        // Holds the current 1-based position as a number so it can be compared with the count
        // passed in by the calling level.
        System.Xml.Xsl.Runtime.XmlQueryItemSequence seqTmp = default(System.Xml.Xsl.Runtime.XmlQueryItemSequence);
        // Result fragment of the latest applied function; kept across iterations so CreateOrReuse
        // can recycle its storage.
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence seqTmp_lb = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.Xsl.Runtime.XmlQueryItemSequence positionSeq = default(System.Xml.Xsl.Runtime.XmlQueryItemSequence);
        System.Xml.Xsl.Runtime.XmlQueryItemSequence lastSeq = default(System.Xml.Xsl.Runtime.XmlQueryItemSequence);
        System.Xml.Xsl.Runtime.XmlQueryItemSequence replaceFromSeq = default(System.Xml.Xsl.Runtime.XmlQueryItemSequence);
        System.Xml.Xsl.Runtime.XmlQueryItemSequence replaceToSeq = default(System.Xml.Xsl.Runtime.XmlQueryItemSequence);
        // StartRtfConstruction replaces this through its out parameter, so the case branches below
        // write into the fragment being built.
        System.Xml.Xsl.Runtime.XmlQueryOutput output = @as.Output;
        // Choose:
        if (System.Xml.Xsl.Runtime.XsltFunctions.StartsWith(functions.Value, @"""")) {
            // When...
            // Nop
        }
        else {
            // When...
            functionNodes = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(functionNodes);
            // Collects, in document order, every attribute of the functions node set whose name
            // starts with "f". For example, with attributes id and fTrim, only fTrim is kept.
            System.Xml.Xsl.Runtime.XmlQueryNodeSequence tmp = functionNodes;
            for (int i_nb = 0; i_nb < (System.Xml.Xsl.Runtime.XsltConvert.ToNodeSet((System.Xml.XPath.XPathItem)functions)).Count; i_nb = (i_nb + 1)) {
                System.Xml.XPath.XPathNavigator current = (System.Xml.Xsl.Runtime.XsltConvert.ToNodeSet((System.Xml.XPath.XPathItem)functions))[i_nb];
                attributes.Create(current);
                while (attributes.MoveNext()) {
                    System.String tmp_a1 = attributes.Current.Prefix;
                    System.String tmp_c1 = attributes.Current.LocalName;
                    // The name tested is the qualified name, so a prefixed attribute such as
                    // p:fTrim starts with "p" and is not collected.
                    if (System.Xml.Xsl.Runtime.XsltFunctions.StartsWith(((tmp_a1.Length != 0) ? (tmp_a1 + ":" + tmp_c1) : tmp_c1), "f")) {
                        tmp.AddClone(attributes.Current);
                        tmp = functionNodes;
                    }
                }
            }
            // 1-based position of the function within functionNodes, passed down as the position
            // for the next level.
            System.Int32 pos = 0;
            for (int i_lb = 0; i_lb < functionNodes.Count; i_lb = (i_lb + 1)) {
                System.Xml.XPath.XPathNavigator current_lb = (functionNodes)[i_lb];
                pos = (pos + 1);
                // When count holds a true value, the position is compared with it and the
                // attribute is skipped if the comparison fails. On the first call, an empty count
                // converts to false and every attribute is processed.
                if (System.Xml.Xsl.Runtime.XsltConvert.ToBoolean(count)) {
                    seqTmp = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(seqTmp, System.Xml.Xsl.Runtime.XmlILStorageConverter.DoubleToAtomicValue(System.Xml.Xsl.Runtime.XsltConvert.ToDouble(pos), 2, @as));
                    if (!@as.XsltFunctions.RelationalOperator(4, seqTmp, count)) continue;
                }
                // Keeps the previous fragment so its storage can be reused when the new fragment
                // is stored.
                System.Xml.Xsl.Runtime.XmlQueryNodeSequence tmp_nb = seqTmp_lb;
                // Everything the dispatched helper writes from here until EndRtfConstruction is
                // captured as a fragment instead of going to the final output.
                @as.StartRtfConstruction("file:///c:/Users/developer/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl", out output);
                System.String tmp_a = current_lb.Prefix;
                System.String tmp_b = current_lb.LocalName;
                // Names are matched only by prefix, so suffixed names reach the same helper;
                // fSubstringBeforeOrEmpty goes to SubstringBefore with its full name. This test
                // and the fSubstringAfter test must come before fSubstring, which would also match
                // both.
                if (System.Xml.Xsl.Runtime.XsltFunctions.StartsWith(((tmp_a.Length != 0) ? (tmp_a + ":" + tmp_b) : tmp_b), "fSubstringBefore")) {
                    SubstringBefore(@as, text, current_lb, (((tmp_a.Length != 0) ? (tmp_a + ":" + tmp_b) : tmp_b)));
                }
                else {
                    System.String tmp_c = current_lb.Prefix;
                    System.String tmp_d = current_lb.LocalName;
                    if (System.Xml.Xsl.Runtime.XsltFunctions.StartsWith(((tmp_c.Length != 0) ? (tmp_c + ":" + tmp_d) : tmp_d), "fSubstringAfter")) {
                        SubstringAfter(@as, text, current_lb, (((tmp_c.Length != 0) ? (tmp_c + ":" + tmp_d) : tmp_d)));
                    }
                    else {
                        System.String tmp_e = current_lb.Prefix;
                        System.String tmp_f = current_lb.LocalName;
                        // Reached only for names starting with fSubstring that are neither Before
                        // nor After forms, for example fSubstring2.
                        if (System.Xml.Xsl.Runtime.XsltFunctions.StartsWith(((tmp_e.Length != 0) ? (tmp_e + ":" + tmp_f) : tmp_f), "fSubstring")) {
                            Substring(@as, text, current_lb);
                        }
                        else {
                            System.String tmp_g = current_lb.Prefix;
                            System.String tmp_h = current_lb.LocalName;
                            if (System.Xml.Xsl.Runtime.XsltFunctions.StartsWith(((tmp_g.Length != 0) ? (tmp_g + ":" + tmp_h) : tmp_h), "fCase")) {
                                // The attribute value is compared exactly, and the four checks are
                                // independent. A value such as "Upper" matches none of them, so
                                // nothing is written and the fragment is empty.
                                if (string.Equals(current_lb.Value, "upper")) {
                                    w(@as, text);
                                }
                                if (string.Equals(current_lb.Value, "lower")) {
                                    x(@as, text);
                                }
                                if (string.Equals(current_lb.Value, "lowerUnicode")) {
                                    System.Xml.Xsl.Runtime.XmlQueryOutput tmp_i = output;
                                    // Calls ToLowerCase on the early-bound script object with the
                                    // text as a string. A null result raises a runtime exception
                                    // instead of being written.
                                    System.String tmp_j = ((System.Xml.Xsl.CompiledQuery.Script1)@as.GetEarlyBoundObject(0)).ToLowerCase(System.Xml.Xsl.Runtime.XsltConvert.ToString(text));
                                    if (tmp_j == null) {
                                        @as.ThrowException("Extension functions cannot return null values.");
                                    }
                                    tmp_i.WriteStringUnchecked(tmp_j);
                                }
                                if (string.Equals(current_lb.Value, "upperUnicode")) {
                                    System.Xml.Xsl.Runtime.XmlQueryOutput tmp_k = output;
                                    System.String tmp_l = ((System.Xml.Xsl.CompiledQuery.Script1)@as.GetEarlyBoundObject(0)).ToUpperCase(System.Xml.Xsl.Runtime.XsltConvert.ToString(text));
                                    if (tmp_l == null) {
                                        @as.ThrowException("Extension functions cannot return null values.");
                                    }
                                    tmp_k.WriteStringUnchecked(tmp_l);
                                }
                            }
                            else {
                                System.String tmp_m = current_lb.Prefix;
                                System.String tmp_n = current_lb.LocalName;
                                if (System.Xml.Xsl.Runtime.XsltFunctions.StartsWith(((tmp_m.Length != 0) ? (tmp_m + ":" + tmp_n) : tmp_n), "fReplace")) {
                                    // Splits the value at its first comma: "a,b" gives "a" and
                                    // "b". Without a comma, both parts are empty strings, because
                                    // XPath substring-before and substring-after return empty when
                                    // the separator is absent.
                                    replaceFromSeq = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(replaceFromSeq, System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue(System.Xml.Xsl.Runtime.XsltFunctions.SubstringBefore(current_lb.Value, ","), 1, @as));
                                    replaceToSeq = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(replaceToSeq, System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue(System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(current_lb.Value, ","), 1, @as));
                                    y(@as, text, replaceFromSeq, replaceToSeq);
                                }
                                else {
                                    System.String tmp_o = current_lb.Prefix;
                                    System.String tmp_p = current_lb.LocalName;
                                    // Both spellings of the name are accepted for the same helper.
                                    if (System.Xml.Xsl.Runtime.XsltFunctions.StartsWith(((tmp_o.Length != 0) ? (tmp_o + ":" + tmp_p) : tmp_p), "fFormattingNumber") || System.Xml.Xsl.Runtime.XsltFunctions.StartsWith(((tmp_o.Length != 0) ? (tmp_o + ":" + tmp_p) : tmp_p), "fFormatingNumber")) {
                                        FormattingNumber(@as, text, current_lb);
                                    }
                                    else {
                                        System.String tmp_q = current_lb.Prefix;
                                        System.String tmp_r = current_lb.LocalName;
                                        // This prefix does not overlap fFormattingNumber ("Numer"
                                        // is followed by "i" here and "b" there), so the earlier
                                        // test cannot catch these names.
                                        if (System.Xml.Xsl.Runtime.XsltFunctions.StartsWith(((tmp_q.Length != 0) ? (tmp_q + ":" + tmp_r) : tmp_r), "fFormattingNumeric")) {
                                            FormattingNumeric(@as, text, current_lb, lcid);
                                        }
                                        else {
                                            System.String tmp_s = current_lb.Prefix;
                                            System.String tmp_t = current_lb.LocalName;
                                            // Both spellings reach FormattingDate. It gets lcid
                                            // too, unlike FormattingNumber, and substitutes a
                                            // default when lcid is blank.
                                            if (System.Xml.Xsl.Runtime.XsltFunctions.StartsWith(((tmp_s.Length != 0) ? (tmp_s + ":" + tmp_t) : tmp_t), "fFormattingDate") || System.Xml.Xsl.Runtime.XsltFunctions.StartsWith(((tmp_s.Length != 0) ? (tmp_s + ":" + tmp_t) : tmp_t), "fFormatingDate")) {
                                                FormattingDate(@as, text, current_lb, lcid);
                                            }
                                            else {
                                                System.String tmp_u = current_lb.Prefix;
                                                System.String tmp_v = current_lb.LocalName;
                                                // Must be tested before fTrim, since fTrimURL also
                                                // starts with fTrim.
                                                if (System.Xml.Xsl.Runtime.XsltFunctions.StartsWith(((tmp_u.Length != 0) ? (tmp_u + ":" + tmp_v) : tmp_v), "fTrimURL")) {
                                                    TrimUrl(@as, text, current_lb);
                                                }
                                                else {
                                                    System.String tmp_w = current_lb.Prefix;
                                                    System.String tmp_x = current_lb.LocalName;
                                                    if (System.Xml.Xsl.Runtime.XsltFunctions.StartsWith(((tmp_w.Length != 0) ? (tmp_w + ":" + tmp_x) : tmp_x), "fTrim")) {
                                                        Trim(@as, text, current_lb);
                                                    }
                                                    else {
                                                        System.String tmp_y = current_lb.Prefix;
                                                        System.String tmp_z = current_lb.LocalName;
                                                        // Names that match no prefix write nothing, so their
                                                        // fragment is empty and the recursion below
                                                        // continues with empty text.
                                                        if (System.Xml.Xsl.Runtime.XsltFunctions.StartsWith(((tmp_y.Length != 0) ? (tmp_y + ":" + tmp_z) : tmp_z), "fSelectLine")) {
                                                            query_lines(@as, text, current_lb);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Closes the fragment. Its content becomes the text for the recursive call and
                // restores the output that was active before.
                seqTmp_lb = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(tmp_nb, @as.EndRtfConstruction(out output));
                // The position and the total number of collected functions are passed down as
                // numbers, becoming count and last at the next level.
                positionSeq = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(positionSeq, System.Xml.Xsl.Runtime.XmlILStorageConverter.DoubleToAtomicValue(System.Xml.Xsl.Runtime.XsltConvert.ToDouble(pos), 2, @as));
                lastSeq = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(lastSeq, System.Xml.Xsl.Runtime.XmlILStorageConverter.DoubleToAtomicValue(System.Xml.Xsl.Runtime.XsltConvert.ToDouble(functionNodes.Count), 2, @as));
                // Recursion reuses the same functions node, so the deeper call collects the same
                // attributes again and relies on count to filter them.
                ApplyFunctions(@as, seqTmp_lb, functions, lcid, positionSeq, lastSeq);
            }
        }
        // Reached on both branches, including the quote case, with the text this call received
        // rather than any fragment built above.
        query_endfunction(@as, last, count, lcid, functions, text);
    }
    
    // Template: name="fFormattingNumber"
    private static void FormattingNumber(System.Xml.Xsl.Runtime.XmlQueryRuntime @as, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> text, System.Xml.XPath.XPathNavigator options) {
        System.Xml.Xsl.Runtime.XmlQueryOutput output = @as.Output;
        System.Xml.Xsl.Runtime.XmlQueryOutput output_qb = output;
        System.String tmp;
        // A comma splits the options into two arguments for the three-argument FormatedNumber;
        // otherwise the two-argument overload is used.
        if (System.Xml.Xsl.Runtime.XsltFunctions.Contains(options.Value, ",")) {
            // Each part is whitespace-normalized. For example, text " 12  " with options " A , B "
            // calls FormatedNumber("12", "A", "B"), and only the first comma splits.
            tmp = ((System.Xml.Xsl.CompiledQuery.Script1)@as.GetEarlyBoundObject(0)).FormatedNumber(System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(System.Xml.Xsl.Runtime.XsltConvert.ToString(text)), System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(System.Xml.Xsl.Runtime.XsltFunctions.SubstringBefore(options.Value, ",")), System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(options.Value, ",")));
            if (tmp == null) {
                @as.ThrowException("Extension functions cannot return null values.");
            }
        }
        else {
            tmp = ((System.Xml.Xsl.CompiledQuery.Script1)@as.GetEarlyBoundObject(0)).FormatedNumber(System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(System.Xml.Xsl.Runtime.XsltConvert.ToString(text)), System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(options.Value));
            if (tmp == null) {
                @as.ThrowException("Extension functions cannot return null values.");
            }
        }
        // Writes the script result; a null result has already raised an exception.
        output_qb.WriteStringUnchecked(tmp);
    }
    
    // Template: name="fFormattingDate"
    private static void FormattingDate(System.Xml.Xsl.Runtime.XmlQueryRuntime @as, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> text, System.Xml.XPath.XPathNavigator options, string lcid) {
        System.Xml.Xsl.Runtime.XmlQueryOutput output = @as.Output;
        System.Xml.Xsl.Runtime.XmlQueryOutput output_qb = output;
        // Text and options are whitespace-normalized. When lcid is empty or only whitespace, the
        // literal "2055" is passed instead. A non-blank lcid is passed unnormalized, so " 12 "
        // stays " 12 ". TextRtfConstruction wraps the chosen string in a text fragment whose Value
        // is the same string.
        System.String tmp = ((System.Xml.Xsl.CompiledQuery.Script1)@as.GetEarlyBoundObject(0)).FormatedDate(System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(System.Xml.Xsl.Runtime.XsltConvert.ToString(text)), System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(options.Value), @as.TextRtfConstruction((((lcid.Length == 0) || string.Equals(System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(lcid), @"")) ? "2055" : lcid), "file:///c:/Users/developer/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl").Value);
        if (tmp == null) {
            @as.ThrowException("Extension functions cannot return null values.");
        }
        output_qb.WriteStringUnchecked(tmp);
    }
    
    // Template: name="fFormattingNumeric"
    private static void FormattingNumeric(System.Xml.Xsl.Runtime.XmlQueryRuntime @as, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> text, System.Xml.XPath.XPathNavigator options, string lcid) {
        System.Xml.Xsl.Runtime.XmlQueryOutput output = @as.Output;
        System.Xml.Xsl.Runtime.XmlQueryOutput output_qb = output;
        // Unlike FormattingDate, lcid is passed through with no blank fallback, and only text and
        // options are normalized.
        System.String tmp = ((System.Xml.Xsl.CompiledQuery.Script1)@as.GetEarlyBoundObject(0)).FormattingNumeric(System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(System.Xml.Xsl.Runtime.XsltConvert.ToString(text)), System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(options.Value), lcid);
        if (tmp == null) {
            @as.ThrowException("Extension functions cannot return null values.");
        }
        output_qb.WriteStringUnchecked(tmp);
    }
    
    // Template: name="fSubstring"
    private static void Substring(System.Xml.Xsl.Runtime.XmlQueryRuntime @as, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> text, System.Xml.XPath.XPathNavigator substring) {
        System.Xml.Xsl.Runtime.XmlQueryOutput output = @as.Output;
        // Blank options return the original text without normalization. Otherwise it uses XPath
        // 1-based substring on the normalized text: options "1,5" on "Hello World" give "Hello",
        // and "7" gives "World". A non-numeric start converts to NaN and yields an empty string.
        output.WriteStringUnchecked((string.Equals(System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(substring.Value), @"") ? System.Xml.Xsl.Runtime.XsltConvert.ToString(text) : ((System.Xml.Xsl.Runtime.XsltFunctions.Contains(substring.Value, @",")) ? System.Xml.Xsl.Runtime.XsltFunctions.Substring(System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(System.Xml.Xsl.Runtime.XsltConvert.ToString(text)), System.Xml.Xsl.Runtime.XsltConvert.ToDouble(System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(System.Xml.Xsl.Runtime.XsltFunctions.SubstringBefore(substring.Value, @","))), System.Xml.Xsl.Runtime.XsltConvert.ToDouble(System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(substring.Value, @",")))) : System.Xml.Xsl.Runtime.XsltFunctions.Substring(System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(System.Xml.Xsl.Runtime.XsltConvert.ToString(text)), System.Xml.Xsl.Runtime.XsltConvert.ToDouble(System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(substring.Value))))));
    }
    
    // Template: name="fSubstringBeforeOrEmpty"
    // Template: name="fSubstringBefore"
    private static void SubstringBefore(System.Xml.Xsl.Runtime.XmlQueryRuntime @as, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> text, System.Xml.XPath.XPathNavigator substring, string functionName) {
        System.Xml.Xsl.Runtime.XmlQueryOutput output = @as.Output;
        // An empty search string or one not found in the text takes the fallback path. Otherwise
        // the part before the first occurrence is written, so "a-b-c" with "-" gives "a".
        if ((string.Equals(substring.Value, @"") || !System.Xml.Xsl.Runtime.XsltFunctions.Contains(System.Xml.Xsl.Runtime.XsltConvert.ToString(text), substring.Value))) {
            // Names starting with fSubstringBeforeOrEmpty write nothing when there is no match;
            // every other name writes the whole text unchanged.
            if (!System.Xml.Xsl.Runtime.XsltFunctions.StartsWith(functionName, "fSubstringBeforeOrEmpty")) {
                output.WriteStringUnchecked(System.Xml.Xsl.Runtime.XsltConvert.ToString(text));
            }
        }
        else {
            output.WriteStringUnchecked(System.Xml.Xsl.Runtime.XsltFunctions.SubstringBefore(System.Xml.Xsl.Runtime.XsltConvert.ToString(text), substring.Value));
        }
    }
    
    // Template: name="fSubstringAfterOrEmpty"
    // Template: name="fSubstringAfter"
    private static void SubstringAfter(System.Xml.Xsl.Runtime.XmlQueryRuntime @as, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> text, System.Xml.XPath.XPathNavigator substring, string functionName) {
        System.Xml.Xsl.Runtime.XmlQueryOutput output = @as.Output;
        // Mirrors SubstringBefore but keeps the part after the first occurrence: "a-b-c" with "-"
        // gives "b-c". Names starting with fSubstringAfterOrEmpty write nothing when there is no
        // match.
        if ((string.Equals(substring.Value, @"") || !System.Xml.Xsl.Runtime.XsltFunctions.Contains(System.Xml.Xsl.Runtime.XsltConvert.ToString(text), substring.Value))) {
            if (!System.Xml.Xsl.Runtime.XsltFunctions.StartsWith(functionName, "fSubstringAfterOrEmpty")) {
                output.WriteStringUnchecked(System.Xml.Xsl.Runtime.XsltConvert.ToString(text));
            }
        }
        else {
            output.WriteStringUnchecked(System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(System.Xml.Xsl.Runtime.XsltConvert.ToString(text), substring.Value));
        }
    }
    
    // Template: name="fTrim"
    private static void Trim(System.Xml.Xsl.Runtime.XmlQueryRuntime @as, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> text, System.Xml.XPath.XPathNavigator options) {
        System.Xml.Xsl.Runtime.XmlQueryOutput output = @as.Output;
        System.Xml.Xsl.Runtime.XmlQueryOutput output_qb = output;
        // The marker is the normalized text after the second comma, for example options
        // "10,left,~" give "~". With fewer than two commas, the marker is "...".
        System.Xml.XPath.XPathNavigator seqTmp = @as.TextRtfConstruction(((System.Xml.Xsl.Runtime.XsltFunctions.Contains(options.Value, @",") && System.Xml.Xsl.Runtime.XsltFunctions.Contains(System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(options.Value, @","), @",")) ? System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(options.Value, @","), @",")) : "..."), "file:///c:/Users/developer/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl");
        // The budget is the number before the first comma, or the whole option if it has no comma,
        // minus the marker length: "10" with "..." gives 7. If the option is blank or not numeric,
        // the budget is "1000" and the marker length is not subtracted.
        System.Xml.XPath.XPathNavigator seqTmp_qb = @as.TextRtfConstruction(((!System.Xml.Xsl.Runtime.XsltFunctions.Contains(options.Value, @",") || double.IsNaN(System.Xml.Xsl.Runtime.XsltConvert.ToDouble(System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(System.Xml.Xsl.Runtime.XsltFunctions.SubstringBefore(options.Value, @","))))) ? ((string.Equals(System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(options.Value), @"") || double.IsNaN((System.Xml.Xsl.Runtime.XsltConvert.ToDouble(System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(options.Value))))) ? "1000" : System.Xml.Xsl.Runtime.XsltConvert.ToString((System.Xml.Xsl.Runtime.XsltConvert.ToDouble(System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(options.Value)) - System.Xml.Xsl.Runtime.XsltConvert.ToDouble(seqTmp.Value.Length)))) : System.Xml.Xsl.Runtime.XsltConvert.ToString((System.Xml.Xsl.Runtime.XsltConvert.ToDouble(System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(System.Xml.Xsl.Runtime.XsltFunctions.SubstringBefore(options.Value, @","))) - System.Xml.Xsl.Runtime.XsltConvert.ToDouble(seqTmp.Value.Length)))), "file:///c:/Users/developer/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl");
        // The position is chosen by substring search over the whole option string. Any of middle,
        // Middle, mid or center selects middle; left or Left selects left; anything else selects
        // right.
        System.Xml.XPath.XPathNavigator seqTmp_mb = @as.TextRtfConstruction(((((System.Xml.Xsl.Runtime.XsltFunctions.Contains(options.Value, @"middle") || System.Xml.Xsl.Runtime.XsltFunctions.Contains(options.Value, @"Middle")) || System.Xml.Xsl.Runtime.XsltFunctions.Contains(options.Value, @"mid")) || System.Xml.Xsl.Runtime.XsltFunctions.Contains(options.Value, @"center")) ? "middle" : ((System.Xml.Xsl.Runtime.XsltFunctions.Contains(options.Value, @"left") || System.Xml.Xsl.Runtime.XsltFunctions.Contains(options.Value, @"Left")) ? "left" : "right")), "file:///c:/Users/developer/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl");
        // Text no longer than budget plus marker length is written unchanged. For a 20-character
        // text with "10,left", the budget is 7: substring(text, 14, 8) keeps characters 14 to 20
        // after "...". With "10,middle", substring(text, 1, 3.5) rounds to 4 characters, then
        // "...", then 3 characters from position 18. The default right form keeps the first 7
        // characters followed by "...". Each form gives 10 characters.
        output_qb.WriteStringUnchecked((!(System.Xml.Xsl.Runtime.XsltConvert.ToDouble(System.Xml.Xsl.Runtime.XsltConvert.ToString(text).Length) <= (System.Xml.Xsl.Runtime.XsltConvert.ToDouble(seqTmp_qb.Value) + System.Xml.Xsl.Runtime.XsltConvert.ToDouble(seqTmp.Value.Length))) ? ((string.Equals(seqTmp_mb.Value, "left")) ? (seqTmp.Value + System.Xml.Xsl.Runtime.XsltFunctions.Substring(System.Xml.Xsl.Runtime.XsltConvert.ToString(text), ((System.Xml.Xsl.Runtime.XsltConvert.ToDouble(System.Xml.Xsl.Runtime.XsltConvert.ToString(text).Length) - System.Xml.Xsl.Runtime.XsltConvert.ToDouble(seqTmp_qb.Value)) + 1), (System.Xml.Xsl.Runtime.XsltConvert.ToDouble(seqTmp_qb.Value) + 1))) : (((string.Equals(seqTmp_mb.Value, "middle")) ? (System.Xml.Xsl.Runtime.XsltFunctions.Substring(System.Xml.Xsl.Runtime.XsltConvert.ToString(text), 1, (System.Xml.Xsl.Runtime.XsltConvert.ToDouble(seqTmp_qb.Value) / 2)) + seqTmp.Value + System.Xml.Xsl.Runtime.XsltFunctions.Substring(System.Xml.Xsl.Runtime.XsltConvert.ToString(text), (System.Xml.Xsl.Runtime.XsltConvert.ToDouble(System.Xml.Xsl.Runtime.XsltConvert.ToString(text).Length) - (System.Xml.Xsl.Runtime.XsltConvert.ToDouble(seqTmp_qb.Value) / 2) + 1), System.Math.Floor((System.Xml.Xsl.Runtime.XsltConvert.ToDouble(seqTmp_qb.Value) / 2)))) : (System.Xml.Xsl.Runtime.XsltFunctions.Substring(System.Xml.Xsl.Runtime.XsltConvert.ToString(text), 1, System.Xml.Xsl.Runtime.XsltConvert.ToDouble(seqTmp_qb.Value)) + seqTmp.Value)))) : System.Xml.Xsl.Runtime.XsltConvert.ToString(text)));
    }
    
    // Template: name="fTrimURL"
    private static void TrimUrl(System.Xml.Xsl.Runtime.XmlQueryRuntime @as, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> url, System.Xml.XPath.XPathNavigator options) {
        System.Xml.Xsl.Runtime.XmlQueryOutput output = @as.Output;
        System.Xml.Xsl.Runtime.XmlQueryOutput output_qb = output;
        // The directory count is the number after the second comma, re-serialized: " 2 " becomes
        // "2". It falls back to "1" when that part is missing or not numeric.
        System.Xml.XPath.XPathNavigator seqTmp = @as.TextRtfConstruction(((System.Xml.Xsl.Runtime.XsltFunctions.Contains(options.Value, @",") && System.Xml.Xsl.Runtime.XsltFunctions.Contains(System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(options.Value, @","), @",")) ? ((!double.IsNaN(System.Xml.Xsl.Runtime.XsltConvert.ToDouble(System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(options.Value, @","), @","))))) ? System.Xml.Xsl.Runtime.XsltConvert.ToString(System.Xml.Xsl.Runtime.XsltConvert.ToDouble(System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(options.Value, @","), @",")))) : "1") : "1"), "file:///c:/Users/developer/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl");
        System.String tmp;
        // Options containing folder or Folder select directory mode; any other option calls
        // getFilename on the URL string.
        if (string.Equals(@as.TextRtfConstruction(((System.Xml.Xsl.Runtime.XsltFunctions.Contains(options.Value, @"folder") || System.Xml.Xsl.Runtime.XsltFunctions.Contains(options.Value, @"Folder")) ? "folder" : "file"), "file:///c:/Users/developer/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl").Value, "folder")) {
            // Within directory mode, left or Left anywhere in the options calls getLeftURLDirs;
            // otherwise getRightURLDirs is called, each with the URL and the count string.
            if (string.Equals(@as.TextRtfConstruction(((System.Xml.Xsl.Runtime.XsltFunctions.Contains(options.Value, @"left") || System.Xml.Xsl.Runtime.XsltFunctions.Contains(options.Value, @"Left")) ? "left" : "right"), "file:///c:/Users/developer/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl").Value, "left")) {
                tmp = ((System.Xml.Xsl.CompiledQuery.Script1)@as.GetEarlyBoundObject(0)).getLeftURLDirs(System.Xml.Xsl.Runtime.XsltConvert.ToString(url), seqTmp.Value);
                if (tmp == null) {
                    @as.ThrowException("Extension functions cannot return null values.");
                }
                output_qb.WriteStringUnchecked(tmp);
            }
            else {
                tmp = ((System.Xml.Xsl.CompiledQuery.Script1)@as.GetEarlyBoundObject(0)).getRightURLDirs(System.Xml.Xsl.Runtime.XsltConvert.ToString(url), seqTmp.Value);
                if (tmp == null) {
                    @as.ThrowException("Extension functions cannot return null values.");
                }
                output_qb.WriteStringUnchecked(tmp);
            }
        }
        else {
            // The options are not used on this path; only the URL string is passed.
            tmp = ((System.Xml.Xsl.CompiledQuery.Script1)@as.GetEarlyBoundObject(0)).getFilename(System.Xml.Xsl.Runtime.XsltConvert.ToString(url));
            if (tmp == null) {
                @as.ThrowException("Extension functions cannot return null values.");
            }
            output_qb.WriteStringUnchecked(tmp);
        }
    }
}

#pragma warning restore 1591
