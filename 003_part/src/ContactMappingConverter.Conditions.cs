/*
 * Extracts line ranges from multi-line text, evaluates condition strings joined by AND/OR
 * separators, indents lines with a prefix, and writes a few marker strings and attributes, all
 * through the System.Xml.Xsl runtime. Each method writes its result to runtime.Output rather than
 * returning it. A caller that needs the value opens a result-tree fragment with
 * StartRtfConstruction, calls the method, and reads the text back from EndRtfConstruction, as the
 * AND/OR evaluators do around query_addcondition_partial. Condition strings are cut at the
 * separators returned by andCondition and orCondition and evaluated one segment per recursive
 * call. Line handling likewise recurses once per segment split at the newline_intern text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml.XPath;
using System.Xml.Schema;
using System.Xml.Xsl;
using System.Xml.Xsl.Runtime;


public static partial class ContactMappingConverter {
    
    /// <summary>
    /// Selects lines of text by the range in options ("start", "start,end", or "start," with an
    /// open end) and hands the selection to y; whatever y writes is captured and passed on to
    /// __root.
    /// </summary>
    static void query_lines(XmlQueryRuntime runtime, IList<XPathItem> text, XPathNavigator options) {
        {
            XmlQueryOutput output = runtime.Output;
			XmlQueryRuntime runtimeRoot = runtime;
			XmlQueryNodeSequence result = default(XmlQueryNodeSequence);
			XmlQueryNodeSequence resultSeed = result;
			// Fragment constructions nest here: result is opened first, then lines, then the one
			// holding end. They must be closed in the reverse order (end, then lines, then
			// result), because each EndRtfConstruction restores the output that was active before
			// the matching start.
			runtime.StartRtfConstruction("file:///c:/Users/jdoe/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl", out output);
			XmlQueryRuntime runtimeConcat = runtime;
			XmlQueryNodeSequence lines = default(XmlQueryNodeSequence);
			XmlQueryNodeSequence linesSeed = lines;
			runtime.StartRtfConstruction("file:///c:/Users/jdoe/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl", out output);
			XmlQueryRuntime runtimeRange = runtime;
			IList<XPathItem> textCopy = text;
			// start comes from the number before the comma ("3,7" gives 3), or from the whole
			// value when there is no comma ("5" gives 5). Anything else falls back to "1": "x",
			// ",7" (empty text before the comma is NaN), or "a,7".
			XPathNavigator start = runtime.TextRtfConstruction(!(XsltFunctions.Contains(options.Value, ",") && !double.IsNaN(XsltConvert.ToDouble(XsltFunctions.NormalizeSpace(XsltFunctions.SubstringBefore(options.Value, ","))))) ? ((XsltFunctions.Contains(options.Value, ",") || double.IsNaN(XsltConvert.ToDouble(options.Value))) ? "1" : XsltConvert.ToString(XsltConvert.ToDouble(options.Value))) : XsltConvert.ToString(XsltConvert.ToDouble(XsltFunctions.NormalizeSpace(XsltFunctions.SubstringBefore(options.Value, ",")))), "file:///c:/Users/jdoe/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl");
			runtime.StartRtfConstruction("file:///c:/Users/jdoe/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl", out output);
			// end comes from the number after the comma ("3,7" gives 7). If the text after the
			// comma is empty or is a substring of "?|*|~", end becomes 10000: "3," yields 10000
			// because contains() with an empty search string is true. Without a comma, end stays
			// empty.
			if (XsltFunctions.Contains(options.Value, ",") && !double.IsNaN(XsltConvert.ToDouble(XsltFunctions.NormalizeSpace(XsltFunctions.SubstringAfter(options.Value, ","))))) {
				output.WriteStringUnchecked(XsltConvert.ToString(XsltConvert.ToDouble(XsltFunctions.NormalizeSpace(XsltFunctions.SubstringAfter(options.Value, ",")))));
			}
			else if (XsltFunctions.Contains(options.Value, ",") && XsltFunctions.Contains("?|*|~", XsltFunctions.NormalizeSpace(XsltFunctions.SubstringAfter(options.Value, ",")))) {
				output.WriteStringUnchecked("10000");
			}
			XPathNavigator end = runtime.EndRtfConstruction(out output);
			XmlQueryItemSequence count = default(XmlQueryItemSequence);
			count = XmlQueryItemSequence.CreateOrReuse(count, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
			query_lines_range(runtimeRange, textCopy, start, end, count);
			// Everything query_lines_range wrote into the open fragment becomes lines.
			lines = XmlQueryNodeSequence.CreateOrReuse(linesSeed, runtime.EndRtfConstruction(out output));
			XmlQueryNodeSequence linesValue = lines;
			XmlQueryNodeSequence marker = default(XmlQueryNodeSequence);
			marker = XmlQueryNodeSequence.CreateOrReuse(marker, runtime.TextRtfConstruction("#n#", "file:///c:/Users/jdoe/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl"));
			XmlQueryNodeSequence markerValue = marker;
			XmlQueryNodeSequence newline = default(XmlQueryNodeSequence);
			newline = XmlQueryNodeSequence.CreateOrReuse(newline, newline_intern(runtime));
			// y receives the collected lines, the "#n#" marker text and the newline text, and
			// writes into the result fragment that is still open.
			y(runtimeConcat, linesValue, markerValue, newline);
			result = XmlQueryNodeSequence.CreateOrReuse(resultSeed, runtime.EndRtfConstruction(out output));
			__root(runtimeRoot, result);
		}
    }
    
    /// <summary>
    /// Walks the text one newline-delimited segment per call, numbering segments from count. It
    /// emits only segments whose number falls between start and the last line. Each call handles
    /// one segment and then recurses on the remainder with count + 1.
    /// </summary>
    static void query_lines_range(XmlQueryRuntime runtime, IList<XPathItem> text, XPathNavigator start, XPathNavigator end, IList<XPathItem> count) {
        XmlQueryItemSequence emptyText = default(XmlQueryItemSequence);
        XmlQueryItemSequence emptyFlag = default(XmlQueryItemSequence);
        XmlQueryItemSequence remainingText = default(XmlQueryItemSequence);
        XmlQueryItemSequence nextCount = default(XmlQueryItemSequence);
        {
            XmlQueryOutput output = runtime.Output;
			// A missing, blank or non-numeric count is treated as 0. Otherwise it is normalised to
			// its numeric string, so " 4 " becomes "4".
			XPathNavigator lineNumber = runtime.TextRtfConstruction(!XsltConvert.ToBoolean(count) || string.Equals(XsltFunctions.NormalizeSpace(XsltConvert.ToString(count)), "") || double.IsNaN(XsltConvert.ToDouble(XsltFunctions.NormalizeSpace(XsltConvert.ToString(count)))) ? "0" : XsltConvert.ToString(XsltConvert.ToDouble(XsltFunctions.NormalizeSpace(XsltConvert.ToString(count)))), "file:///c:/Users/jdoe/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl");
			// Processing only continues when text converts to true and the runtime comparison of
			// text against an empty string value succeeds. Otherwise nothing is written and the
			// recursion ends.
			if (XsltConvert.ToBoolean(text) && (runtime.XsltFunctions.EqualityOperator(1d, text, (emptyText = XmlQueryItemSequence.CreateOrReuse(emptyText, XmlILStorageConverter.StringToAtomicValue("", 1, runtime)))))) {
				XPathNavigator lastLine = runtime.TextRtfConstruction(string.Equals(XsltFunctions.NormalizeSpace(end.Value), "") || double.IsNaN(XsltConvert.ToDouble(XsltFunctions.NormalizeSpace(end.Value))) || !(XsltConvert.ToDouble(end.Value) >= XsltConvert.ToDouble(start.Value)) ? XsltConvert.ToString(XsltConvert.ToDouble(XsltFunctions.NormalizeSpace(start.Value))) : XsltConvert.ToString(XsltConvert.ToDouble(XsltFunctions.NormalizeSpace(end.Value))), "file:///c:/Users/jdoe/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl");
				runtime.StartRtfConstruction("file:///c:/Users/jdoe/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl", out output);
				XmlQueryRuntime runtimeString = runtime;
				IList<XPathItem> textCopy = text;
				XPathNavigator falseText = runtime.TextRtfConstruction("false", "file:///c:/Users/jdoe/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl");
				// r's output for this text is captured as content; the segment split below works
				// on that text, not on the raw input.
				r(runtimeString, textCopy, falseText, (emptyFlag = XmlQueryItemSequence.CreateOrReuse(emptyFlag, XmlILStorageConverter.StringToAtomicValue("", 1, runtime))));
				XPathNavigator content = runtime.EndRtfConstruction(out output);
				// When a newline remains, the text before it is this segment. It is written
				// without the newline when in range, and the recursion continues past it.
				if (XsltFunctions.Contains(content.Value, newline_intern(runtime).Value)) {
					if (XsltConvert.ToDouble(lineNumber.Value) >= XsltConvert.ToDouble(start.Value) && XsltConvert.ToDouble(lineNumber.Value) <= XsltConvert.ToDouble(lastLine.Value)) {
						output.WriteString(XsltFunctions.SubstringBefore(content.Value, newline_intern(runtime).Value));
					}
					// The remainder is prefixed with "#n#" before the next call. With options
					// "2,3", segments 0 and 1 are skipped, segments 2 and 3 are written, and later
					// ones are skipped as well.
					remainingText = XmlQueryItemSequence.CreateOrReuse(remainingText, XmlILStorageConverter.StringToAtomicValue(String.Concat("#n#", XsltFunctions.SubstringAfter(content.Value, newline_intern(runtime).Value)), 1, runtime));
					query_lines_range(runtime, remainingText, start, end, (nextCount = XmlQueryItemSequence.CreateOrReuse(nextCount, XmlILStorageConverter.DoubleToAtomicValue(XsltConvert.ToDouble(lineNumber.Value) + 1d, 2, runtime))));
					return;
				}
				// No newline is left, so content is the final segment. It goes to s only when its
				// number is inside the range, and the recursion stops here.
				if (XsltConvert.ToDouble(lineNumber.Value) >= XsltConvert.ToDouble(start.Value) && XsltConvert.ToDouble(lineNumber.Value) <= XsltConvert.ToDouble(lastLine.Value)) {
					s(runtime, content, runtime.TextRtfConstruction("false", "file:///c:/Users/jdoe/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl"));
				}
			}
		}
    }
    
    /// <summary>
    /// Writes "true", "false" or an error text for a set of condition strings. Only the first
    /// condition's text is inspected for separators, while the whole node list is passed on as
    /// context to query_addcondition_partial.
    /// </summary>
    static void query_evaluateconditions(XmlQueryRuntime runtime, XPathNavigator lineprefix, IList<XPathNavigator> conditions, string relativUrl, XPathNavigator model, XPathNavigator data, IList<XPathItem> datatype) {
        {
            XmlQueryOutput output = runtime.Output;
			// No conditions at all, or any condition with an empty value, makes the whole set
			// count as satisfied.
			bool hasEmptyCondition = conditions.Count == 0;
			for (int index = 0; !hasEmptyCondition && index < conditions.Count; index++) {
				hasEmptyCondition = conditions[index].Value == "";
			}
			if (hasEmptyCondition) {
				output.WriteString("true");
				return;
			}
			// With neither separator present, the condition is evaluated directly. AND is tested
			// before OR, so a text containing both separators is split as an AND chain, and each
			// AND segment may still contain OR text.
			if (!XsltFunctions.Contains(conditions[0].Value, orCondition(runtime).Value) && !XsltFunctions.Contains(conditions[0].Value, andCondition(runtime).Value)) {
				query_addcondition_partial(runtime, lineprefix, conditions, conditions, relativUrl, model, data, datatype);
			}
			else if (XsltFunctions.Contains(conditions[0].Value, andCondition(runtime).Value)) {
				query_evaluateandconditions(runtime, lineprefix, XmlILStorageConverter.NavigatorsToItems(conditions), conditions, relativUrl, model, data, datatype);
			}
			else if (XsltFunctions.Contains(conditions[0].Value, orCondition(runtime).Value)) {
				query_evaluateorconditions(runtime, lineprefix, XmlILStorageConverter.NavigatorsToItems(conditions), conditions, relativUrl, model, data, datatype);
			}
			else {
				output.WriteString("false");
			}
		}
    }
    
    /// <summary>
    /// Same as query_evaluateconditions except that an empty list or an empty condition yields
    /// "false" instead of "true".
    /// </summary>
    static void query_evaluateconditions_strict(XmlQueryRuntime runtime, XPathNavigator lineprefix, IList<XPathNavigator> conditions, string relativUrl, XPathNavigator model, XPathNavigator data, IList<XPathItem> datatype) {
        {
            XmlQueryOutput output = runtime.Output;
			bool hasEmptyCondition = conditions.Count == 0;
			for (int index = 0; !hasEmptyCondition && index < conditions.Count; index++) {
				hasEmptyCondition = conditions[index].Value == "";
			}
			if (hasEmptyCondition) {
				output.WriteStringUnchecked("false");
			}
			else {
				query_evaluateconditions(runtime, lineprefix, conditions, relativUrl, model, data, datatype);
			}
		}
    }
    
    /// <summary>
    /// Evaluates an AND chain left to right by recursion. The first segment is evaluated, and the
    /// call recurses on the normalised text after the first separator. The original condition nodes
    /// travel unchanged as andConditionsElement on every level.
    /// </summary>
    static void query_evaluateandconditions(XmlQueryRuntime runtime, XPathNavigator lineprefix, IList<XPathItem> andConditions, IList<XPathNavigator> andConditionsElement, string relativUrl, XPathNavigator model, XPathNavigator data, IList<XPathItem> datatype) {
        {
            XmlQueryOutput output = runtime.Output;
			runtime.StartRtfConstruction("file:///c:/Users/jdoe/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl", out output);
			XmlQueryNodeSequence firstCondition = default(XmlQueryNodeSequence);
			// The first segment is the text before the first AND separator, or the whole text when
			// none is left. It is not space-normalised, unlike the remainders passed to deeper
			// calls.
			firstCondition = XmlQueryNodeSequence.CreateOrReuse(firstCondition, runtime.TextRtfConstruction(XsltFunctions.Contains(XsltConvert.ToString(andConditions), andCondition(runtime).Value) ? XsltFunctions.SubstringBefore(XsltConvert.ToString(andConditions), andCondition(runtime).Value) : XsltConvert.ToString(andConditions), "file:///c:/Users/jdoe/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl"));
			query_addcondition_partial(runtime, lineprefix, andConditionsElement, firstCondition, relativUrl, model, data, datatype);
			XPathNavigator conditionResult = runtime.EndRtfConstruction(out output);
			// Any segment that evaluates to exactly "false" ends the chain with "false", so later
			// segments are never evaluated.
			if (string.Equals(conditionResult.Value, "false")) {
				output.WriteString("false");
			}
			else if (XsltFunctions.Contains(XsltConvert.ToString(andConditions), andCondition(runtime).Value) && !string.Equals(XsltFunctions.NormalizeSpace(XsltFunctions.SubstringAfter(XsltConvert.ToString(andConditions), andCondition(runtime).Value)), "")) {
				XmlQueryRuntime runtimecpy = runtime;
				XPathNavigator lineprefixCopy = lineprefix;
				XmlQueryItemSequence remainingConditions = default(XmlQueryItemSequence);
				remainingConditions = XmlQueryItemSequence.CreateOrReuse(remainingConditions, XmlILStorageConverter.StringToAtomicValue(XsltFunctions.NormalizeSpace(XsltFunctions.SubstringAfter(XsltConvert.ToString(andConditions), andCondition(runtime).Value)), 1, runtime));
				query_evaluateandconditions(runtimecpy, lineprefixCopy, remainingConditions, andConditionsElement, relativUrl, model, data, datatype);
			}
			else if (string.Equals(conditionResult.Value, "true")) {
				output.WriteString("true");
			}
			else {
				// The final segment produced neither "true" nor "false". Its raw result is
				// embedded in brackets so callers see what came back.
				output.WriteString("Error:EvaluationAndCondition! [" + conditionResult.Value + "]");
			}
		}
    }
    
    /// <summary>
    /// Mirror of the AND evaluator for OR chains: "true" short-circuits, any other result continues
    /// while text remains, and the final segment must be exactly "false" to yield "false".
    /// </summary>
    static void query_evaluateorconditions(XmlQueryRuntime runtime, XPathNavigator lineprefix, IList<XPathItem> orConditions, IList<XPathNavigator> orConditionsElement, string relativUrl, XPathNavigator model, XPathNavigator data, IList<XPathItem> datatype) {
        {
            XmlQueryOutput output = runtime.Output;
			runtime.StartRtfConstruction("file:///c:/Users/jdoe/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl", out output);
			XmlQueryNodeSequence firstCondition = default(XmlQueryNodeSequence);
			firstCondition = XmlQueryNodeSequence.CreateOrReuse(firstCondition, runtime.TextRtfConstruction(XsltFunctions.Contains(XsltConvert.ToString(orConditions), orCondition(runtime).Value) ? XsltFunctions.SubstringBefore(XsltConvert.ToString(orConditions), orCondition(runtime).Value) : XsltConvert.ToString(orConditions), "file:///c:/Users/jdoe/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Stylesheet/ScriptFunctions.xsl"));
			query_addcondition_partial(runtime, lineprefix, orConditionsElement, firstCondition, relativUrl, model, data, datatype);
			XPathNavigator conditionResult = runtime.EndRtfConstruction(out output);
			// The first segment that evaluates to exactly "true" makes the whole OR chain true
			// without evaluating the rest.
			if (string.Equals(conditionResult.Value, "true")) {
				output.WriteString("true");
			}
			else if (XsltFunctions.Contains(XsltConvert.ToString(orConditions), orCondition(runtime).Value) && !string.Equals(XsltFunctions.NormalizeSpace(XsltFunctions.SubstringAfter(XsltConvert.ToString(orConditions), orCondition(runtime).Value)), "")) {
				XmlQueryRuntime runtimecpy = runtime;
				XPathNavigator lineprefixCopy = lineprefix;
				XmlQueryItemSequence remainingConditions = default(XmlQueryItemSequence);
				remainingConditions = XmlQueryItemSequence.CreateOrReuse(remainingConditions, XmlILStorageConverter.StringToAtomicValue(XsltFunctions.NormalizeSpace(XsltFunctions.SubstringAfter(XsltConvert.ToString(orConditions), orCondition(runtime).Value)), 1, runtime));
				query_evaluateorconditions(runtimecpy, lineprefixCopy, remainingConditions, orConditionsElement, relativUrl, model, data, datatype);
			}
			else if (string.Equals(conditionResult.Value, "false")) {
				output.WriteString("false");
			}
			else {
				output.WriteString("Error:EvaluationOrCondition! [" + conditionResult.Value + "]");
			}
		}
    }
    
    /// <summary>
    /// Writes each line of the text with lineprefix in front and inner whitespace normalised, one
    /// recursive call per line. For prefix "  " and "a\n\nb", it writes "  a", a newline, "  "
    /// alone for the empty line, another newline, and "  b".
    /// </summary>
    static void query_addline(XmlQueryRuntime runtime, IList<XPathItem> @string, XPathNavigator lineprefix) {
        XmlQueryItemSequence remainingText = default(XmlQueryItemSequence);
        {
            XmlQueryOutput output = runtime.Output;
			// Blank or whitespace-only text writes nothing. This also ends the recursion after a
			// trailing newline, so "a\n" produces no extra prefixed empty line.
			if (string.Equals(XsltFunctions.NormalizeSpace(XsltConvert.ToString(@string)), "")) {
				return;
			}
			XPathNavigator newline = newline_intern(runtime);
			// The newline text itself is written back between lines, so line breaks survive while
			// whitespace inside each line is collapsed.
			if (XsltFunctions.Contains(XsltConvert.ToString(@string), newline.Value)) {
				output.WriteString(lineprefix.Value);
				output.WriteString(XsltFunctions.NormalizeSpace(XsltFunctions.SubstringBefore(XsltConvert.ToString(@string), newline.Value)));
				output.WriteString(newline.Value);
				query_addline(runtime, (remainingText = XmlQueryItemSequence.CreateOrReuse(remainingText, XmlILStorageConverter.StringToAtomicValue(XsltFunctions.SubstringAfter(XsltConvert.ToString(@string), newline.Value), 1, runtime))), lineprefix);
			}
			else {
				output.WriteString(lineprefix.Value);
				output.WriteString(XsltFunctions.NormalizeSpace(XsltConvert.ToString(@string)));
			}
		}
    }
    
    /// <summary>
    /// Handles an XPath value that is a quoted constant: when xpathNorm is non-empty and starts
    /// with a double quote, every double quote is removed and the result is passed to ag with
    /// xpath. Any other value writes nothing.
    /// </summary>
    static void query_constantxpath(XmlQueryRuntime runtime, XPathNavigator test, XPathNavigator xpathNorm, string xpathRestElements, IList<XPathItem> datatype, IList<XPathNavigator> data, XPathNavigator xpath) {
        {
            XmlQueryOutput output = runtime.Output;
			XmlQueryItemSequence constant = default(XmlQueryItemSequence);
			if (!(string.Equals(xpathNorm.Value, "") || !XsltFunctions.StartsWith(xpathNorm.Value, "\""))) {
				XmlQueryRuntime runtimecpy = runtime;
				ag(runtimecpy, (constant = XmlQueryItemSequence.CreateOrReuse(constant, XmlILStorageConverter.StringToAtomicValue(XsltFunctions.Translate(xpathNorm.Value, "\"", ""), 1, runtime))), xpath, "");
			}
		}
    }
    
    /// <summary>
    /// Writes text followed by "##ENDFUNCTION##" unless functions carries an attribute whose
    /// qualified name starts with "f".
    /// </summary>
    static void query_endfunction(XmlQueryRuntime runtime, IList<XPathItem> last, IList<XPathItem> count, string lcid, XPathNavigator functions, IList<XPathItem> text) {
        AttributeIterator allFunctions = default(AttributeIterator);
        {
            XmlQueryOutput output = runtime.Output;
			bool hasFunction = false;
			// The attribute scan is skipped, leaving hasFunction false so the marker is always
			// written, when functions starts with a double quote or when last and count are both
			// truthy and the runtime comparison between them succeeds.
			if (!(XsltFunctions.StartsWith(functions.Value, "\"") || (XsltConvert.ToBoolean(last) && XsltConvert.ToBoolean(count) && runtime.XsltFunctions.EqualityOperator(0d, last, count)))) {
				int functionCount = 0;
				IList<XPathNavigator> nodeSet = XsltConvert.ToNodeSet(functions);
				// Both loops stop as soon as one matching attribute is found, so functionCount is
				// only ever 0 or 1.
				for (int nodeSetCount = nodeSet.Count, nodeSetIndex = 0; nodeSetIndex < nodeSetCount && functionCount == 0; nodeSetIndex ++) {
					XPathNavigator node = nodeSet[nodeSetIndex];
					allFunctions.Create(node);
					while (functionCount == 0 && allFunctions.MoveNext()) {
						string prefix = allFunctions.Current.Prefix;
						string localName = allFunctions.Current.LocalName;
						// Prefixed attributes are matched as "prefix:local": an attribute named
						// "fx:a" counts because the check sees the prefix first.
						string name = prefix.Length != 0 ? String.Concat(prefix, ":", localName) : localName;
						if (XsltFunctions.StartsWith(name, "f")) {
							functionCount = functionCount + 1;
						}
					}
				}
				hasFunction = functionCount != 0;
			}
			if (!hasFunction) {
				output.WriteString(XsltConvert.ToString(text));
				output.WriteString("##ENDFUNCTION##");
			}
		}
    }
    
    /// <summary>
    /// Writes PositionView and InterneAddress as attributes onto whatever element the caller has
    /// open on the output.
    /// </summary>
    static void query_addressattributes(XmlQueryRuntime runtime, XPathNavigator interneAddress, XPathNavigator positionView, XPathNavigator secondNameView, XPathNavigator salutationSeparatetLine, XPathNavigator salutationView, XPathNavigator countryCodeView, XPathNavigator countryView, XPathNavigator personOverFirm, XPathNavigator showProviderLayout, XPathNavigator addressingType, XPathNavigator type) {
        {
            XmlQueryOutput output = runtime.Output;
			output.WriteStartAttributeLocalName("PositionView");
			// Each flag is "true" only when the argument is exactly "true"; every other value,
			// including "True" or empty, is written as "false".
			output.WriteStringUnchecked(!string.Equals(positionView.Value, "true") ? "false" : positionView.Value);
			output.WriteEndAttribute();
			output.WriteStartAttributeLocalName("InterneAddress");
			output.WriteStringUnchecked(!string.Equals(interneAddress.Value, "true") ? "false" : interneAddress.Value);
			output.WriteEndAttribute();
		}
    }
}
