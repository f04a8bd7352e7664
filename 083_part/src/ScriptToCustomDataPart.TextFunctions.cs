/*
 * String helpers for a compiled stylesheet; each one writes its result to the runtime's current
 * output instead of returning it. ao encodes text: tab(…) values become tab_intern(…) values, aq
 * may trim leading breaks, and each "\n" or "\r" becomes the newline_intern value, one break per
 * recursive pass. ap decodes: tab_intern goes back to tab, then newline_intern and, through at,
 * newlinefix_intern go to newline. aw is the shared replace-all, au and av change letter case, and
 * ax cuts fxfunctions output at a marker. Intermediate strings are built in result-tree fragments,
 * and each Start is matched by an End in reverse order.
 */
#pragma warning disable 1591

using System;


public static partial class ScriptToCustomDataPart {
    /// <summary>
    /// Encodes text for ao's callers. eliminateStartLineBreak is read by its string value, and only
    /// the exact string "false" keeps leading breaks. eliminateEndLineBreak is compared as a
    /// sequence, so an empty one counts as not "false". The recursion ends only once the rebuilt
    /// text holds neither "\n" nor "\r", so the tab_intern and newline_intern values it inserts
    /// must hold neither.
    /// </summary>
    private static void ao(global::System.Xml.Xsl.Runtime.XmlQueryRuntime @as, global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathItem> @string, global::System.Xml.XPath.XPathNavigator eliminateStartLineBreak, global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathItem> eliminateEndLineBreak) {
        // Reusable sequence holders: CreateOrReuse refills the holder passed in or makes a new
        // one, and each holder serves one branch below.
        global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence ce = default(global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence cf = default(global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence cg = default(global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence ch = default(global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence ci = default(global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence ck = default(global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        global::System.Xml.Xsl.Runtime.XmlQueryItemSequence cl = default(global::System.Xml.Xsl.Runtime.XmlQueryItemSequence);
        global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence cm = default(global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        global::System.Xml.Xsl.Runtime.XmlQueryItemSequence cn = default(global::System.Xml.Xsl.Runtime.XmlQueryItemSequence);
        // by is the current writer. StartRtfConstruction and EndRtfConstruction swap it through
        // their out parameter, so writes made after a Start land in that fragment.
        global::System.Xml.Xsl.Runtime.XmlQueryOutput by = @as.Output;
        // XsltConvert.ToString of a sequence takes only the first item's string value, so only
        // that item is searched, and an empty sequence gives "". Matching text is copied
        // unchanged, with no tab or break handling.
        if (global::System.Xml.Xsl.Runtime.XsltFunctions.Contains(global::System.Xml.Xsl.Runtime.XsltConvert.ToString(@string), "![CDATA[")) {
            // Walks every item: cc starts at -1 so the first increment gives index 0, and the loop
            // breaks once cc reaches Count.
            int cc = -1;
            for (;;) {
                cc = (cc + 1);
                if ((cc >= @string.Count)) {
                    break;
                }
                global::System.Xml.XPath.XPathItem cd = @string[cc];
                // Nodes are deep-copied with their markup, while atomic items are written as plain
                // text.
                if (cd.IsNode) {
                    by.XsltCopyOf(((global::System.Xml.XPath.XPathNavigator)(cd)));
                }
                else {
                    by.WriteString(global::System.Xml.Xsl.Runtime.XsltConvert.ToString(cd));
                }
            }
        }
        else {
            // The outer fragment collects the tab-replaced, optionally trimmed text so its whole
            // value can be searched for breaks once it is closed below.
            @as.StartRtfConstruction("file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/GlobalFunctio" +
                    "ns.xsl", out by);
            // Only the exact string "false" skips the trim; "true", "" or any other value sends
            // the text through aq.
            if (string.Equals(eliminateStartLineBreak.Value, "false")) {
                global::System.Xml.Xsl.Runtime.XmlQueryRuntime co = @as;
                global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathItem> cp = @string;
                ce = global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(ce, tab(@as));
                global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence cq = ce;
                cf = global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(cf, tab_intern(@as));
                // aw writes the text, with every tab(…) value replaced by the tab_intern(…) value,
                // straight into the outer fragment.
                aw(co, cp, cq, cf);
            }
            else {
                global::System.Xml.Xsl.Runtime.XmlQueryRuntime cr = @as;
                global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence cs = cg;
                // An inner fragment nested in the outer one first captures the tab-replaced text,
                // so aq can trim the start of that result.
                @as.StartRtfConstruction("file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/GlobalFunctio" +
                        "ns.xsl", out by);
                global::System.Xml.Xsl.Runtime.XmlQueryRuntime ct = @as;
                global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathItem> cu = @string;
                ch = global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(ch, tab(@as));
                global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence cv = ch;
                ci = global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(ci, tab_intern(@as));
                aw(ct, cu, cv, ci);
                // Closing the inner fragment restores the outer writer, so aq's trimmed output
                // goes into the outer fragment.
                cg = global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(cs, @as.EndRtfConstruction(out by));
                aq(cr, cg);
            }
            // cj holds the full encoded text. It is tested for "\n" first, then for "\r", and only
            // text with neither is written out directly.
            global::System.Xml.XPath.XPathNavigator cj = @as.EndRtfConstruction(out by);
            // Example with eliminateEndLineBreak "true": for "ab \n  " the part before the break,
            // "ab ", normalizes to "ab" and the rest is blank, so the rest is dropped and this
            // pass yields "ab". With "false" the pass yields "ab", then the newline_intern value,
            // then "  ".
            if (global::System.Xml.Xsl.Runtime.XsltFunctions.Contains(cj.Value, "\n")) {
                global::System.Xml.Xsl.Runtime.XmlQueryRuntime cw = @as;
                global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence cx = ck;
                @as.StartRtfConstruction("file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/GlobalFunctio" +
                        "ns.xsl", out by);
                by.WriteStringUnchecked(global::System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(global::System.Xml.Xsl.Runtime.XsltFunctions.SubstringBefore(cj.Value, "\n")));
                // writeRest turns false only when the rest after the break is blank and
                // eliminateEndLineBreak does not equal "false"; an empty sequence fails that
                // comparison, so it also drops a blank rest.
                bool writeRest = true;
                if (string.Equals(global::System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(global::System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(cj.Value, "\n")), "")) {
                    global::System.Xml.Xsl.Runtime.XsltLibrary cy = @as.XsltFunctions;
                    double cz = ((double)(0));
                    global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathItem> da = eliminateEndLineBreak;
                    // Opcode 0 selects XPath equality, a general comparison that holds if any item
                    // of eliminateEndLineBreak equals "false".
                    cl = global::System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(cl, ((global::System.Xml.XPath.XPathItem)(global::System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("false", 1, @as))));
                    if (!cy.EqualityOperator(cz, da, ((global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathItem>)(cl)))) {
                        writeRest = false;
                    }
                }
                // The rest is kept raw, not normalized, so the next pass still finds its remaining
                // breaks.
                if (writeRest) {
                    by.WriteStringUnchecked(newline_intern(@as).Value);
                    by.WriteStringUnchecked(global::System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(cj.Value, "\n"));
                }
                // The rebuilt text goes back through ao, which reapplies the CDATA test, the tab
                // replacement and, if enabled, the leading trim before it handles the next break.
                ck = global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(cx, @as.EndRtfConstruction(out by));
                ao(cw, ck, eliminateStartLineBreak, eliminateEndLineBreak);
                // The fragment holds only this pass's partial result, and the finished text is
                // written by the deepest call, so returning here prevents a second write.
                return;
            }
            // Reached only when no "\n" remains. For "a\r\nb" the "\n" pass cuts "a\r", and
            // normalizing that removes the "\r", so the pair becomes a single newline_intern
            // value.
            if (global::System.Xml.Xsl.Runtime.XsltFunctions.Contains(cj.Value, "\r")) {
                global::System.Xml.Xsl.Runtime.XmlQueryRuntime db = @as;
                global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence dc = cm;
                @as.StartRtfConstruction("file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/GlobalFunctio" +
                        "ns.xsl", out by);
                by.WriteStringUnchecked(global::System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(global::System.Xml.Xsl.Runtime.XsltFunctions.SubstringBefore(cj.Value, "\r")));
                bool writeRest = true;
                // A blank rest after the first "\r" is dropped under the same rule as for "\n".
                if (string.Equals(global::System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(global::System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(cj.Value, "\r")), "")) {
                    global::System.Xml.Xsl.Runtime.XsltLibrary dd = @as.XsltFunctions;
                    double de = ((double)(0));
                    global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathItem> df = eliminateEndLineBreak;
                    cn = global::System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(cn, ((global::System.Xml.XPath.XPathItem)(global::System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("false", 1, @as))));
                    if (!dd.EqualityOperator(de, df, ((global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathItem>)(cn)))) {
                        writeRest = false;
                    }
                }
                if (writeRest) {
                    by.WriteStringUnchecked(newline_intern(@as).Value);
                    by.WriteStringUnchecked(global::System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(cj.Value, "\r"));
                }
                // Recursion goes on with the rebuilt text, as in the "\n" case.
                cm = global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(dc, @as.EndRtfConstruction(out by));
                ao(db, cm, eliminateStartLineBreak, eliminateEndLineBreak);
                return;
            }
            by.WriteString(cj.Value);
        }
    }
    
    /// <summary>
    /// Decodes text that ao produced. Empty text, or text whose normalized form holds only
    /// characters of the newline_intern value, writes nothing. Otherwise three nested fragments
    /// apply their steps innermost first: the optional leading trim through aq, then tab_intern to
    /// tab, then newline_intern to newline, and finally newlinefix_intern to newline through at.
    /// </summary>
    private static void ap(global::System.Xml.Xsl.Runtime.XmlQueryRuntime @as, global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathItem> @string, global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathItem> eliminateStartLineBreak) {
        global::System.Xml.Xsl.Runtime.XmlQueryOutput by = @as.Output;
        int cc;
        global::System.Xml.XPath.XPathItem cd;
        global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence ce = default(global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence cf = default(global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        global::System.Xml.Xsl.Runtime.XmlQueryItemSequence cg = default(global::System.Xml.Xsl.Runtime.XmlQueryItemSequence);
        global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence ch = default(global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence ci = default(global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence cj = default(global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence ck = default(global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        // Text whose first item contains "![CDATA[" is copied item by item, with nothing decoded.
        if (global::System.Xml.Xsl.Runtime.XsltFunctions.Contains(global::System.Xml.Xsl.Runtime.XsltConvert.ToString(@string), "![CDATA[")) {
            cc = -1;
            for (;;) {
                cc = (cc + 1);
                if ((cc >= @string.Count)) {
                    break;
                }
                cd = @string[cc];
                if (cd.IsNode) {
                    by.XsltCopyOf(((global::System.Xml.XPath.XPathNavigator)(cd)));
                }
                else {
                    by.WriteString(global::System.Xml.Xsl.Runtime.XsltConvert.ToString(cd));
                }
            }
        }
        else if ((global::System.Xml.Xsl.Runtime.XsltConvert.ToBoolean(@string) && !string.Equals(global::System.Xml.Xsl.Runtime.XsltFunctions.Translate(global::System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(global::System.Xml.Xsl.Runtime.XsltConvert.ToString(@string)), newline_intern(@as).Value, ""), ""))) {
            global::System.Xml.Xsl.Runtime.XmlQueryRuntime cl = @as;
            // The outermost fragment receives the newline-restored text, which at then passes
            // through the newlinefix_intern replacement to the real output.
            @as.StartRtfConstruction("file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/GlobalFunctio" +
                    "ns.xsl", out by);
            global::System.Xml.Xsl.Runtime.XmlQueryRuntime cm = @as;
            global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence cn = ce;
            // The middle fragment receives the tab-restored text, which aw then rewrites with
            // newline_intern replaced by newline.
            @as.StartRtfConstruction("file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/GlobalFunctio" +
                    "ns.xsl", out by);
            global::System.Xml.Xsl.Runtime.XmlQueryRuntime co = @as;
            global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence cp = cf;
            // The innermost fragment receives the text either raw or trimmed.
            @as.StartRtfConstruction("file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/GlobalFunctio" +
                    "ns.xsl", out by);
            global::System.Xml.Xsl.Runtime.XsltLibrary cq = @as.XsltFunctions;
            double cr = ((double)(0));
            global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathItem> cs = eliminateStartLineBreak;
            cg = global::System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(cg, ((global::System.Xml.XPath.XPathItem)(global::System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("false", 1, @as))));
            // Opcode 0 is XPath equality: if any item of eliminateStartLineBreak is "false", the
            // text is written unchanged; otherwise aq drops its leading breaks. An empty sequence
            // also leads to the trim.
            if (cq.EqualityOperator(cr, cs, ((global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathItem>)(cg)))) {
                by.WriteStringUnchecked(global::System.Xml.Xsl.Runtime.XsltConvert.ToString(@string));
            }
            else {
                aq(@as, @string);
            }
            // Closing the innermost fragment returns the writer to the middle one, which receives
            // aw's tab_intern-to-tab output.
            cf = global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(cp, @as.EndRtfConstruction(out by));
            global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence ct = cf;
            ch = global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(ch, tab_intern(@as));
            global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence cu = ch;
            ci = global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(ci, tab(@as));
            aw(co, ct, cu, ci);
            // Closing the middle fragment returns the writer to the outermost one for the
            // newline_intern-to-newline pass.
            ce = global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(cn, @as.EndRtfConstruction(out by));
            global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence cv = ce;
            cj = global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(cj, newline_intern(@as));
            global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence cw = cj;
            ck = global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(ck, newline(@as));
            aw(cm, cv, cw, ck);
            // EndRtfConstruction runs before at is called, so the writer that was current on entry
            // is restored and at writes the final text there.
            at(cl, @as.EndRtfConstruction(out by));
            return;
        }
    }
    
    /// <summary>
    /// Drops leading newline_intern values, "\n" and "\r" one per recursive call, then writes the
    /// rest unchanged. The newline_intern test runs on whitespace-normalized text, so leading spaces
    /// do not stop that trim, and the cut uses the raw text; the break tests run on the raw text,
    /// which normalizing would strip of its breaks. The newline_intern value must not be empty,
    /// or the first test always matches and the call never ends.
    /// </summary>
    private static void aq(global::System.Xml.Xsl.Runtime.XmlQueryRuntime @as, global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathItem> @string) {
        global::System.Xml.Xsl.Runtime.XmlQueryOutput by = @as.Output;
        global::System.Xml.Xsl.Runtime.XmlQueryItemSequence cc = default(global::System.Xml.Xsl.Runtime.XmlQueryItemSequence);
        if (global::System.Xml.Xsl.Runtime.XsltFunctions.StartsWith(global::System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(global::System.Xml.Xsl.Runtime.XsltConvert.ToString(@string)), newline_intern(@as).Value)) {
            global::System.Xml.Xsl.Runtime.XmlQueryRuntime cf = @as;
            // The cut uses substring-after on the raw text, so any spaces before the first
            // newline_intern occurrence go with it. The remainder is wrapped as a one-item string
            // sequence for the recursive call.
            cc = global::System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(cc, ((global::System.Xml.XPath.XPathItem)(global::System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue(global::System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(global::System.Xml.Xsl.Runtime.XsltConvert.ToString(@string), newline_intern(@as).Value), 1, @as))));
            aq(cf, cc);
            return;
        }
        global::System.Xml.Xsl.Runtime.XmlQueryItemSequence cd = default(global::System.Xml.Xsl.Runtime.XmlQueryItemSequence);
        // Example, when the newline_intern test fails: for raw "\n\rab" this step drops "\n", the
        // next call drops "\r", and "ab" is written.
        if (global::System.Xml.Xsl.Runtime.XsltFunctions.StartsWith(global::System.Xml.Xsl.Runtime.XsltConvert.ToString(@string), "\n")) {
            global::System.Xml.Xsl.Runtime.XmlQueryRuntime cg = @as;
            cd = global::System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(cd, ((global::System.Xml.XPath.XPathItem)(global::System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue(global::System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(global::System.Xml.Xsl.Runtime.XsltConvert.ToString(@string), "\n"), 1, @as))));
            aq(cg, cd);
            return;
        }
        global::System.Xml.Xsl.Runtime.XmlQueryItemSequence ce = default(global::System.Xml.Xsl.Runtime.XmlQueryItemSequence);
        if (global::System.Xml.Xsl.Runtime.XsltFunctions.StartsWith(global::System.Xml.Xsl.Runtime.XsltConvert.ToString(@string), "\r")) {
            global::System.Xml.Xsl.Runtime.XmlQueryRuntime ch = @as;
            ce = global::System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(ce, ((global::System.Xml.XPath.XPathItem)(global::System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue(global::System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(global::System.Xml.Xsl.Runtime.XsltConvert.ToString(@string), "\r"), 1, @as))));
            aq(ch, ce);
            return;
        }
        by.WriteString(global::System.Xml.Xsl.Runtime.XsltConvert.ToString(@string));
    }
    
    /// <summary>
    /// Removes the last character one at a time while removing it leaves the normalized text
    /// unchanged, so trailing whitespace goes and the rest is written raw; for example "  ab "
    /// writes "  ab". Empty or all-whitespace input is written as is.
    /// </summary>
    private static void ar(global::System.Xml.Xsl.Runtime.XmlQueryRuntime @as, string @string) {
        global::System.Xml.Xsl.Runtime.XmlQueryOutput by = @as.Output;
        // The length check ends the recursion at empty input. The blank check keeps all-whitespace
        // input, which would otherwise stay equal once normalized and be cut down to "".
        if (((@string.Length != 0) 
                    && (!string.Equals(global::System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(@string), "") 
                    && string.Equals(global::System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(global::System.Xml.Xsl.Runtime.XsltFunctions.Substring(@string, ((double)(1)), (global::System.Xml.Xsl.Runtime.XsltConvert.ToDouble(@string.Length) - ((double)(1))))), global::System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(@string))))) {
            ar(@as, global::System.Xml.Xsl.Runtime.XsltFunctions.Substring(@string, ((double)(1)), (global::System.Xml.Xsl.Runtime.XsltConvert.ToDouble(@string.Length) - ((double)(1)))));
        }
        else {
            by.WriteString(@string);
        }
    }
    
    /// <summary>
    /// Writes the node's string value to the current output, with every newlinefix_intern value
    /// replaced by the newline value, through aw.
    /// </summary>
    private static void at(global::System.Xml.Xsl.Runtime.XmlQueryRuntime @as, global::System.Xml.XPath.XPathNavigator @string) {
        global::System.Xml.Xsl.Runtime.XmlQueryOutput by = @as.Output;
        global::System.Xml.Xsl.Runtime.XmlQueryRuntime cf = @as;
        global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence cc = default(global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        cc = global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(cc, @string);
        global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence cg = cc;
        global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence cd = default(global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        cd = global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(cd, newlinefix_intern(@as));
        global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence ch = cd;
        global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence ce = default(global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        ce = global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(ce, newline(@as));
        aw(cf, cg, ch, ce);
    }
    
    /// <summary>
    /// Upper-cases the first item's string value with translate: each listed letter maps to the
    /// character at the same position in the second list, covering ASCII, Latin-1 letters and ž, š,
    /// œ. Characters not listed, such as ß, pass through unchanged.
    /// </summary>
    private static void au(global::System.Xml.Xsl.Runtime.XmlQueryRuntime @as, global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathItem> text) {
        global::System.Xml.Xsl.Runtime.XmlQueryOutput by = @as.Output;
        by.WriteStringUnchecked(global::System.Xml.Xsl.Runtime.XsltFunctions.Translate(global::System.Xml.Xsl.Runtime.XsltConvert.ToString(text), "abcdefghijklmnopqrstuvwxyzàáâãäåæçèéêëìíîïðñòóôõöøùúûüýþÿžšœ", "ABCDEFGHIJKLMNOPQRSTUVWXYZÀÁÂÃÄÅÆÇÈÉÊËÌÍÎÏÐÑÒÓÔÕÖØÙÚÛÜÝÞŸŽŠŒ"));
    }
    
    /// <summary>
    /// Maps in the direction opposite to au: listed capitals become lower case by position. Both
    /// lists have the same length, so no character is deleted.
    /// </summary>
    private static void av(global::System.Xml.Xsl.Runtime.XmlQueryRuntime @as, global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathItem> text) {
        global::System.Xml.Xsl.Runtime.XmlQueryOutput by = @as.Output;
        by.WriteStringUnchecked(global::System.Xml.Xsl.Runtime.XsltFunctions.Translate(global::System.Xml.Xsl.Runtime.XsltConvert.ToString(text), "ABCDEFGHIJKLMNOPQRSTUVWXYZÀÁÂÃÄÅÆÇÈÉÊËÌÍÎÏÐÑÒÓÔÕÖØÙÚÛÜÝÞŸŽŠŒ", "abcdefghijklmnopqrstuvwxyzàáâãäåæçèéêëìíîïðñòóôõöøùúûüýþÿžšœ"));
    }
    
    /// <summary>
    /// Replace-all by recursion: it writes the text before the first occurrence of replace, then
    /// by, then calls itself on the text after it, until replace no longer occurs. For example,
    /// "a-b-c" with "-" and "+" writes "a", then "+", then handles "b-c", giving "a+b+c".
    /// </summary>
    private static void aw(global::System.Xml.Xsl.Runtime.XmlQueryRuntime @as, global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathItem> text, global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathItem> replace, global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathItem> by) {
        global::System.Xml.Xsl.Runtime.XmlQueryOutput cc = @as.Output;
        global::System.Xml.Xsl.Runtime.XmlQueryItemSequence cd = default(global::System.Xml.Xsl.Runtime.XmlQueryItemSequence);
        global::System.Xml.Xsl.Runtime.XmlQueryItemSequence ce = default(global::System.Xml.Xsl.Runtime.XmlQueryItemSequence);
        global::System.Xml.Xsl.Runtime.XmlQueryItemSequence cf = default(global::System.Xml.Xsl.Runtime.XmlQueryItemSequence);
        if (global::System.Xml.Xsl.Runtime.XsltConvert.ToBoolean(replace)) {
            global::System.Xml.Xsl.Runtime.XsltLibrary cg = @as.XsltFunctions;
            double ch = ((double)(1));
            global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathItem> ci = replace;
            cd = global::System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(cd, ((global::System.Xml.XPath.XPathItem)(global::System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 1, @as))));
            // Opcode 1 is XPath not-equal, so replace must hold a non-empty string. Without this
            // guard, contains with "" is always true and substring-after returns the whole text,
            // so the recursion would never end.
            if ((cg.EqualityOperator(ch, ci, ((global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathItem>)(cd))) 
                        && global::System.Xml.Xsl.Runtime.XsltConvert.ToBoolean(text))) {
                global::System.Xml.Xsl.Runtime.XsltLibrary cj = @as.XsltFunctions;
                double ck = ((double)(1));
                global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathItem> cl = text;
                ce = global::System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(ce, ((global::System.Xml.XPath.XPathItem)(global::System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 1, @as))));
                // Empty text, or text that does not contain replace, skips to the final write of
                // the text as it is.
                if ((cj.EqualityOperator(ck, cl, ((global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathItem>)(ce))) 
                            && global::System.Xml.Xsl.Runtime.XsltFunctions.Contains(global::System.Xml.Xsl.Runtime.XsltConvert.ToString(text), global::System.Xml.Xsl.Runtime.XsltConvert.ToString(replace)))) {
                    cc.WriteString(global::System.Xml.Xsl.Runtime.XsltFunctions.SubstringBefore(global::System.Xml.Xsl.Runtime.XsltConvert.ToString(text), global::System.Xml.Xsl.Runtime.XsltConvert.ToString(replace)));
                    // by is written as its first item's string value, so an empty by sequence
                    // writes "" and deletes each occurrence.
                    cc.WriteString(global::System.Xml.Xsl.Runtime.XsltConvert.ToString(by));
                    global::System.Xml.Xsl.Runtime.XmlQueryRuntime cm = @as;
                    // Only the text after the first occurrence is passed on, so the by value
                    // already written is never scanned again.
                    cf = global::System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(cf, ((global::System.Xml.XPath.XPathItem)(global::System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue(global::System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(global::System.Xml.Xsl.Runtime.XsltConvert.ToString(text), global::System.Xml.Xsl.Runtime.XsltConvert.ToString(replace)), 1, @as))));
                    aw(cm, cf, replace, by);
                    return;
                }
            }
        }
        // Whatever is left, or the whole text when no replacement applies, is written unchanged.
        cc.WriteString(global::System.Xml.Xsl.Runtime.XsltConvert.ToString(text));
    }
    
    /// <summary>
    /// Runs fxfunctions on text, functions and lcid, plus two empty-string arguments, and captures
    /// its output in a fragment. Only the part before "##ENDFUNCTION##" is written; if the marker
    /// is missing, substring-before yields "" and nothing visible is written.
    /// </summary>
    private static void ax(global::System.Xml.Xsl.Runtime.XmlQueryRuntime @as, global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathItem> text, global::System.Xml.XPath.XPathNavigator functions, global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathItem> lcid) {
        global::System.Xml.Xsl.Runtime.XmlQueryOutput by = @as.Output;
        // cf keeps the writer that was current on entry while by is redirected into the fragment,
        // and the trimmed result is written to cf.
        global::System.Xml.Xsl.Runtime.XmlQueryOutput cf = by;
        @as.StartRtfConstruction("file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/ScriptFuncti" +
                "ons.xsl", out by);
        global::System.Xml.Xsl.Runtime.XmlQueryRuntime cg = @as;
        global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathItem> ch = text;
        global::System.Xml.XPath.XPathNavigator ci = functions;
        global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathItem> cj = lcid;
        global::System.Xml.Xsl.Runtime.XmlQueryItemSequence cc = default(global::System.Xml.Xsl.Runtime.XmlQueryItemSequence);
        cc = global::System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(cc, ((global::System.Xml.XPath.XPathItem)(global::System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 1, @as))));
        global::System.Xml.Xsl.Runtime.XmlQueryItemSequence ck = cc;
        global::System.Xml.Xsl.Runtime.XmlQueryItemSequence cd = default(global::System.Xml.Xsl.Runtime.XmlQueryItemSequence);
        cd = global::System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(cd, ((global::System.Xml.XPath.XPathItem)(global::System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 1, @as))));
        fxfunctions(cg, ch, ci, cj, ck, cd);
        global::System.Xml.XPath.XPathNavigator ce = @as.EndRtfConstruction(out by);
        cf.WriteString(global::System.Xml.Xsl.Runtime.XsltFunctions.SubstringBefore(ce.Value, "##ENDFUNCTION##"));
    }
}

#pragma warning restore 1591
