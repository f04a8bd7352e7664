using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using JalneTro.Shared.Helper;
using System;
using System.Windows.Forms;
using System.Text;

namespace JalneTro.DocumentEngine.Helper
{
	public class RtfHelper
	{
		// the first capture group contains the font ID, the second the font name
		private static Regex fontTableEntryParser = new Regex("{\\\\f(?<id>[0-9]+)[^\\s]+[\\s]+(?<fontName>.+);}", RegexOptions.Compiled);
		private static Regex fontReplacingRegex = new Regex("\\\\f(?<id>[0-9]+)", RegexOptions.Compiled);

		/// <summary>
		/// This method returns the complete block with the given name, including its braces.
		/// </summary>
		/// <param name="blockName">Is the name of the block.</param>
		/// <param name="rtf">Is the whole rtf string.</param>
		public static string GetRTFBlock(string blockName, string rtf)
		{
			// If the block is absent the index is -1 and the scan begins at the first character,
			// so rtf must contain the block.
			int index = rtf.IndexOf("{\\" + blockName, StringComparison.Ordinal);
			int startIndex = index;
			Stack<char> charStack = new Stack<char>();
			// The opening brace of the block is pushed up front; the loop ends on the brace that
			// brings the count back to zero.
			charStack.Push('{');
			while (charStack.Count != 0 && index < rtf.Length - 1)
			{
				index++;
				if (rtf[index] == '{')
				{
					charStack.Push('{');
				}
				else if (rtf[index] == '}')
				{
					charStack.Pop();
				}
			}
			if (charStack.Count == 0)
			{
				// Example: "{\fonttbl{\f0 Arial;}}" found at index 10 gives a substring of length
				// 22, including both outer braces.
				return rtf.Substring(startIndex, index - startIndex + 1);
			}
			else
			{
				throw new Exception("Error in doc format");
			}
		}

		public static string AppendEmptyBookmark(string rtf, string nameOfBookmark)
		{
            if(string.IsNullOrEmpty(nameOfBookmark)) return rtf;
			var bookmark = new StringBuilder(@"{\rtf1\ansi\ansicpg1252\deff0\nouicompat\deflang2055{\fonttbl{\f0\fnil\fcharset0 Calibri;}} {\*\generator Riched20 6.3.9600}\viewkind4\uc1 \pard\sa200\sl276\slmult1\f0\fs22\lang7 {\*\bkmkstart");
			bookmark.Append(" " + nameOfBookmark);
			bookmark.Append("}{\\*\\bkmkend ");
			bookmark.Append(nameOfBookmark);
			bookmark.Append("}\\par}");
			
			// A blank rtf is replaced outright by the bookmark document rather than merged with
			// it.
			if (!HasTextContent(rtf))
			{
				return bookmark.ToString();
			}
			return MergeRtfUnsafe(bookmark.ToString(), rtf, "");
		}

		public static string MergeRtf(string rtf1, string rtf2, string mergingBreak)
		{
			// If either side has no visible text, the other side is returned unchanged and no font
			// tables are merged.
			if (!HasTextContent(rtf2))
			{
				return rtf1;
			}
			if (!HasTextContent(rtf1))
			{
				return rtf2;
			}

			return MergeRtfUnsafe(rtf1, rtf2, mergingBreak);
		}

		private static string MergeRtfUnsafe(string rtf1, string rtf2, string mergingBreak)
		{
			// merge the font tables

			string block1 = GetRTFBlock("fonttbl", rtf1);
			string block2 = GetRTFBlock("fonttbl", rtf2);

			IEnumerable<string> fonts1 = ExtractRTFFonts(block1);
			IEnumerable<string> fonts2 = ExtractRTFFonts(block2);

			//	the combined font list is a list of the IDs that are the same and can be used to
			//	replace references in the second rtf, since it will also use the font table in
			//	the first rtf
			Dictionary<int, int> combinedList = new Dictionary<int, int>();
			// CombineFontLists fills combinedList as a side effect, mapping old font ids in rtf2
			// to ids in the merged table.
			List<string> combinedFonts = new List<string>(CombineFontLists(fonts1, fonts2, combinedList));

			string mergedFontList = combinedFonts.Aggregate("{\\fonttbl", (current, font) => current + font);
			mergedFontList += "}";
			//
			// first part replace font table (through the merged list)

			int index1 = rtf1.IndexOf("{\\fonttbl", StringComparison.Ordinal);
			int index2 = rtf2.IndexOf("{\\fonttbl", StringComparison.Ordinal);
			string part1 = rtf1.Substring(0, index1);
			// NewStart1 is the index of the closing brace of rtf1's font table.
			int newStart1 = index1 + (block1.Length - 1);
			// The final closing brace of rtf1 is cut off so the body of rtf2 carries on inside the
			// same document group.
			int end = rtf1.LastIndexOf('}');
			string part2 = rtf1.Substring(newStart1 + 1, end - (newStart1 + 1));

			string firstHalf = part1 + mergedFontList + part2;
			//
			// Second Half, replace references using the combined list and let the
			// uppder function paste them together

			string secondHalf = rtf2.Substring(index2 + block2.Length);
			secondHalf = ReplaceFontReferences(secondHalf, combinedList);

			return firstHalf + mergingBreak + secondHalf;
		}

