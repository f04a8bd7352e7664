using System;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using JalneTro.Shared.Helper;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace JalneTro.DocumentEngine.Helper
{
	public class OpenXmlStyleDictionary
	{
		/// <summary>
		/// The three maps hold the same styles under different keys; when keys collide, the last
		/// style read wins.
		/// </summary>
		private readonly Dictionary<string, Style> _styleByOriginalId = new Dictionary<string, Style>();
		private readonly Dictionary<string, Style> _styleByEnglishId = new Dictionary<string, Style>();
		private readonly Dictionary<string, Style> _styleByCorrectedEnglishId = new Dictionary<string, Style>();
		private readonly HashSet<Style> _allStyles = new HashSet<Style>();

		public IEnumerable<Style> AllStyles
		{
			get { return _allStyles; }
		}

		public OpenXmlStyleDictionary(Byte[] document)
		{
			using (var stream = new MemoryStream(document))
			using (var openXmlDoc = WordprocessingDocument.Open(stream, false))
			{
				InitWithDoc(openXmlDoc);
			}
		}

		public OpenXmlStyleDictionary(WordprocessingDocument doc)
		{
			InitWithDoc(doc);
		}

		private void InitWithDoc(WordprocessingDocument doc)
		{
			// Styles with effects are read first and style definitions second, so for the same key
			// a style definition overwrites the with-effects entry.
			var style = doc.MainDocumentPart?.StylesWithEffectsPart?.Styles?.ChildElements?.OfType<Style>();
			var list = doc.MainDocumentPart?.StyleDefinitionsPart?.Styles?.ChildElements?.OfType<Style>();

			foreach (var item in style.ConcatEmptyIfNull(list))
			{
				// Assumes every style has a StyleId and a name; a style without either throws
				// here.
				_styleByOriginalId[item.StyleId.Value] = item;
				_styleByEnglishId[item.StyleName.Val.Value] = item;
				// Example: the name "Heading 1" is also stored as "Heading1".
				_styleByCorrectedEnglishId[item.StyleName.Val.Value.Replace(" ", string.Empty)] = item;

				_allStyles.Add(item);
			}
		}
		
		/// <summary>
		/// Try to find a Style looking at three different things in that order:
		///
		/// 1) the original id of the style
		/// 2) the name of the style in english
		/// 3) the name of the style in english with spaces removed
		///
		/// If none of the three options regarding to the id is found false is returned.
		/// </summary>
		/// <param name="styleId">a style id</param>
		/// <param name="style">The first Style that matchs the style id</param>
		/// <returns>if a style was found or not</returns>
		public bool TryGetStyleCascade(String styleId, out Style style)
		{
			// Short-circuits at the first map that hits, so a match on the id takes precedence
			// over a match on the name.
			return _styleByOriginalId.TryGetValue(styleId, out style) ||
			       _styleByEnglishId.TryGetValue(styleId, out style) ||
			       _styleByCorrectedEnglishId.TryGetValue(styleId, out style);
		}
	}
}
