/*
 * Text helpers running on the XSLT runtime pick a numbered range of lines out of a text, evaluate
 * condition strings joined by and/or separators, print text line by line with a prefix, and
 * assemble the content of a custom part element. Several methods first capture a callee's output
 * in a result-tree fragment between StartRtfConstruction and EndRtfConstruction, then test or
 * reshape that captured value before writing the final answer. Each of those calls hands back the
 * writer to use next through its out parameter, so starts and ends must pair up in nested order.
 * Repetition over lines and over condition parts is done by self-recursion, one call per line or
 * part.
 */
#pragma warning disable 1591

public static partial class ScriptToCustomDataPart
{
    /// <summary>
    /// Selects lines from text using an options string of the form start,end and passes them on.
    /// start is the number before the comma, or the whole options value when there is no comma, and
    /// falls back to 1 when that part is not a number. end is the number after the comma, 10000
    /// when that part is found inside the string ?|*|~, and empty otherwise. Examples: "3,7" gives
    /// 3 and 7, "5" gives 5 and empty, "2,*" gives 2 and 10000, "x" gives 1 and empty.
    /// </summary>
    private static void printTextLines(global::System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathItem> text, global::System.Xml.XPath.XPathNavigator options)
    {
        global::System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        global::System.Xml.Xsl.Runtime.XmlQueryRuntime copyRuntime = runtime;
        global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence copyContent = default(global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence);

        // Opens the outermost fragment; everything written until its matching EndRtfConstruction
        // becomes copyContent. The out parameter replaces output, so later writes land in the
        // newest open fragment.
        runtime.StartRtfConstruction("file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl", out output);
        global::System.Xml.Xsl.Runtime.XmlQueryRuntime replaceRuntime = runtime;
        global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence lines = default(global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence);

        // Opens a second, nested fragment that collects what printLinesInRange writes. It is
        // closed into lines only after the end value's own fragment has been closed.
        runtime.StartRtfConstruction("file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl", out output);
        global::System.Xml.Xsl.Runtime.XmlQueryRuntime rangeRuntime = runtime;
        global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathItem> rangeText = text;
        global::System.Xml.XPath.XPathNavigator start = runtime.TextRtfConstruction(((!global::System.Xml.Xsl.Runtime.XsltFunctions.Contains(options.Value, ",")) || double.IsNaN(global::System.Xml.Xsl.Runtime.XsltConvert.ToDouble(global::System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(global::System.Xml.Xsl.Runtime.XsltFunctions.SubstringBefore(options.Value, ","))))) ? ((global::System.Xml.Xsl.Runtime.XsltFunctions.Contains(options.Value, ",") || double.IsNaN(global::System.Xml.Xsl.Runtime.XsltConvert.ToDouble(options.Value))) ? "1" : global::System.Xml.Xsl.Runtime.XsltConvert.ToString(global::System.Xml.Xsl.Runtime.XsltConvert.ToDouble(options.Value))) : global::System.Xml.Xsl.Runtime.XsltConvert.ToString(global::System.Xml.Xsl.Runtime.XsltConvert.ToDouble(global::System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(global::System.Xml.Xsl.Runtime.XsltFunctions.SubstringBefore(options.Value, ",")))), "file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl");
        // Opens a third fragment that holds only the end value. When neither branch below writes
        // anything, end is an empty text, and printLinesInRange then narrows the range to the
        // single line at start.
        runtime.StartRtfConstruction("file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl", out output);
        if (global::System.Xml.Xsl.Runtime.XsltFunctions.Contains(options.Value, ",") && !double.IsNaN(global::System.Xml.Xsl.Runtime.XsltConvert.ToDouble(global::System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(global::System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(options.Value, ",")))))
        {
            output.WriteStringUnchecked(global::System.Xml.Xsl.Runtime.XsltConvert.ToString(global::System.Xml.Xsl.Runtime.XsltConvert.ToDouble(global::System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(global::System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(options.Value, ",")))));
        }
        else if (global::System.Xml.Xsl.Runtime.XsltFunctions.Contains(options.Value, ",") && global::System.Xml.Xsl.Runtime.XsltFunctions.Contains("?|*|~", global::System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(global::System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(options.Value, ","))))
        {
            // Reached for a comma followed by a part contained in ?|*|~. Because contains with an
            // empty pattern is true, an options value such as "4," also lands here and gets 10000.
            output.WriteStringUnchecked("10000");
        }
        global::System.Xml.XPath.XPathNavigator end = runtime.EndRtfConstruction(out output);
        global::System.Xml.Xsl.Runtime.XmlQueryItemSequence count = default(global::System.Xml.Xsl.Runtime.XmlQueryItemSequence);
        // An empty string as count makes printLinesInRange start its line counter at 0.
        count = global::System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(count, global::System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        // Writes into the lines fragment rather than the caller's output, because that fragment is
        // still open.
        printLinesInRange(rangeRuntime, rangeText, start, end, count);
        lines = global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(lines, runtime.EndRtfConstruction(out output));
        global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence placeholder = default(global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        // The same #n# marker that printLinesInRange puts in front of each remaining text is
        // handed to aw together with the newline value.
        placeholder = global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(placeholder, runtime.TextRtfConstruction("#n#", "file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl"));
        global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence newline = default(global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        newline = global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(newline, ScriptToCustomDataPart.newline_intern(runtime));
        // Anything written during this call lands in the still-open outermost fragment.
        aw(replaceRuntime, lines, placeholder, newline);
        // Closing the outermost fragment restores the caller's writer, so copyOf writes to the
        // output this method was called with.
        copyContent = global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(copyContent, runtime.EndRtfConstruction(out output));
        copyOf(copyRuntime, copyContent);
    }

    /// <summary>
    /// Walks text one line at a time by recursion, numbering lines from 0, and emits only the lines
    /// whose number lies between start and last inclusive. Each call runs ao on the current text,
    /// captures the result and splits it at the first newline value. The part before the newline is
    /// written if its number is in range, and the part after it, prefixed with #n#, goes to the
    /// next call with the count raised by one. The final piece without a newline goes to ap
    /// instead, again only if in range. Recursion continues for every line break, even after the
    /// range has been passed.
    /// </summary>
    private static void printLinesInRange(global::System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathItem> text, global::System.Xml.XPath.XPathNavigator start, global::System.Xml.XPath.XPathNavigator end, global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathItem> count)
    {
        global::System.Xml.Xsl.Runtime.XmlQueryItemSequence emptyText = default(global::System.Xml.Xsl.Runtime.XmlQueryItemSequence), emptyOptions = default(global::System.Xml.Xsl.Runtime.XmlQueryItemSequence), remainingText = default(global::System.Xml.Xsl.Runtime.XmlQueryItemSequence), nextCount = default(global::System.Xml.Xsl.Runtime.XmlQueryItemSequence);
        global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence lineContent = default(global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence), trackedFlag = default(global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        global::System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        // On the first call count is an empty string, so current is 0; later calls pass a number.
        // A blank or non-numeric count also gives 0.
        global::System.Xml.XPath.XPathNavigator current = runtime.TextRtfConstruction(((!global::System.Xml.Xsl.Runtime.XsltConvert.ToBoolean(count)) || ((global::System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(global::System.Xml.Xsl.Runtime.XsltConvert.ToString(count)) == "") || double.IsNaN(global::System.Xml.Xsl.Runtime.XsltConvert.ToDouble(global::System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(global::System.Xml.Xsl.Runtime.XsltConvert.ToString(count)))))) ? "0" : global::System.Xml.Xsl.Runtime.XsltConvert.ToString(global::System.Xml.Xsl.Runtime.XsltConvert.ToDouble(global::System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(global::System.Xml.Xsl.Runtime.XsltConvert.ToString(count)))), "file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl");
        bool hasText = false;
        if (global::System.Xml.Xsl.Runtime.XsltConvert.ToBoolean(text))
        {
            emptyText = global::System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(emptyText, global::System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
            // Processing continues only when the EqualityOperator comparison with code 1 against
            // an empty string is true. An empty text sequence skips the test and returns at once.
            if (runtime.XsltFunctions.EqualityOperator(1, text, emptyText))
            {
                hasText = true;
            }
        }
        if (!hasText)
        {
            return;
        }
        global::System.Xml.XPath.XPathNavigator last = runtime.TextRtfConstruction(((((global::System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(end.Value) == "") || double.IsNaN(global::System.Xml.Xsl.Runtime.XsltConvert.ToDouble(global::System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(end.Value))))) || (!(global::System.Xml.Xsl.Runtime.XsltConvert.ToDouble(end.Value) >= global::System.Xml.Xsl.Runtime.XsltConvert.ToDouble(start.Value)))) ? global::System.Xml.Xsl.Runtime.XsltConvert.ToString(global::System.Xml.Xsl.Runtime.XsltConvert.ToDouble(global::System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(start.Value))) : global::System.Xml.Xsl.Runtime.XsltConvert.ToString(global::System.Xml.Xsl.Runtime.XsltConvert.ToDouble(global::System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(end.Value))), "file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl");
        // Captures ao's output in a fragment instead of writing it, so the result can be searched
        // for line breaks.
        runtime.StartRtfConstruction("file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl", out output);
        global::System.Xml.Xsl.Runtime.XmlQueryRuntime changeRuntime = runtime;
        global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathItem> changeText = text;
        global::System.Xml.XPath.XPathNavigator changeFlag = runtime.TextRtfConstruction("false", "file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl");
        emptyOptions = global::System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(emptyOptions, global::System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
        ao(changeRuntime, changeText, changeFlag, emptyOptions);
        global::System.Xml.XPath.XPathNavigator content = runtime.EndRtfConstruction(out output);
        // When a line break is present, only the text before the first break belongs to the
        // current line.
        if (global::System.Xml.Xsl.Runtime.XsltFunctions.Contains(content.Value, ScriptToCustomDataPart.newline_intern(runtime).Value))
        {
            if (((global::System.Xml.Xsl.Runtime.XsltConvert.ToDouble(current.Value) >= global::System.Xml.Xsl.Runtime.XsltConvert.ToDouble(start.Value))) && ((global::System.Xml.Xsl.Runtime.XsltConvert.ToDouble(current.Value) <= global::System.Xml.Xsl.Runtime.XsltConvert.ToDouble(last.Value))))
            {
                output.WriteString(global::System.Xml.Xsl.Runtime.XsltFunctions.SubstringBefore(content.Value, ScriptToCustomDataPart.newline_intern(runtime).Value));
            }
            global::System.Xml.Xsl.Runtime.XmlQueryRuntime nextRuntime = runtime;
            // The remainder gets the #n# marker put in front of it again before the recursive
            // call, so the next ao call receives it with that marker.
            remainingText = global::System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(remainingText, global::System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("#n#" + global::System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(content.Value, ScriptToCustomDataPart.newline_intern(runtime).Value), 1, runtime));
            global::System.Xml.Xsl.Runtime.XmlQueryItemSequence nextText = remainingText;
            global::System.Xml.XPath.XPathNavigator nextStart = start;
            global::System.Xml.XPath.XPathNavigator nextEnd = end;
            // The next line number is current plus one, stored as a double atomic value. start and
            // end are passed unchanged, so last is recomputed from them on every call.
            nextCount = global::System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(nextCount, global::System.Xml.Xsl.Runtime.XmlILStorageConverter.DoubleToAtomicValue(global::System.Xml.Xsl.Runtime.XsltConvert.ToDouble(current.Value) + 1, 2, runtime));
            ScriptToCustomDataPart.printLinesInRange(nextRuntime, nextText, nextStart, nextEnd, nextCount);
            return;
        }
        // No line break is left, so this is the final line. It goes to ap with a false flag only
        // when its number is in range; otherwise nothing more is written.
        if (((global::System.Xml.Xsl.Runtime.XsltConvert.ToDouble(current.Value) >= global::System.Xml.Xsl.Runtime.XsltConvert.ToDouble(start.Value))) && ((global::System.Xml.Xsl.Runtime.XsltConvert.ToDouble(current.Value) <= global::System.Xml.Xsl.Runtime.XsltConvert.ToDouble(last.Value))))
        {
            global::System.Xml.Xsl.Runtime.XmlQueryRuntime replaceRuntime = runtime;
            lineContent = global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(lineContent, content);
            global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence replaceContent = lineContent;
            trackedFlag = global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(trackedFlag, runtime.TextRtfConstruction("false", "file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl"));
            ap(replaceRuntime, replaceContent, trackedFlag);
            return;
        }
    }

    /// <summary>
    /// Evaluates a list of condition nodes and writes true or false, or whatever the chosen
    /// evaluator writes. An empty list, or any node with an empty value, counts as true. Only the
    /// first node's value is searched for the and and or separators. When it holds the and
    /// separator, evaluateAndConditions handles it even if an or separator is also present;
    /// otherwise an or separator goes to evaluateOrConditions, and a value with neither goes to
    /// evaluateSingleCondition as a single condition.
    /// </summary>
    private static void evaluateConditions(global::System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, global::System.Xml.XPath.XPathNavigator context, global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathNavigator> conditions, global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathItem> relativUrl, string model, string data, string datatype)
    {
        global::System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        bool hasEmptyCondition = false;
        // Stops at the first empty value, since one empty entry is enough to make the whole result
        // true.
        for (int index = 0; index < conditions.Count; index++)
        {
            if (conditions[index].Value == "")
            {
                hasEmptyCondition = true;
                break;
            }
        }
        if ((conditions.Count == 0) || hasEmptyCondition)
        {
            output.WriteString("true");
            return;
        }
        if ((!global::System.Xml.Xsl.Runtime.XsltFunctions.Contains(((conditions.Count == 0) ? "" : conditions[0].Value), ScriptToCustomDataPart.orCondition(runtime).Value)) && (!global::System.Xml.Xsl.Runtime.XsltFunctions.Contains(((conditions.Count == 0) ? "" : conditions[0].Value), ScriptToCustomDataPart.andCondition(runtime).Value)))
        {
            // The same node list is passed twice, both as the element list and as the condition
            // itself.
            ScriptToCustomDataPart.evaluateSingleCondition(runtime, context, conditions, conditions, relativUrl, model, data, datatype);
        }
        else
        {
            if (global::System.Xml.Xsl.Runtime.XsltFunctions.Contains(((conditions.Count == 0) ? "" : conditions[0].Value), ScriptToCustomDataPart.andCondition(runtime).Value))
            {
                // NavigatorsToItems turns the nodes into items. Converting that list to a string
                // later yields the first node's value, following XPath string conversion of a node
                // list.
                ScriptToCustomDataPart.evaluateAndConditions(runtime, context, global::System.Xml.Xsl.Runtime.XmlILStorageConverter.NavigatorsToItems(conditions), conditions, relativUrl, model, data, datatype);
            }
            else
            {
                if (global::System.Xml.Xsl.Runtime.XsltFunctions.Contains(((conditions.Count == 0) ? "" : conditions[0].Value), ScriptToCustomDataPart.orCondition(runtime).Value))
                {
                    ScriptToCustomDataPart.evaluateOrConditions(runtime, context, global::System.Xml.Xsl.Runtime.XmlILStorageConverter.NavigatorsToItems(conditions), conditions, relativUrl, model, data, datatype);
                }
                else
                {
                    output.WriteString("false");
                }
            }
        }
    }

    /// <summary>
    /// Uses the same emptiness check as evaluateConditions but with the opposite outcome. An empty
    /// list, or any empty value, writes false, and only a list whose values are all non-empty is
    /// handed to evaluateConditions.
    /// </summary>
    private static void evaluateConditionsIfNotEmpty(global::System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, global::System.Xml.XPath.XPathNavigator context, global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathNavigator> conditions, global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathItem> relativUrl, string model, string data, string datatype)
    {
        global::System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        bool hasEmptyCondition = false;
        for (int index = 0; index < conditions.Count; index++)
        {
            if (conditions[index].Value == "")
            {
                hasEmptyCondition = true;
                break;
            }
        }
        if ((conditions.Count == 0) || hasEmptyCondition)
        {
            output.WriteStringUnchecked("false");
        }
        else
        {
            ScriptToCustomDataPart.evaluateConditions(runtime, context, conditions, relativUrl, model, data, datatype);
            return;
        }
    }

    /// <summary>
    /// Evaluates a string of parts joined by the andCondition separator from left to right, one
    /// part per call. Each part is evaluated by evaluateSingleCondition into a fragment, and a
    /// result of false writes false at once and stops. Otherwise the text after the first
    /// separator, space-normalized, goes to a recursive call, and the last part decides the
    /// outcome: true is written as true, and any other text is written as an error message
    /// containing that text. Example with parts A, B, C: if A is true and B is false, false is
    /// written and C is never evaluated.
    /// </summary>
    private static void evaluateAndConditions(global::System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, global::System.Xml.XPath.XPathNavigator context, global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathItem> andConditions, global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathNavigator> andConditionsElement, global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathItem> relativUrl, string model, string data, string datatype)
    {
        global::System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        runtime.StartRtfConstruction("file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl", out output);
        global::System.Xml.Xsl.Runtime.XmlQueryRuntime conditionRuntime = runtime;
        global::System.Xml.XPath.XPathNavigator conditionContext = context;
        global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathNavigator> conditionElements = andConditionsElement;
        global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence condition = default(global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        // Takes the part before the first separator, or the whole string when no separator is
        // left. andConditions is read as a string through its first item.
        condition = global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(condition, runtime.TextRtfConstruction(((!global::System.Xml.Xsl.Runtime.XsltFunctions.Contains(global::System.Xml.Xsl.Runtime.XsltConvert.ToString(andConditions), ScriptToCustomDataPart.andCondition(runtime).Value))) ? global::System.Xml.Xsl.Runtime.XsltConvert.ToString(andConditions) : global::System.Xml.Xsl.Runtime.XsltFunctions.SubstringBefore(global::System.Xml.Xsl.Runtime.XsltConvert.ToString(andConditions), ScriptToCustomDataPart.andCondition(runtime).Value), "file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl"));
        // Writes to the fragment opened above rather than to the caller.
        ScriptToCustomDataPart.evaluateSingleCondition(conditionRuntime, conditionContext, conditionElements, condition, relativUrl, model, data, datatype);
        // Closing the fragment restores output to the caller's writer, so the writes below reach
        // the caller.
        global::System.Xml.XPath.XPathNavigator result = runtime.EndRtfConstruction(out output);
        global::System.Xml.Xsl.Runtime.XmlQueryItemSequence remainingConditions = default(global::System.Xml.Xsl.Runtime.XmlQueryItemSequence);
        if (result.Value == "false")
        {
            output.WriteString("false");
        }
        else
        {
            // A part that returns neither true nor false does not stop the chain when more parts
            // follow; only the last part's result is checked for that. A trailing separator
            // followed only by spaces ends the chain at the current part.
            if (((global::System.Xml.Xsl.Runtime.XsltFunctions.Contains(global::System.Xml.Xsl.Runtime.XsltConvert.ToString(andConditions), ScriptToCustomDataPart.andCondition(runtime).Value)) && (global::System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(global::System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(global::System.Xml.Xsl.Runtime.XsltConvert.ToString(andConditions), ScriptToCustomDataPart.andCondition(runtime).Value)) != "")))
            {
                global::System.Xml.Xsl.Runtime.XmlQueryRuntime nextRuntime = runtime;
                global::System.Xml.XPath.XPathNavigator nextContext = context;
                remainingConditions = global::System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(remainingConditions, global::System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue(global::System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(global::System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(global::System.Xml.Xsl.Runtime.XsltConvert.ToString(andConditions), ScriptToCustomDataPart.andCondition(runtime).Value)), 1, runtime));
                // andConditionsElement is passed along unchanged, while the condition string loses
                // one part per call.
                ScriptToCustomDataPart.evaluateAndConditions(nextRuntime, nextContext, remainingConditions, andConditionsElement, relativUrl, model, data, datatype);
            }
            else
            {
                output.WriteString(((result.Value != "true") ? "Error:EvaluationAndCondition! [" + result.Value + "]" : "true"));
            }
        }
    }

    /// <summary>
    /// Mirrors evaluateAndConditions for the orCondition separator. The first part whose result is
    /// true writes true and stops, and a false part moves on to the rest. The last part must give
    /// true or false; any other text is written as an error message containing it. Example with
    /// parts A, B: A false and B true writes true, while A false and B false writes false.
    /// </summary>
    private static void evaluateOrConditions(global::System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, global::System.Xml.XPath.XPathNavigator context, global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathItem> orConditions, global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathNavigator> orConditionsElement, global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathItem> relativUrl, string model, string data, string datatype)
    {
        global::System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        runtime.StartRtfConstruction("file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl", out output);
        global::System.Xml.Xsl.Runtime.XmlQueryRuntime conditionRuntime = runtime;
        global::System.Xml.XPath.XPathNavigator conditionContext = context;
        global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathNavigator> conditionElements = orConditionsElement;
        global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence condition = default(global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        condition = global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(condition, runtime.TextRtfConstruction(((!global::System.Xml.Xsl.Runtime.XsltFunctions.Contains(global::System.Xml.Xsl.Runtime.XsltConvert.ToString(orConditions), ScriptToCustomDataPart.orCondition(runtime).Value))) ? global::System.Xml.Xsl.Runtime.XsltConvert.ToString(orConditions) : global::System.Xml.Xsl.Runtime.XsltFunctions.SubstringBefore(global::System.Xml.Xsl.Runtime.XsltConvert.ToString(orConditions), ScriptToCustomDataPart.orCondition(runtime).Value), "file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl"));
        ScriptToCustomDataPart.evaluateSingleCondition(conditionRuntime, conditionContext, conditionElements, condition, relativUrl, model, data, datatype);
        global::System.Xml.XPath.XPathNavigator result = runtime.EndRtfConstruction(out output);
        global::System.Xml.Xsl.Runtime.XmlQueryItemSequence remainingConditions = default(global::System.Xml.Xsl.Runtime.XmlQueryItemSequence);
        if (result.Value == "true")
        {
            output.WriteString("true");
        }
        else
        {
            // As in the and chain, an unexpected result from a non-final part simply moves on to
            // the next part.
            if (((global::System.Xml.Xsl.Runtime.XsltFunctions.Contains(global::System.Xml.Xsl.Runtime.XsltConvert.ToString(orConditions), ScriptToCustomDataPart.orCondition(runtime).Value)) && (global::System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(global::System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(global::System.Xml.Xsl.Runtime.XsltConvert.ToString(orConditions), ScriptToCustomDataPart.orCondition(runtime).Value)) != "")))
            {
                global::System.Xml.Xsl.Runtime.XmlQueryRuntime nextRuntime = runtime;
                global::System.Xml.XPath.XPathNavigator nextContext = context;
                remainingConditions = global::System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(remainingConditions, global::System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue(global::System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(global::System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(global::System.Xml.Xsl.Runtime.XsltConvert.ToString(orConditions), ScriptToCustomDataPart.orCondition(runtime).Value)), 1, runtime));
                ScriptToCustomDataPart.evaluateOrConditions(nextRuntime, nextContext, remainingConditions, orConditionsElement, relativUrl, model, data, datatype);
            }
            else
            {
                output.WriteString(((result.Value != "false") ? "Error:EvaluationOrCondition! [" + result.Value + "]" : "false"));
            }
        }
    }

    /// <summary>
    /// Prints text line by line, writing lineprefix before each line and the newline value after
    /// every line except the last. Each line is space-normalized, but the text after the first
    /// newline goes to the recursive call without normalizing, so its own breaks can still be
    /// found. Example, with N as the newline value: "a  bN c" writes the prefix, "a b", N, the
    /// prefix, then "c".
    /// </summary>
    private static void printWithLineBreak(global::System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathItem> @string, global::System.Xml.XPath.XPathNavigator lineprefix)
    {
        global::System.Xml.Xsl.Runtime.XmlQueryItemSequence remaining = default(global::System.Xml.Xsl.Runtime.XmlQueryItemSequence);
        global::System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        global::System.Xml.XPath.XPathNavigator newline;
        // The blank test uses the normalized text, so a text of only spaces prints nothing, and a
        // trailing newline adds no extra prefixed line. Empty lines between filled ones still get
        // their prefix and newline.
        if (global::System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(global::System.Xml.Xsl.Runtime.XsltConvert.ToString(@string)) != "")
        {
            newline = ScriptToCustomDataPart.newline_intern(runtime);
            if (global::System.Xml.Xsl.Runtime.XsltFunctions.Contains(global::System.Xml.Xsl.Runtime.XsltConvert.ToString(@string), newline.Value))
            {
                output.WriteString(lineprefix.Value);
                output.WriteString(global::System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(global::System.Xml.Xsl.Runtime.XsltFunctions.SubstringBefore(global::System.Xml.Xsl.Runtime.XsltConvert.ToString(@string), newline.Value)));
                output.WriteString(newline.Value);
                global::System.Xml.Xsl.Runtime.XmlQueryRuntime nextRuntime = runtime;
                remaining = global::System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(remaining, global::System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue(global::System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(global::System.Xml.Xsl.Runtime.XsltConvert.ToString(@string), newline.Value), 1, runtime));
                ScriptToCustomDataPart.printWithLineBreak(nextRuntime, remaining, lineprefix);
                return;
            }
            output.WriteString(lineprefix.Value);
            output.WriteString(global::System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(global::System.Xml.Xsl.Runtime.XsltConvert.ToString(@string)));
        }
    }

    /// <summary>
    /// Acts only when xpathNorm is non-empty and begins with a double quote. It then removes every
    /// double quote, not just the outer pair, and hands the result to ax together with xpath and an
    /// empty options value. Example: a quoted "abc" becomes abc. Any other xpathNorm writes nothing
    /// here.
    /// </summary>
    private static void printQuotedXPath(global::System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, global::System.Xml.XPath.XPathNavigator test, global::System.Xml.XPath.XPathNavigator xpathNorm, string xpathRestElements, string datatype, global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathItem> data, global::System.Xml.XPath.XPathNavigator xpath)
    {
        global::System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        global::System.Xml.Xsl.Runtime.XmlQueryItemSequence unquoted = default(global::System.Xml.Xsl.Runtime.XmlQueryItemSequence), emptyOptions = default(global::System.Xml.Xsl.Runtime.XmlQueryItemSequence);
        if (((xpathNorm.Value != "") && global::System.Xml.Xsl.Runtime.XsltFunctions.StartsWith(xpathNorm.Value, "\"")))
        {
            global::System.Xml.Xsl.Runtime.XmlQueryRuntime evaluateRuntime = runtime;
            unquoted = global::System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(unquoted, global::System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue(global::System.Xml.Xsl.Runtime.XsltFunctions.Translate(xpathNorm.Value, "\"", ""), 1, runtime));
            global::System.Xml.Xsl.Runtime.XmlQueryItemSequence value = unquoted;
            global::System.Xml.XPath.XPathNavigator evaluateXPath = xpath;
            emptyOptions = global::System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(emptyOptions, global::System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
            ScriptToCustomDataPart.ax(evaluateRuntime, value, evaluateXPath, emptyOptions);
        }
    }

    /// <summary>
    /// Writes text followed by the ##ENDFUNCTION## marker unless a check suppresses it. The check
    /// applies only when functions does not begin with a double quote and the comparison of last
    /// with count is not true, or either of them is empty. In that case the nodes of functions are
    /// searched for an attribute whose qualified name begins with f, and finding one suppresses the
    /// output. In every other case the text and marker are written.
    /// </summary>
    private static void printFunctionText(global::System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathItem> last, global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathItem> count, global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathItem> lcid, global::System.Xml.XPath.XPathNavigator functions, global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathItem> text)
    {
        global::System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        global::System.Xml.Xsl.Runtime.AttributeIterator attributes = default(global::System.Xml.Xsl.Runtime.AttributeIterator);
        // EqualityOperator is called with code 0. An empty last or count leads straight to the
        // attribute search without any comparison being made.
        if (((!global::System.Xml.Xsl.Runtime.XsltFunctions.StartsWith(functions.Value, "\"")) && (((!global::System.Xml.Xsl.Runtime.XsltConvert.ToBoolean(last)) || (!global::System.Xml.Xsl.Runtime.XsltConvert.ToBoolean(count)) || (!runtime.XsltFunctions.EqualityOperator(0, last, count))))))
        {
            int functionAttributeCount = 0;
            global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathNavigator> nodes = global::System.Xml.Xsl.Runtime.XsltConvert.ToNodeSet(functions);
            // The loop ends at the first matching attribute, so the counter is only ever 0 or 1.
            for (int index = 0; index < nodes.Count && functionAttributeCount == 0; index++)
            {
                global::System.Xml.XPath.XPathNavigator node = nodes[index];
                attributes.Create(node);
                while (attributes.MoveNext())
                {
                    string prefix = attributes.Current.Prefix;
                    string localName = attributes.Current.LocalName;
                    // The name is tested together with its prefix: an attribute p:fx does not
                    // match, while fx without a prefix, or any attribute whose prefix begins with
                    // f, does.
                    if (global::System.Xml.Xsl.Runtime.XsltFunctions.StartsWith(((prefix.Length == 0)) ? localName : prefix + ":" + localName, "f"))
                    {
                        functionAttributeCount = functionAttributeCount + 1;
                        break;
                    }
                }
            }
            if (functionAttributeCount == 0)
            {
                output.WriteString(global::System.Xml.Xsl.Runtime.XsltConvert.ToString(text));
                output.WriteString("##ENDFUNCTION##");
            }
        }
        else
        {
            output.WriteString(global::System.Xml.Xsl.Runtime.XsltConvert.ToString(text));
            output.WriteString("##ENDFUNCTION##");
        }
    }

    /// <summary>
    /// Builds the content of a custom part element in a fragment and passes it, together with type
    /// and contentEliminateStartLineBreak, to aj. Content counts as empty when nothing but spaces
    /// remains after every character of the newline value is removed. Empty content is replaced by
    /// the custompart_textElementEmpty value; other content goes to ap with
    /// contentEliminateStartLineBreak, and anything written during that call lands in the fragment.
    /// </summary>
    private static void printCustomPartElement(global::System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, global::System.Xml.XPath.XPathNavigator unserializedElementFormat, string validationMessage, string regex, string @required, string tooltip, string multilineRows, string multiline, global::System.Xml.XPath.XPathNavigator visible, string columnSpan, string column, string row, global::System.Xml.XPath.XPathNavigator tracked, global::System.Xml.XPath.XPathNavigator locked, global::System.Xml.XPath.XPathNavigator contentEliminateStartLineBreak, global::System.Xml.XPath.XPathNavigator content, global::System.Xml.XPath.XPathNavigator label, global::System.Xml.XPath.XPathNavigator id, global::System.Xml.XPath.XPathNavigator type)
    {
        global::System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        global::System.Xml.Xsl.Runtime.XmlQueryRuntime watcherRuntime = runtime;
        global::System.Xml.XPath.XPathNavigator watcherType = type;
        global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence elementContent = default(global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence);

        runtime.StartRtfConstruction("file:///c:/Users/devuser/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/CustomXmlPart.xsl", out output);
        global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence contentSequence = default(global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence), lineBreakSequence = default(global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        // Translate removes each character of the newline value on its own, not the value as a
        // substring, before the blank test.
        if (global::System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(global::System.Xml.Xsl.Runtime.XsltFunctions.Translate(content.Value, ScriptToCustomDataPart.newline_intern(runtime).Value, "")) != "")
        {
            global::System.Xml.Xsl.Runtime.XmlQueryRuntime replaceRuntime = runtime;
            contentSequence = global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(contentSequence, content);
            global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence replaceContent = contentSequence;
            lineBreakSequence = global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(lineBreakSequence, contentEliminateStartLineBreak);
            ap(replaceRuntime, replaceContent, lineBreakSequence);
        }
        else
        {
            output.WriteStringUnchecked(ScriptToCustomDataPart.custompart_textElementEmpty(runtime).Value);
        }
        // Closing the fragment first restores output, so aj is called with the caller's writer in
        // place.
        elementContent = global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(elementContent, runtime.EndRtfConstruction(out output));
        global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence watchedContent = elementContent;
        global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence watchedLineBreak = default(global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        watchedLineBreak = global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(watchedLineBreak, contentEliminateStartLineBreak);
        aj(watcherRuntime, watcherType, watchedContent, watchedLineBreak);
    }
}

#pragma warning restore 1591
