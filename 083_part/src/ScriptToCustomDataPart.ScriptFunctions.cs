/*
 * Applies a chain of string transformations to a text value inside a compiled XSLT query, driven
 * by attributes whose qualified names start with "f" on the nodes passed as functions. fxfunctions
 * collects those attributes, and for each one opens a result tree fragment and picks a helper by
 * name prefix. The helpers read their settings from the attribute's value and write their output
 * into that fragment. The fragment then becomes the input text of a recursive fxfunctions call.
 * Many of the helpers delegate to the extension object at early-bound index 0, cast to Script1,
 * and raise a runtime exception if it returns null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Xml.Schema;
using System.Xml.Xsl;
using System.Xml.Xsl.CompiledQuery;
using System.Xml.Xsl.Runtime;
using System.Xml.XPath;
public static partial class ScriptToCustomDataPart
{
    // Functions
    private static void fxfunctions(XmlQueryRuntime runtime, IList<XPathItem> text, XPathNavigator functions, IList<XPathItem> lcid, IList<XPathItem> count, IList<XPathItem> last)
    {
        XmlQueryOutput results = runtime.Output;
        // A functions value beginning with a double quote skips the whole chain, and the text goes
        // straight to printFunctionText.
        if (!XsltFunctions.StartsWith(functions.Value, "\""))
        {
            XmlQueryNodeSequence fnCalls = new XmlQueryNodeSequence();
            AttributeIterator attributes = default(AttributeIterator);
            IList<XPathNavigator> nodes = XsltConvert.ToNodeSet(functions);
            for (int i = 0; i < nodes.Count; i++)
            {
                // The same AttributeIterator is re-created for each node. Attributes from all
                // nodes are gathered into one ordered sequence of clones.
                attributes.Create(nodes[i]);
                while (attributes.MoveNext())
                {
                    XPathNavigator attribute = attributes.Current;
                    // The prefixed name is built so that the "f" test and every later prefix test
                    // see the same qualified name that appears in the markup.
                    string attributeName = attribute.Prefix.Length != 0 ? attribute.Prefix + ":" + attribute.LocalName : attribute.LocalName;
                    if (XsltFunctions.StartsWith(attributeName, "f"))
                    {
                        fnCalls.AddClone(attribute);
                    }
                }
            }

            // nr is the 1-based position of the current call in fnCalls. It is passed to the
            // recursive call as its count, and fnCalls.Count is passed as last.
            int nr = 0;
            for (int j = 0; j < fnCalls.Count; j++)
            {
                XPathNavigator elem = fnCalls[j];
                nr = nr + 1;
                // The comparison of nr against the incoming count only runs when count is truthy.
                // On the outermost call count is usually empty, so no call is skipped.
                if (XsltConvert.ToBoolean(count))
                {
                    if (!runtime.XsltFunctions.RelationalOperator(4d, new XmlQueryItemSequence(XmlILStorageConverter.DoubleToAtomicValue(XsltConvert.ToDouble(nr), 2, runtime)), count))
                    {
                        continue;
                    }
                }
                // Everything the chosen helper writes to results from here on goes into a new
                // fragment instead of the caller's output. EndRtfConstruction below closes it and
                // restores results, so the two calls must stay paired.
                runtime.StartRtfConstruction("file:///c:/Users/jdoe/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl", out results);
                // Dispatch uses prefix matching, so a suffixed name such as fReplace2 is handled
                // as fReplace. This also lets one element carry the same function more than once.
                // The order of the tests matters: fSubstringBefore and fSubstringAfter must be
                // tested before fSubstring, and fTrimURL before fTrim.
                string fnName = elem.Prefix.Length != 0 ? elem.Prefix + ":" + elem.LocalName : elem.LocalName;
                if (XsltFunctions.StartsWith(fnName, "fSubstringBefore"))
                {
                    fxsubstringbefore(runtime, text, elem, fnName);
                }

                else if (XsltFunctions.StartsWith(fnName, "fSubstringAfter"))
                {
                    fxsubstringafter(runtime, text, elem, fnName);
                }

                else if (XsltFunctions.StartsWith(fnName, "fSubstring"))
                {
                    fxsubstring(runtime, text, elem);
                }

                else if (XsltFunctions.StartsWith(fnName, "fCase"))
                {
                    // The four values are distinct strings, so at most one branch writes. Any
                    // other value writes nothing, and the fragment stays empty.
                    if (string.Equals(elem.Value, "upper"))
                    {
                        au(runtime, text);
                    }

                    if (string.Equals(elem.Value, "lower"))
                    {
                        av(runtime, text);
                    }

                    if (string.Equals(elem.Value, "lowerUnicode"))
                    {
                        string lowered = ((Script1)runtime.GetEarlyBoundObject(0)).ToLowerCase(XsltConvert.ToString(text));
                        if (lowered == null)
                        {
                            runtime.ThrowException("Extension functions cannot return null values.");
                        }
                        results.WriteStringUnchecked(lowered);
                    }

                    if (string.Equals(elem.Value, "upperUnicode"))
                    {
                        string uppered = ((Script1)runtime.GetEarlyBoundObject(0)).ToUpperCase(XsltConvert.ToString(text));
                        if (uppered == null)
                        {
                            runtime.ThrowException("Extension functions cannot return null values.");
                        }
                        results.WriteStringUnchecked(uppered);
                    }
                }

                else if (XsltFunctions.StartsWith(fnName, "fReplace"))
                {
                    // The attribute value is split at its first comma, and both halves are passed
                    // as string items. For "a,b" the halves are "a" and "b". With no comma, both
                    // halves are empty, following XPath substring-before and substring-after.
                    aw(runtime, text, new XmlQueryItemSequence(XmlILStorageConverter.StringToAtomicValue(XsltFunctions.SubstringBefore(elem.Value, ","), 1, runtime)), new XmlQueryItemSequence(XmlILStorageConverter.StringToAtomicValue(XsltFunctions.SubstringAfter(elem.Value, ","), 1, runtime)));
                }

                else if (XsltFunctions.StartsWith(fnName, "fFormattingNumber") || XsltFunctions.StartsWith(fnName, "fFormatingNumber"))
                {
                    fxformattingnumber(runtime, text, elem);
                }

                else if (XsltFunctions.StartsWith(fnName, "fFormattingNumeric"))
                {
                    fxformattingnumeric(runtime, text, elem, lcid);
                }

                else if (XsltFunctions.StartsWith(fnName, "fFormattingDate") || XsltFunctions.StartsWith(fnName, "fFormatingDate"))
                {
                    fxformattingdate(runtime, text, elem, lcid);
                }

                else if (XsltFunctions.StartsWith(fnName, "fTrimURL"))
                {
                    fxtrimurl(runtime, text, elem);
                }

                else if (XsltFunctions.StartsWith(fnName, "fTrim"))
                {
                    fxtrim(runtime, text, elem);
                }

                else if (XsltFunctions.StartsWith(fnName, "fSelectLine"))
                {
                    printTextLines(runtime, text, elem);
                }

                // The finished fragment becomes the text for the next level. That level rebuilds
                // the same fnCalls list from functions and passes the current count and total
                // along with it.
                XmlQueryNodeSequence temp = new XmlQueryNodeSequence(runtime.EndRtfConstruction(out results));
                fxfunctions(runtime, temp, functions, lcid, new XmlQueryItemSequence(XmlILStorageConverter.DoubleToAtomicValue(XsltConvert.ToDouble(nr), 2, runtime)), new XmlQueryItemSequence(XmlILStorageConverter.DoubleToAtomicValue(XsltConvert.ToDouble(fnCalls.Count), 2, runtime)));
            }
        }
        // This runs after the chain in every case, including the quoted-value case and a chain
        // with no matching attributes.
        printFunctionText(runtime, last, count, lcid, functions, text);
    }

    /// <summary>
    /// Formats the normalized text as a number. An option with a comma is split into two trimmed
    /// arguments, for example "x , y" becomes "x" and "y". Without a comma, the trimmed option is
    /// the only argument.
    /// </summary>
    private static void fxformattingnumber(XmlQueryRuntime runtime, IList<XPathItem> text, XPathNavigator options)
    { 
        XmlQueryOutput results = runtime.Output;
        XmlQueryOutput item23 = results;
        string formatted;
        if (XsltFunctions.Contains(options.Value, ","))
        {
            formatted = ((Script1)runtime.GetEarlyBoundObject(0)).FormatedNumber(XsltFunctions.NormalizeSpace(XsltConvert.ToString(text)), XsltFunctions.NormalizeSpace(XsltFunctions.SubstringBefore(options.Value, ",")), XsltFunctions.NormalizeSpace(XsltFunctions.SubstringAfter(options.Value, ",")));
            if (formatted == null)
            {
                runtime.ThrowException("Extension functions cannot return null values.");
            }
        }

        else
        {
            formatted = ((Script1)runtime.GetEarlyBoundObject(0)).FormatedNumber(XsltFunctions.NormalizeSpace(XsltConvert.ToString(text)), XsltFunctions.NormalizeSpace(options.Value));
            if (formatted == null)
            {
                runtime.ThrowException("Extension functions cannot return null values.");
            }
        }

        item23.WriteStringUnchecked(formatted);
    }

    private static void fxformattingdate(XmlQueryRuntime runtime, IList<XPathItem> text, XPathNavigator options, IList<XPathItem> lcid)
    {
        XmlQueryOutput results = runtime.Output;
        XmlQueryOutput item24 = results;
        // When lcid is empty or only whitespace, the literal "2055" is passed instead. The choice
        // is wrapped in a text fragment, and its string value is what reaches FormatedDate.
        string formatted = ((Script1)runtime.GetEarlyBoundObject(0)).FormatedDate(XsltFunctions.NormalizeSpace(XsltConvert.ToString(text)), XsltFunctions.NormalizeSpace(options.Value), runtime.TextRtfConstruction((!XsltConvert.ToBoolean(lcid) || string.Equals(XsltFunctions.NormalizeSpace(XsltConvert.ToString(lcid)), "")) ? "2055" : XsltConvert.ToString(lcid), "file:///c:/Users/jdoe/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl").Value);
        if (formatted == null)
        {
            runtime.ThrowException("Extension functions cannot return null values.");
        }
        item24.WriteStringUnchecked(formatted);
    }

    private static void fxformattingnumeric(XmlQueryRuntime runtime, IList<XPathItem> text, XPathNavigator options, IList<XPathItem> lcid)
    { 
        XmlQueryOutput results = runtime.Output;
        XmlQueryOutput item25 = results;
        // Unlike the date helper, this passes lcid on unchanged, with no fallback for an empty
        // value.
        string formatted = ((Script1)runtime.GetEarlyBoundObject(0)).FormattingNumeric(XsltFunctions.NormalizeSpace(XsltConvert.ToString(text)), XsltFunctions.NormalizeSpace(options.Value), XsltConvert.ToString(lcid));
        if (formatted == null)
        {
            runtime.ThrowException("Extension functions cannot return null values.");
        }
        item25.WriteStringUnchecked(formatted);
    }

    private static void fxsubstring(XmlQueryRuntime runtime, IList<XPathItem> text, XPathNavigator substring)
    {
        XmlQueryOutput results = runtime.Output;
        // A blank option writes the text unchanged and without normalizing it. Otherwise the text
        // is space-normalized and cut with 1-based XPath substring: a single number is the start,
        // and "start,length" adds a length. For example, text "  abcdef " with option "2,3"
        // becomes "bcd".
        results.WriteStringUnchecked(string.Equals(XsltFunctions.NormalizeSpace(substring.Value), "") ? XsltConvert.ToString(text) : (!XsltFunctions.Contains(substring.Value, ",")) ? XsltFunctions.Substring(XsltFunctions.NormalizeSpace(XsltConvert.ToString(text)), XsltConvert.ToDouble(XsltFunctions.NormalizeSpace(substring.Value))) : XsltFunctions.Substring(XsltFunctions.NormalizeSpace(XsltConvert.ToString(text)), XsltConvert.ToDouble(XsltFunctions.NormalizeSpace(XsltFunctions.SubstringBefore(substring.Value, ","))), XsltConvert.ToDouble(XsltFunctions.NormalizeSpace(XsltFunctions.SubstringAfter(substring.Value, ",")))));
    }

    private static void fxsubstringbefore(XmlQueryRuntime runtime, IList<XPathItem> text, XPathNavigator substring, string functionName)
    { 
        XmlQueryOutput results = runtime.Output;
        // An empty separator, or one that is not found in the text, falls to the second branch.
        // For text "a-b-c" with "-" the output is "a".
        if (!string.Equals(substring.Value, "") && XsltFunctions.Contains(XsltConvert.ToString(text), substring.Value))
        {
            results.WriteStringUnchecked(XsltFunctions.SubstringBefore(XsltConvert.ToString(text), substring.Value));
        }

        else if (!XsltFunctions.StartsWith(functionName, "fSubstringBeforeOrEmpty"))
        {
            results.WriteStringUnchecked(XsltConvert.ToString(text));
        }

    }
    private static void fxsubstringafter(XmlQueryRuntime runtime, IList<XPathItem> text, XPathNavigator substring, string functionName)
    {
        XmlQueryOutput results = runtime.Output;
        // This mirrors fxsubstringbefore. For text "a-b-c" with "-" the output is "b-c", and the
        // OrEmpty variant writes nothing when the separator is missing.
        if (!string.Equals(substring.Value, "") && XsltFunctions.Contains(XsltConvert.ToString(text), substring.Value))
        {
            results.WriteStringUnchecked(XsltFunctions.SubstringAfter(XsltConvert.ToString(text), substring.Value));
        }

        else if (!XsltFunctions.StartsWith(functionName, "fSubstringAfterOrEmpty"))
        {
            results.WriteStringUnchecked(XsltConvert.ToString(text));
        }

    }

    private static void fxtrim(XmlQueryRuntime runtime, IList<XPathItem> text, XPathNavigator options)
    { 
        XmlQueryOutput results = runtime.Output;
        XmlQueryOutput item29 = results; 
        // The marker is the trimmed third comma-separated field, which needs at least two commas.
        // Otherwise it is "...".
        XPathNavigator templen = runtime.TextRtfConstruction(((XsltFunctions.Contains(options.Value, ",")) && (XsltFunctions.Contains(XsltFunctions.SubstringAfter(options.Value, ","), ","))) ? XsltFunctions.NormalizeSpace(XsltFunctions.SubstringAfter(XsltFunctions.SubstringAfter(options.Value, ","), ",")) : "...", "file:///c:/Users/jdoe/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl");
        // tlen is the maximum length minus the marker length. The maximum is taken from the first
        // field if it is numeric, else from the whole option if it is numeric. A blank or
        // non-numeric option gives a fixed 1000 with no subtraction. For "10,right" with the
        // default marker, tlen is 7.
        XPathNavigator tlen = runtime.TextRtfConstruction(((!XsltFunctions.Contains(options.Value, ",")) || double.IsNaN(XsltConvert.ToDouble(XsltFunctions.NormalizeSpace(XsltFunctions.SubstringBefore(options.Value, ","))))) ? (((string.Equals(XsltFunctions.NormalizeSpace(options.Value), "")) || double.IsNaN(XsltConvert.ToDouble(XsltFunctions.NormalizeSpace(options.Value)))) ? "1000" : XsltConvert.ToString(XsltConvert.ToDouble(XsltFunctions.NormalizeSpace(options.Value)) - XsltConvert.ToDouble(templen.Value.Length))) : XsltConvert.ToString(XsltConvert.ToDouble(XsltFunctions.NormalizeSpace(XsltFunctions.SubstringBefore(options.Value, ","))) - XsltConvert.ToDouble(templen.Value.Length)), "file:///c:/Users/jdoe/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl");
        // Position words are searched anywhere in the option. Middle words take precedence over
        // left, and anything else means right.
        XPathNavigator pos = runtime.TextRtfConstruction((XsltFunctions.Contains(options.Value, "middle") || XsltFunctions.Contains(options.Value, "Middle") || XsltFunctions.Contains(options.Value, "mid") || XsltFunctions.Contains(options.Value, "center")) ? "middle" : ((XsltFunctions.Contains(options.Value, "left") || XsltFunctions.Contains(options.Value, "Left")) ? "left" : "right"), "file:///c:/Users/jdoe/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl");
        // The text is shortened only when it is longer than tlen plus the marker length. Take
        // "abcdefghijkl" (12 chars) with tlen 7. Right gives "abcdefg...". Left gives "..." plus
        // the text from position 6, so "...fghijkl". Middle uses XPath rounding: substring(1, 3.5)
        // gives "abcd", and substring(9.5, 3) gives "jkl", so the result is "abcd...jkl".
        item29.WriteStringUnchecked((XsltConvert.ToDouble(XsltConvert.ToString(text).Length) > (XsltConvert.ToDouble(tlen.Value) + XsltConvert.ToDouble(templen.Value.Length))) ? ((string.Equals(pos.Value, "left")) ? (templen.Value + XsltFunctions.Substring(XsltConvert.ToString(text), XsltConvert.ToDouble(XsltConvert.ToString(text).Length) - XsltConvert.ToDouble(tlen.Value) + 1, XsltConvert.ToDouble(tlen.Value) + 1)) : ((string.Equals(pos.Value, "middle")) ? (XsltFunctions.Substring(XsltConvert.ToString(text), 1, XsltConvert.ToDouble(tlen.Value) / 2) + templen.Value + XsltFunctions.Substring(XsltConvert.ToString(text), (XsltConvert.ToDouble(XsltConvert.ToString(text).Length) - XsltConvert.ToDouble(tlen.Value) / 2) + 1, Math.Floor(XsltConvert.ToDouble(tlen.Value) / 2))) : (XsltFunctions.Substring(XsltConvert.ToString(text), 1, XsltConvert.ToDouble(tlen.Value)) + templen.Value))) : XsltConvert.ToString(text));
    }

    private static void fxtrimurl(XmlQueryRuntime runtime, IList<XPathItem> url, XPathNavigator options)
    { 
        XmlQueryOutput results = runtime.Output;
        XmlQueryOutput item30 = results; 
        // levels is the third comma field as a number when it parses, otherwise "1". It is passed
        // to both folder helpers as a string.
        XPathNavigator levels = runtime.TextRtfConstruction((XsltFunctions.Contains(options.Value, ",") && XsltFunctions.Contains(XsltFunctions.SubstringAfter(options.Value, ","), ",") && !double.IsNaN(XsltConvert.ToDouble(XsltFunctions.NormalizeSpace(XsltFunctions.SubstringAfter(XsltFunctions.SubstringAfter(options.Value, ","), ","))))) ? XsltConvert.ToString(XsltConvert.ToDouble(XsltFunctions.NormalizeSpace(XsltFunctions.SubstringAfter(XsltFunctions.SubstringAfter(options.Value, ","), ",")))) : "1", "file:///c:/Users/jdoe/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl");
        string item31;
        // The mode and side are each made into text fragments and compared at once. Options
        // mentioning folder go to the folder branch, and everything else goes to getFilename.
        if (string.Equals(runtime.TextRtfConstruction((XsltFunctions.Contains(options.Value, "folder") || XsltFunctions.Contains(options.Value, "Folder")) ? "folder" : "file", "file:///c:/Users/jdoe/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl").Value, "folder"))
        { 
            // A value mentioning left or Left selects getLeftURLDirs. Any other value selects
            // getRightURLDirs.
            if (string.Equals(runtime.TextRtfConstruction((XsltFunctions.Contains(options.Value, "left") || XsltFunctions.Contains(options.Value, "Left")) ? "left" : "right", "file:///c:/Users/jdoe/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl").Value, "left"))
            {
                item31 = ((Script1)runtime.GetEarlyBoundObject(0)).getLeftURLDirs(XsltConvert.ToString(url), levels.Value);
                if (item31 == null)
                {
                    runtime.ThrowException("Extension functions cannot return null values.");
                }
            }

            else
            {
                item31 = ((Script1)runtime.GetEarlyBoundObject(0)).getRightURLDirs(XsltConvert.ToString(url), levels.Value);
                if (item31 == null)
                {
                    runtime.ThrowException("Extension functions cannot return null values.");
                }
            }

        }

        else
        {
            item31 = ((Script1)runtime.GetEarlyBoundObject(0)).getFilename(XsltConvert.ToString(url));
            if (item31 == null)
            {
                runtime.ThrowException("Extension functions cannot return null values.");
            }
        }

        // Each branch either sets item31 or throws through ThrowException, so a null result is
        // never written.
        item30.WriteStringUnchecked(item31);
    }
}
