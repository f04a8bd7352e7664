/*
 * Decides whether an evidence entry is visible from one free-text filter expression that can hold
 * a prefixed date token. Assigning FilterExpression lowercases and trims the text, moves a valid
 * date or date range out of it into the date fields, and keeps the rest as the text filter.
 * Reading FilterExpression rebuilds the text from those fields. IsVisible demands that both the
 * date test and the text test pass. The public date properties write the same fields that the
 * expression parser fills.
 */
using JalneTro.AddIn.Word.OfferOfEvidence.Business;
using JalneTro.AddIn.Word.OfferOfEvidence.Data;
using JalneTro.AddIn.Shared.OfferOfEvidence.Localization;
using System.Text;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using System.Linq;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Business
{
    [ExcludeFromCodeCoverage]
    public class AdvancedEvidenceFilter
    {
        /// <summary>
        /// Lowercased filter text without the date token, which is what TextFilter matches against.
        /// </summary>
        string textFilter = "";

        DateTime startDateFilter = DateTime.Now;

        DateTime endDateFilter = DateTime.Now;

        /// <summary>
        /// The token must sit at the start or after a space and end at a space or the end. An
        /// optional "-end" part turns it into a range, for example
        /// "&lt;prefix&gt;:1.2.2020-5.2.2020".
        /// </summary>
        readonly Regex dateFilterRegex;

        bool hasDateFilter;

        bool isDateFilterRange;

        public AdvancedEvidenceFilter()
        {
            dateFilterRegex = new Regex($"( |\\A){Resources.AdvancedEvidenceFilter_DatePrefix}\\:(?<start>.+?)(\\-(?<end>.+?))?( |\\Z)");
        }

        public string FilterExpression
        {
            get { return createFilterExpression(); }
            set { LoadFilterExpression(value); }
        }

        void LoadFilterExpression(string value)
        {
            // The text is lowercased before parsing, so the regex sees lowercase input.
            textFilter = value.ToLower().Trim();
            ParseDateFilterExpression();

            // Trim again, because removing the token can leave spaces at either end.
            textFilter = textFilter.Trim();
        }

        void ParseDateFilterExpression()
        {
            var match = dateFilterRegex.Match(textFilter);
            hasDateFilter = match.Success;

            if (hasDateFilter)
            {
                isDateFilterRange = match.Groups["end"].Success;

                // On failure TryParse still writes the default DateTime into the field. The filter
                // is switched off and the token stays in the text filter.
                if (!DateTime.TryParse(match.Groups["start"].Value, out startDateFilter))
                    hasDateFilter = false;

                if (isDateFilterRange && !DateTime.TryParse(match.Groups["end"].Value, out endDateFilter))
                    hasDateFilter = false;

                if (hasDateFilter)
                {
                    // The token is removed only once both dates parsed, so a malformed token is
                    // still searched as plain text.
                    textFilter = dateFilterRegex.Replace(textFilter, "");

                    // A reversed range such as 5.2.2020-1.2.2020 is stored as start 1.2.2020 and
                    // end 5.2.2020.
                    if (isDateFilterRange && startDateFilter > endDateFilter)
                    {
                        var temp = startDateFilter;
                        startDateFilter = endDateFilter;
                        endDateFilter = temp;
                    }
                }
            }
        }

        string createFilterExpression()
        {
            var sb = new StringBuilder();
            sb.Append(textFilter);

            if (hasDateFilter)
            {
                // A separating space is added only when text precedes the token and does not
                // already end in one.
                if (!String.IsNullOrEmpty(textFilter) && !textFilter.EndsWith(" "))
                    sb.Append(" ");

                sb.Append(Resources.AdvancedEvidenceFilter_DatePrefix);
                sb.Append(":");
                // Short date strings follow the current culture, the same culture
                // DateTime.TryParse reads them back with.
                sb.Append(startDateFilter.ToShortDateString());

                if (isDateFilterRange)
                {
                    sb.Append("-");
                    sb.Append(endDateFilter.ToShortDateString());
                }
            }

            return sb.ToString();
        }

        internal bool IsVisible(Evidence e, NumberingType defaultNumbering, EvidenceType type)
        {
            return DateFilter(e) && TextFilter(e, defaultNumbering, type);
        }

        bool TextFilter(Evidence e, NumberingType defaultNumbering, EvidenceType type)
        {
            var arrayOfSeparators = new[] { " ", ",", ";" };
            // The filter and the keywords are split on spaces, commas and semicolons, and empty
            // pieces are dropped.
            var textFilterSplit = textFilter.Split(arrayOfSeparators, StringSplitOptions.RemoveEmptyEntries);
            var keywordSplit = e.Keywords.ToLower().Split(arrayOfSeparators, StringSplitOptions.RemoveEmptyEntries);

            // Every filter word must appear among the keywords. An empty filter yields 0 == 0.
            // Intersect returns distinct words, so a filter that repeats a word never reaches its
            // own length.
            var keyWordsFound = textFilterSplit.Intersect(keywordSplit).Count() == textFilterSplit.Length;

            // The other tests look for the whole filter string, not its words, inside the text,
            // court number, counterparty number, formatted number and file name. A type with its
            // own settings formats numbers with its own style, otherwise with the default
            // numbering.
            return string.IsNullOrWhiteSpace(textFilter) ||
                e.Text.Text.ToLower().Contains(textFilter) ||
                e.CourtNumber.ToLower().Contains(textFilter) ||
                 e.CounterPartyNumber.ToLower().Contains(textFilter) ||
                 keyWordsFound ||

                (type.HasOwnSettings ? EvidenceNumberingFormatter.Format(e, type.Style.Numbering)
                : EvidenceNumberingFormatter.Format(e, defaultNumbering)).ToLower().Contains(textFilter) ||
                e.File.DisplayName.ToLower().Contains(textFilter);
        }

        bool DateFilter(Evidence e)
        {
            if (hasDateFilter)
            {
                // A range is inclusive at both ends on the date part. A single date matches only
                // when it equals the start exactly, and any time part of the start makes it never
                // equal. Entries without a date are hidden whenever a date filter is set.
                if (e.Date != null)
                    return (isDateFilterRange && e.Date.Value.Date >= startDateFilter && e.Date.Value.Date <= endDateFilter) || e.Date.Value.Date == startDateFilter;
                else
                    return false;
            }
            else
                return true;
        }

        /// <summary>
        /// These setters skip parsing. A later read of FilterExpression still reflects their
        /// values.
        /// </summary>
        public DateTime StartDateFilter
        {
            get { return startDateFilter; }
            set { startDateFilter = value; }
        }

        public DateTime EndDateFilter
        {
            get { return endDateFilter; }
            set { endDateFilter = value; }
        }

        public bool IsDateFilterRange
        {
            get { return isDateFilterRange; }
            set { isDateFilterRange = value; }
        }

        public bool HasDateFilter
        {
            get { return hasDateFilter; }
            set { hasDateFilter = value; }
        }
    }
}
