/*
 * Decides whether a template passes both a tag filter and a free-text search. The short overload
 * checks tags only, by passing empty name, description and search text. Tags are compared exactly
 * but case-insensitively. Search text is split into lowercase words that must all appear within
 * one of the name, description or group name.
 */
using System.Collections.Generic;
using System.Linq;

namespace JalneTro.Shared.Helper
{
	public static class TemplateFilterHelper
	{
		public static string SearchTermSplittingCharacters = "., ;";

		public static bool FiltersMatchWithTemplate(IEnumerable<string> tagNamesFilter, IEnumerable<string> tagNamesOfTemplate)
		{
			return FiltersMatchWithTemplate(tagNamesFilter, tagNamesOfTemplate, string.Empty, string.Empty, string.Empty, string.Empty);
		}

		public static bool FiltersMatchWithTemplate(IEnumerable<string> tagNamesFilter, IEnumerable<string> tagNamesOfTemplate, string templateGroupName, string templateName, 
			string templateDescription, string textSearchTerm)
		{
			// For example "Report, Q1" becomes ["report", "q1"]. Because ';' is a separator,
			// search words never form the semicolon groups that TagFilterAppliesToTemplate
			// understands.
			var searchTerms = (textSearchTerm ?? "").Split(SearchTermSplittingCharacters.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries).Select(s => s.ToLower()).ToList();

			// An empty search text or "*" passes the text half. Otherwise every word must occur in
			// the same field, so "q1 report" matches the name "Q1 Sales Report" but not the name
			// "Q1" paired with the description "report".
			return (!tagNamesFilter.Any() || TagFilterAppliesToTemplate(tagNamesOfTemplate, tagNamesFilter) || TemplateHasTagWithName(tagNamesOfTemplate, textSearchTerm))
					&& (string.IsNullOrWhiteSpace(textSearchTerm) || textSearchTerm == "*" ||
						TagFilterAppliesToTemplate(tagNamesOfTemplate, searchTerms) ||
						TemplateHasTagWithName(tagNamesOfTemplate, textSearchTerm) ||
						searchTerms.All(name => templateName.ToLower().Contains(name.ToLower())) ||
						searchTerms.All(name => templateDescription.ToLower().Contains(name.ToLower())) ||
						searchTerms.All(name => templateGroupName.ToLower().Contains(name.ToLower())));
		}

		private static bool TagFilterAppliesToTemplate(IEnumerable<string> tagNamesOfTemplate, IEnumerable<string> tagNamesFilter)
		{
			// An empty filter gives false here, so the caller checks for an empty filter itself
			// and lets it pass.
			if (tagNamesFilter == null || !tagNamesFilter.Any() || tagNamesOfTemplate == null || !tagNamesOfTemplate.Any())
			{
				return false;
			}

			foreach (var tagname in tagNamesFilter)
			{
				// filter values for one tag type are combined with semicolon
				if (tagname.Contains(";"))
				{
					// The entry "a;b" matches only if the template has both tag a and tag b.
					// Separate entries are alternatives, so the first entry that matches returns
					// true.
					var combinedtag = tagname.Split(';');
					var combinedtaginAllNames = true;
					foreach (var combinedTagItem in combinedtag)
					{
						if (!TagIsInTemplate(combinedTagItem, tagNamesOfTemplate))
						{
							combinedtaginAllNames = false;
							break;
						}
					}

					if (combinedtaginAllNames)
					{
						return true;
					}
				}
				else
				{
					if (TagIsInTemplate(tagname, tagNamesOfTemplate))
					{
						return true;
					}
				}
			}

			return false;
		}

		private static bool TagIsInTemplate(string tagNameFilter, IEnumerable<string> tagNamesOfTemplate)
		{
			return tagNamesOfTemplate.Any(x => x.ToLowerInvariant() == tagNameFilter.ToLowerInvariant());
		}

		private static bool TemplateHasTagWithName(IEnumerable<string> tagNamesOfTemplate, string textSearchTerm)
		{
			// The whole, untrimmed search term is compared, so "Finance" matches the tag "finance"
			// but "Finance, Q1" does not.
			if (textSearchTerm == null || tagNamesOfTemplate == null || !tagNamesOfTemplate.Any())
			{
				return false;
			}

			return tagNamesOfTemplate.Any(x => x.ToLowerInvariant() == textSearchTerm.ToLowerInvariant());
		}
	}
}
