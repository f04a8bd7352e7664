/*
 * Builds XML output for a contact mapping through the XSLT query runtime. k emits one element
 * whose text comes from l and whose attributes, at most two, come from literal content or further
 * l evaluations; it skips the element when that text is empty. l walks a node list and has n
 * render each node against the data. It joins non-blank results with a separator when m shows that
 * later nodes still yield text, and n renders through bb only when two condition queries agree. o,
 * p and q move date strings between dotted day-first and dashed year-first forms, and r reworks
 * line breaks by recursion. Intermediate text is captured by redirecting output into temporary
 * result tree fragments, so each StartRtfConstruction must be paired with EndRtfConstruction
 * before the captured value is read.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Xsl;
using System.Xml.Xsl.Runtime;
using System.Xml.XPath;

public static partial class ContactMappingConverter
{
	/// <summary>
	/// Writes one element named by name.Value. The element text, the first attribute value and the
	/// second attribute value are each rendered first into their own fragment, so their emptiness
	/// can be tested before anything is written to the real output.
	/// </summary>
	private static void k(XmlQueryRuntime runtime, XPathNavigator name, IList<XPathNavigator> xpath, IList<XPathItem> datatype, IList<XPathItem> attribute1name, IList<XPathItem> attribute1xpath, IList<XPathItem> attribute1content, string attribute2name, string attribute2xpath, string attribute2content, XPathNavigator data)
	{
		XmlQueryItemSequence emptyContent1 = null, emptyDatatype1 = null, emptyContent2 = null, attribute2xpathItems = null, emptyDatatype2 = null, emptyName1 = null, emptyName2 = null;
		XmlQueryOutput output = runtime.Output;

		// StartRtfConstruction swaps output for a fragment writer and EndRtfConstruction swaps it
		// back, which is why output is reassigned through the out parameter each time.
		runtime.StartRtfConstruction("file:///c:/Users/jdoe/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl", out output);
		l(runtime, XmlILStorageConverter.NavigatorsToItems(xpath), data, datatype);
		XPathNavigator elementValue = runtime.EndRtfConstruction(out output);

		runtime.StartRtfConstruction("file:///c:/Users/jdoe/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl", out output);
		bool evaluateAttribute1 = false;
		// When attribute1content converts to true, it is written literally. Otherwise a comparison
		// with an empty string decides whether attribute1xpath is evaluated through l with an
		// empty datatype.
		if (!XsltConvert.ToBoolean(attribute1content))
		{
			emptyContent1 = XmlQueryItemSequence.CreateOrReuse(emptyContent1, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
			evaluateAttribute1 = runtime.XsltFunctions.EqualityOperator(0d, attribute1content, emptyContent1);
		}
		if (evaluateAttribute1)
		{
			emptyDatatype1 = XmlQueryItemSequence.CreateOrReuse(emptyDatatype1, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
			l(runtime, attribute1xpath, data, emptyDatatype1);
		}
		else
		{
			output.WriteStringUnchecked(XsltConvert.ToString(attribute1content));
		}
		XPathNavigator attribute1value = runtime.EndRtfConstruction(out output);

		runtime.StartRtfConstruction("file:///c:/Users/jdoe/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl", out output);
		bool evaluateAttribute2 = false;
		// Same choice for the second attribute, but its inputs are plain strings. An empty
		// attribute2content makes the xpath string a single-item sequence for l; non-empty content
		// is written literally.
		if (string.IsNullOrEmpty(attribute2content))
		{
			emptyContent2 = XmlQueryItemSequence.CreateOrReuse(emptyContent2, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
			evaluateAttribute2 = string.Equals(attribute2content, "");
		}
		if (evaluateAttribute2)
		{
			attribute2xpathItems = XmlQueryItemSequence.CreateOrReuse(attribute2xpathItems, XmlILStorageConverter.StringToAtomicValue(attribute2xpath, 1, runtime));
			emptyDatatype2 = XmlQueryItemSequence.CreateOrReuse(emptyDatatype2, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
			l(runtime, attribute2xpathItems, data, emptyDatatype2);
		}
		else
		{
			output.WriteStringUnchecked(attribute2content);
		}
		XPathNavigator attribute2value = runtime.EndRtfConstruction(out output);

		// An empty element text suppresses the element and both attributes entirely, even if the
		// attribute values were computed.
		if (!string.Equals(elementValue.Value, ""))
		{
			output.WriteStartElementComputed(name.Value, 0);
			// Each attribute is written only when both its value and its name are non-empty. The
			// name is space-normalized before use.
			if (!string.Equals(attribute1value.Value, "") && XsltConvert.ToBoolean(attribute1name))
			{
				emptyName1 = XmlQueryItemSequence.CreateOrReuse(emptyName1, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
				if (runtime.XsltFunctions.EqualityOperator(1d, attribute1name, emptyName1))
				{
					output.WriteStartAttributeComputed(XsltFunctions.NormalizeSpace(XsltConvert.ToString(attribute1name)), 1);
					// Translate with an empty replacement string deletes every double quote from
					// the value rather than replacing it.
					output.WriteStringUnchecked(XsltFunctions.Translate(attribute1value.Value, "\"", ""));
					output.WriteEndAttribute();
				}
			}
			if (!string.Equals(attribute2value.Value, "") && !string.IsNullOrEmpty(attribute2name))
			{
				emptyName2 = XmlQueryItemSequence.CreateOrReuse(emptyName2, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
				if (!string.Equals(attribute2name, ""))
				{
					output.WriteStartAttributeComputed(XsltFunctions.NormalizeSpace(attribute2name), 2);
					output.WriteStringUnchecked(XsltFunctions.Translate(attribute2value.Value, "\"", ""));
					output.WriteEndAttribute();
				}
			}
			// Attributes must all be written before StartElementContentUnchecked, because the
			// output writer accepts no attributes once element content has begun.
			output.StartElementContentUnchecked();
			output.WriteStringUnchecked(elementValue.Value);
			output.WriteEndElement();
		}
	}

	/// <summary>
	/// Concatenates what n renders for each node in xpath and writes nothing unless xpath is
	/// non-empty, passes the empty-string comparisons and data has a non-empty value. Nodes whose
	/// value starts with a double quote, or whose flag attribute is "true", are rendered directly
	/// by the second block below. Every other node is rendered into a fragment, written only if
	/// non-blank, and followed by a separator when later nodes still produce text.
	/// </summary>
	private static void l(XmlQueryRuntime runtime, IList<XPathItem> xpath, XPathNavigator data, IList<XPathItem> datatype)
	{
		XmlQueryItemSequence emptyFirst = null, emptySecond = null;
		XPathNavigator literalCheck = null, separatorCheck = null, separatorValue = null, literalCheckAfter = null;
		XmlQueryOutput output = runtime.Output;
		if (XsltConvert.ToBoolean(xpath))
		{
			emptyFirst = XmlQueryItemSequence.CreateOrReuse(emptyFirst, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
			if (runtime.XsltFunctions.EqualityOperator(1d, xpath, emptyFirst) && XsltConvert.ToBoolean(xpath))
			{
				emptySecond = XmlQueryItemSequence.CreateOrReuse(emptySecond, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
				if (runtime.XsltFunctions.EqualityOperator(1d, xpath, emptySecond) && !string.Equals(data.Value, ""))
				{
					IList<XPathNavigator> nodes = XsltConvert.EnsureNodeSet(xpath);
					int position = 0;
					for (int i = 0; i < nodes.Count; i++)
					{
						XPathNavigator node = nodes[i];
						position++;
						if (!XsltFunctions.StartsWith(node.Value, "\""))
						{
							literalCheck = SyncToNavigator(literalCheck, node);
							// The flag attribute must exist and equal exactly "true"; a missing
							// attribute counts as false.
							bool isLiteral = literalCheck.MoveToAttribute(runtime.GetAtomizedName(5), runtime.GetAtomizedName(1)) && string.Equals(literalCheck.Value, "true");
							if (!isLiteral)
							{
								runtime.StartRtfConstruction("file:///c:/Users/jdoe/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl", out output);
								n(runtime, node, node, data, datatype);
								XPathNavigator part = runtime.EndRtfConstruction(out output);
								if (!string.Equals(XsltFunctions.NormalizeSpace(part.Value), ""))
								{
									output.WriteStringUnchecked(part.Value);
									// No separator follows the last node. Example: nodes rendering
									// "Ann", "" and "Lee" give "Ann", then a space because m finds
									// "Lee" after position 1, nothing for the blank second node,
									// and "Lee", so the result is "Ann Lee".
									if (XsltConvert.ToDouble(position) != XsltConvert.ToDouble(nodes.Count))
									{
										runtime.StartRtfConstruction("file:///c:/Users/jdoe/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl", out output);
										// m re-renders only the nodes after this position, with an
										// empty datatype, purely to test whether any later text
										// exists. The fragment is discarded after the check.
										m(runtime, xpath, data, "", XsltConvert.ToDouble(position));
										XPathNavigator following = runtime.EndRtfConstruction(out output);
										if (!string.Equals(XsltFunctions.NormalizeSpace(following.Value), ""))
										{
											string separator;
											separatorCheck = SyncToNavigator(separatorCheck, node);
											// The separator comes from the node's separator
											// attribute, and may be empty if that attribute is
											// empty. Only when the attribute is absent does it
											// default to a single space.
											if (separatorCheck.MoveToAttribute(runtime.GetAtomizedName(6), runtime.GetAtomizedName(1)))
											{
												separatorValue = SyncToNavigator(separatorValue, node);
												separator = separatorValue.MoveToAttribute(runtime.GetAtomizedName(6), runtime.GetAtomizedName(1)) ? separatorValue.Value : "";
											}
											else
											{
												separator = " ";
											}
											output.WriteStringUnchecked(separator);
										}
									}
								}
							}
						}
						// Runs for every node regardless of the first block. For quoted or flagged
						// nodes it writes n's result straight to output, with no blank check and
						// no separator.
						if (!string.Equals(node.Value, ""))
						{
							bool writeLiteral = true;
							if (!XsltFunctions.StartsWith(node.Value, "\""))
							{
								literalCheckAfter = SyncToNavigator(literalCheckAfter, node);
								writeLiteral = literalCheckAfter.MoveToAttribute(runtime.GetAtomizedName(5), runtime.GetAtomizedName(1)) && string.Equals(literalCheckAfter.Value, "true");
							}
							if (writeLiteral)
							{
								n(runtime, node, node, data, datatype);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Renders through n every node whose 1-based position in xpath is greater than pos, all
	/// against the same data and with datatype wrapped as a single string item. For pos 1 over
	/// three nodes, nodes 2 and 3 are rendered.
	/// </summary>
	private static void m(XmlQueryRuntime runtime, IList<XPathItem> xpath, XPathNavigator data, string datatype, double pos)
	{
		XmlQueryOutput output = runtime.Output;
		XmlQueryItemSequence emptyValue = null;
		XmlQueryItemSequence datatypeItems = null;
		if (XsltConvert.ToBoolean(xpath))
		{
			emptyValue = XmlQueryItemSequence.CreateOrReuse(emptyValue, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
			if (runtime.XsltFunctions.EqualityOperator(1d, xpath, emptyValue))
			{
				int position = 0;
				IList<XPathNavigator> nodes = XsltConvert.EnsureNodeSet(xpath);
				for (int i = 0; i < nodes.Count; i++)
				{
					XPathNavigator node = nodes[i];
					position++;
					if (XsltConvert.ToDouble(position) > pos)
					{
						datatypeItems = XmlQueryItemSequence.CreateOrReuse(datatypeItems, XmlILStorageConverter.StringToAtomicValue(datatype, 1, runtime));
						n(runtime, node, node, data, datatypeItems);
					}
				}
			}
		}
	}

	/// <summary>
	/// Renders data through bb using the xpath node's settings, but only when the
	/// query_evaluateconditions result reads "true" and the query_evaluateconditions_strict result
	/// does not. Each check reads one attribute of the xpath node, passing an empty sequence if the
	/// attribute is absent.
	/// </summary>
	private static void n(XmlQueryRuntime runtime, XPathNavigator context, XPathNavigator xpath, XPathNavigator data, IList<XPathItem> datatype)
	{
		XmlQueryOutput output = runtime.Output;

		runtime.StartRtfConstruction("file:///c:/Users/jdoe/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl", out output);
		XmlQueryNodeSequence firstNodes = XmlQueryNodeSequence.CreateOrReuse(null);
		XPathNavigator firstAttribute = SyncToNavigator(null, xpath);
		if (firstAttribute.MoveToAttribute(runtime.GetAtomizedName(7), runtime.GetAtomizedName(1)))
		{
			firstNodes.AddClone(firstAttribute);
		}
		query_evaluateconditions(runtime, context, firstNodes, "", model(runtime), data, datatype);
		XPathNavigator firstCheck = runtime.EndRtfConstruction(out output);

		runtime.StartRtfConstruction("file:///c:/Users/jdoe/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Converter/ContactMappingConverter.xsl", out output);
		XmlQueryNodeSequence secondNodes = XmlQueryNodeSequence.CreateOrReuse(null);
		XPathNavigator secondAttribute = SyncToNavigator(null, xpath);
		if (secondAttribute.MoveToAttribute(runtime.GetAtomizedName(8), runtime.GetAtomizedName(1)))
		{
			secondNodes.AddClone(secondAttribute);
		}
		query_evaluateconditions_strict(runtime, context, secondNodes, "", model(runtime), data, datatype);
		XPathNavigator secondCheck = runtime.EndRtfConstruction(out output);

		// Both checks compare the whole captured text with "true", so any other output, including
		// an empty string, counts as false.
		if (string.Equals(firstCheck.Value, "true") && !string.Equals(secondCheck.Value, "true"))
		{
			XmlQueryNodeSequence dataNodes = XmlQueryNodeSequence.CreateOrReuse(null, data);
			bb(runtime, xpath, dataNodes, datatype, "");
		}
	}

	/// <summary>
	/// Dates containing "T" or "-" are taken as already dashed and written unchanged. Other dates
	/// containing "." go to p for conversion, and anything else is written unchanged.
	/// </summary>
	private static void o(XmlQueryRuntime runtime, XPathNavigator date)
	{
		XmlQueryOutput output = runtime.Output;
		if (XsltFunctions.Contains(date.Value, "T") || XsltFunctions.Contains(date.Value, "-"))
		{
			output.WriteString(date.Value);
		}
		else if (XsltFunctions.Contains(date.Value, "."))
		{
			p(runtime, date);
		}
		else
		{
			output.WriteString(date.Value);
		}
	}

	/// <summary>
	/// Reorders a dotted day-first value into year-month-day with a T time part, using 1-based
	/// XPath substrings. "dd.MM.yyyy" (10 chars) becomes "yyyy-MM-ddT00:00:00". "dd.MM.yyyy HH:mm"
	/// (16) becomes "yyyy-MM-ddTHH:mm:00". "dd.MM.yyyy HH:mm:ss" (19) keeps its seconds.
	/// </summary>
	private static void p(XmlQueryRuntime runtime, XPathNavigator date)
	{
		XmlQueryOutput output = runtime.Output;
		// Empty values, the one fixed sentinel value, values without "." and values longer than 19
		// characters pass through unchanged.
		if (!string.Equals(date.Value, "") && !string.Equals(date.Value, "01.01.4501 00:00:00") && XsltFunctions.Contains(date.Value, ".") && date.Value.Length <= 19)
		{
			output.WriteString(XsltFunctions.Substring(date.Value, 7d, 4d));
			output.WriteString("-");
			output.WriteString(XsltFunctions.Substring(date.Value, 4d, 2d));
			output.WriteString("-");
			output.WriteString(XsltFunctions.Substring(date.Value, 1d, 2d));
			if (date.Value.Length <= 11)
			{
				output.WriteString("T00:00:00");
			}
			else if (date.Value.Length <= 17)
			{
				output.WriteString("T");
				// Position 11 holds the separator between date and time, so the time starts at
				// position 12.
				output.WriteString(XsltFunctions.Substring(date.Value, 12d, 5d));
				output.WriteString(":00");
			}
			else if (date.Value.Length <= 19)
			{
				output.WriteString("T");
				output.WriteString(XsltFunctions.Substring(date.Value, 12d, 8d));
			}
		}
		else
		{
			output.WriteString(date.Value);
		}
	}

	/// <summary>
	/// Reverses p's form: "yyyy-MM-dd" becomes "dd.MM.yyyy 00:00:00", and "yyyy-MM-ddTHH:mm"
	/// becomes "dd.MM.yyyy HH:mm:00". Values of length 17 to 19 keep HH:mm:ss. Anything that fails
	/// the checks, including an empty sequence, is written unchanged by the last line.
	/// </summary>
	private static void q(XmlQueryRuntime runtime, IList<XPathItem> date)
	{
		XmlQueryItemSequence emptyValue = null;
		XmlQueryOutput output = runtime.Output;
		if (XsltConvert.ToBoolean(date))
		{
			emptyValue = XmlQueryItemSequence.CreateOrReuse(emptyValue, XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
			if (runtime.XsltFunctions.EqualityOperator(1d, date, emptyValue))
			{
				if ((XsltFunctions.Contains(XsltConvert.ToString(date), "-") || XsltFunctions.Contains(XsltConvert.ToString(date), "-")) && XsltConvert.ToString(date).Length <= 20)
				{
					output.WriteString(XsltFunctions.Substring(XsltConvert.ToString(date), 9d, 2d));
					output.WriteString(".");
					output.WriteString(XsltFunctions.Substring(XsltConvert.ToString(date), 6d, 2d));
					output.WriteString(".");
					output.WriteString(XsltFunctions.Substring(XsltConvert.ToString(date), 1d, 4d));
					// A 20-character value passes the length check above but matches none of these
					// branches, so only its date part is written.
					if (XsltConvert.ToString(date).Length <= 10)
					{
						output.WriteString(" 00:00:00");
					}
					else if (XsltConvert.ToString(date).Length <= 16)
					{
						output.WriteString(" ");
						output.WriteString(XsltFunctions.Substring(XsltConvert.ToString(date), 12d, 5d));
						output.WriteString(":00");
					}
					else if (XsltConvert.ToString(date).Length <= 19)
					{
						output.WriteString(" ");
						output.WriteString(XsltFunctions.Substring(XsltConvert.ToString(date), 12d, 8d));
					}
					// The return keeps the unconverted fallback below from also being written.
					return;
				}
			}
		}
		output.WriteString(XsltConvert.ToString(date));
	}

	/// <summary>
	/// Rewrites text line by line. Text containing a CDATA marker is copied through item by item,
	/// with nodes deep-copied and atomic items written as strings. Other text is first run through
	/// y, and also through t unless eliminateStartLineBreak is "false". It is then split at its
	/// first line feed, or failing that its first carriage return, and the rebuilt text goes back
	/// through r with the same flags.
	/// </summary>
	private static void r(XmlQueryRuntime runtime, IList<XPathItem> @string, XPathNavigator eliminateStartLineBreak, IList<XPathItem> eliminateEndLineBreak)
	{
		XmlQueryNodeSequence tabs = null, tabsIntern = null, trimmed = null, nestedTabs = null, nestedTabsIntern = null, restAfterLineFeed = null;
		XmlQueryItemSequence falseForLineFeed = null;
		XmlQueryNodeSequence restAfterCarriageReturn = null;
		XmlQueryItemSequence falseForCarriageReturn = null;
		XmlQueryOutput output = runtime.Output;
		if (XsltFunctions.Contains(XsltConvert.ToString(@string), "![CDATA["))
		{
			for (int i = 0; i < @string.Count; i++)
			{
				XPathItem item = @string[i];
				if (item.IsNode)
				{
					output.XsltCopyOf((XPathNavigator)item);
				}
				else
				{
					output.WriteString(XsltConvert.ToString(item));
				}
			}
		}
		else
		{
			runtime.StartRtfConstruction("file:///c:/Users/jdoe/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Stylesheet/GlobalFunctions.xsl", out output);
			if (string.Equals(eliminateStartLineBreak.Value, "false"))
			{
				tabs = XmlQueryNodeSequence.CreateOrReuse(tabs, tab(runtime));
				tabsIntern = XmlQueryNodeSequence.CreateOrReuse(tabsIntern, tab_intern(runtime));
				y(runtime, @string, tabs, tabsIntern);
			}
			else
			{
				// A second, nested fragment captures y's output so t can post-process it. Its
				// EndRtfConstruction runs before t, so t writes into the outer fragment.
				runtime.StartRtfConstruction("file:///c:/Users/jdoe/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Stylesheet/GlobalFunctions.xsl", out output);
				nestedTabs = XmlQueryNodeSequence.CreateOrReuse(nestedTabs, tab(runtime));
				nestedTabsIntern = XmlQueryNodeSequence.CreateOrReuse(nestedTabsIntern, tab_intern(runtime));
				y(runtime, @string, nestedTabs, nestedTabsIntern);
				trimmed = XmlQueryNodeSequence.CreateOrReuse(trimmed, runtime.EndRtfConstruction(out output));
				t(runtime, trimmed);
			}
			XPathNavigator text = runtime.EndRtfConstruction(out output);

			// Line feeds are handled before carriage returns, so a CRLF pair is split at the line
			// feed and the carriage return stays at the end of the space-normalized first line.
			// There, normalize-space turns it into nothing.
			if (XsltFunctions.Contains(text.Value, "\n"))
			{
				runtime.StartRtfConstruction("file:///c:/Users/jdoe/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Stylesheet/GlobalFunctions.xsl", out output);
				output.WriteStringUnchecked(XsltFunctions.NormalizeSpace(XsltFunctions.SubstringBefore(text.Value, "\n")));
				bool dropLineBreak = false;
				// Only when the remainder after the break is blank can the break be dropped. The
				// eliminateEndLineBreak comparison with "false" then decides, and dropping it
				// keeps just the first line and discards the blank tail.
				if (string.Equals(XsltFunctions.NormalizeSpace(XsltFunctions.SubstringAfter(text.Value, "\n")), ""))
				{
					falseForLineFeed = XmlQueryItemSequence.CreateOrReuse(falseForLineFeed, XmlILStorageConverter.StringToAtomicValue("false", 1, runtime));
					dropLineBreak = !runtime.XsltFunctions.EqualityOperator(0d, eliminateEndLineBreak, falseForLineFeed);
				}
				if (!dropLineBreak)
				{
					output.WriteStringUnchecked(newline_intern(runtime).Value);
					output.WriteStringUnchecked(XsltFunctions.SubstringAfter(text.Value, "\n"));
				}
				restAfterLineFeed = XmlQueryNodeSequence.CreateOrReuse(restAfterLineFeed, runtime.EndRtfConstruction(out output));
				// The rebuilt fragment is processed again from the start, including the CDATA
				// check and the y/t pass.
				r(runtime, restAfterLineFeed, eliminateStartLineBreak, eliminateEndLineBreak);
				return;
			}

			if (XsltFunctions.Contains(text.Value, "\r"))
			{
				runtime.StartRtfConstruction("file:///c:/Users/jdoe/Dev/Source/Repos/JALNETRO/JalneTro.Shared/Stylesheet/GlobalFunctions.xsl", out output);
				output.WriteStringUnchecked(XsltFunctions.NormalizeSpace(XsltFunctions.SubstringBefore(text.Value, "\r")));
				bool dropLineBreak = false;
				if (string.Equals(XsltFunctions.NormalizeSpace(XsltFunctions.SubstringAfter(text.Value, "\r")), ""))
				{
					falseForCarriageReturn = XmlQueryItemSequence.CreateOrReuse(falseForCarriageReturn, XmlILStorageConverter.StringToAtomicValue("false", 1, runtime));
					dropLineBreak = !runtime.XsltFunctions.EqualityOperator(0d, eliminateEndLineBreak, falseForCarriageReturn);
				}
				if (!dropLineBreak)
				{
					output.WriteStringUnchecked(newline_intern(runtime).Value);
					output.WriteStringUnchecked(XsltFunctions.SubstringAfter(text.Value, "\r"));
				}
				restAfterCarriageReturn = XmlQueryNodeSequence.CreateOrReuse(restAfterCarriageReturn, runtime.EndRtfConstruction(out output));
				r(runtime, restAfterCarriageReturn, eliminateStartLineBreak, eliminateEndLineBreak);
				return;
			}

			// No line break remains, so the processed text is written as is.
			output.WriteString(text.Value);
		}
	}
}