		// goes through the font list and makes sure that each unique font has the same ID
		// in both lists. For each ID that is replaced an entry is added to the replacedFontIdsSecondPart
		private static IEnumerable<string> CombineFontLists(IEnumerable<string> fontList1, IEnumerable<string> fontList2,
			IDictionary<int, int> replacedFontIdsSecondPart)
		{
			var combinedList = new List<string>();
			var dict = new Dictionary<string, int>();

			foreach (var font in fontList1)
			{
				var data = ParseFontTableEntry(font);

				// Fonts are matched by name alone; a duplicate name inside the first table throws
				// here.
				dict.Add(data.Item2, data.Item1);
				combinedList.Add(font);
			}

			foreach (var font in fontList2)
			{
				var data = ParseFontTableEntry(font);

				if (dict.ContainsKey(data.Item2))
				{
					if (dict[data.Item2] != data.Item1)
					{
						// same font with different key found, replace the key in the second document (or all references to it)
						replacedFontIdsSecondPart.Add(data.Item1, dict[data.Item2]);
					}
					continue;
				}

				// new font encountered, replace ID in the second list so it doesn't
				// overlap an ID used by a font in the first part of the merged rtf
				int nextKey = dict.Count;
				while (dict.ContainsValue(nextKey))
				{
					nextKey++;
				}

				dict.Add(data.Item2, nextKey);

				if (data.Item1 != nextKey)
				{
					replacedFontIdsSecondPart.Add(data.Item1, nextKey);
				}
				// The new font's own entry is renumbered with the replacements collected so far,
				// keeping its id in line with the table.
				combinedList.Add(ReplaceFontReferences(font, replacedFontIdsSecondPart));
			}

			return combinedList;
		}

		private static string ReplaceFontReferences(string content, IDictionary<int, int> replacements)
		{
			// Ids with no replacement are left as they are.
			return fontReplacingRegex.Replace(content, match =>
			{
				var id = int.Parse(match.Groups["id"].Value);
				if (replacements.ContainsKey(id))
				{
					id = replacements[id];
					return "\\f" + id;
				}

				return match.Value;
			});
		}

		// Item1 contains the font ID, Item2 the font name
		private static Tuple<int, string> ParseFontTableEntry(string font)
		{
			Match match = fontTableEntryParser.Match(font);

			if (match.Success)
			{
				return new Tuple<int, string>(int.Parse(match.Groups["id"].Value), match.Groups["fontName"].Value);
			}
			throw new System.FormatException($"The fontlist contains incorrectly formatted entries: {font}");
		}

		private static bool HasTextContent(string rtfContent)
		{
			if (string.IsNullOrEmpty(rtfContent)) return false;
			// The RichTextBox parses the rtf so that only visible text counts; control words and
			// empty groups alone give false.
			using (var rtb = new RichTextBox())
			{
				rtb.Rtf = rtfContent;
				return rtb.Text.Trim().Length > 0;
			}
		}

		private static IEnumerable<string> ExtractRTFFonts(string fontTableBlock)
		{
			Stack<char> stack = new Stack<char>();
			List<string> fonts = new List<string>();
			int start = 0;
			stack.Push('{');
			int index = 0;

			while (stack.Count > 0 && index < fontTableBlock.Length - 1)
			{
				index++;
				if (fontTableBlock[index] == '{')
				{
					stack.Push('{');
					if (stack.Count == 2)
					{
						// A nesting depth of two marks the opening brace of one font entry inside
						// the table.
						start = index;
					}
				}
				else if (fontTableBlock[index] == '}')
				{
					stack.Pop();
					if (stack.Count == 1)
					{
						// end of font element
						var elementLength = index - start + 1;
						fonts.Add(fontTableBlock.Substring(start, elementLength));
					}
				}
			}
			if (stack.Count == 0)
			{
				return fonts;
			}
			// Reached when the braces of the font table do not balance.
			throw new Exception("Malformed font table passed");
		}

		public static string ConvertToRtfUnicodeEscapedString(string s)
		{
			var sb = new StringBuilder();

			foreach (char c in s)
			{
				// Braces and backslashes are escaped first, because unescaped ones would be read
				// as rtf syntax.
				if (c == '\\' || c == '{' || c == '}')
					sb.Append(@"\" + c);
				else if (c == '\n')
					sb.Append(@"\line ");
				else if (c <= 0x7f)
					sb.Append(c);
				else
					sb.Append("\\u" + Convert.ToUInt32(c) + "?");
			}

			return sb.ToString();
		}
	}
}
