/*
 * Stateless string helpers that take and return strings: case conversion, culture-aware date and
 * number formatting, Swiss-style phone number prefix handling, and slash-separated path splitting.
 * The class has no fields, so calls need no set order. FormatedNumber sends its number through one
 * of the phone helpers before formatting it, and LegacyAddPhoneCHCountryPrefix always strips a
 * prefix with LegacyDeletePhoneCHCountryPrefix before adding one back. The right and left
 * directory helpers fall back to getURL when the path has too few segments.
 */
using System;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.Xsl.Runtime;
using System.Globalization;

namespace System.Xml.Xsl.CompiledQuery
{
    public class Script1
    {
        public string ToLowerCase(string input)
        {
            return input.ToLower();
        }
        public string ToUpperCase(string input)
        {
            return input.ToUpper();
        }
        /// <summary>
        /// An empty date gives an empty string. A date or LCID that fails to parse is caught, and
        /// the date text comes back unchanged.
        /// </summary>
        public string FormatedDate(string dateParam, string formatParam, string lcidParam)
        {
            try
            {
                if (dateParam.Length > 0)
                    return DateTime.Parse(dateParam).ToString(formatParam, new System.Globalization.CultureInfo(int.Parse(lcidParam)));
                else
                    return "";
            }
            catch (Exception ex)
            {
                return dateParam;
            }
        }
        public string FormattingNumeric(string value, string format, string lcidString)
        {
            int lcid;
            // If lcidString is not an integer, the current culture is used for both parsing and
            // output.
            var ci = int.TryParse(lcidString, out lcid) ? new CultureInfo(Convert.ToInt32(lcid)) : CultureInfo.CurrentCulture;
            double number;
            if (double.TryParse(value, NumberStyles.Any, ci, out number))
            {
                // For example, "1234.5" with an en-US LCID and an empty format gives "1,234.50".
                return number.ToString(string.IsNullOrEmpty(format) ? "N2" : format, ci);
            }
            return value;
        }
        public string FormatedNumber(string numberParam, string formatParam)
        {
            return FormatedNumber(numberParam, formatParam, "");
        }
        /// <summary>
        /// A "true" or "false" flag selects the legacy add or strip of the +41 prefix, and any
        /// other non-empty value is treated as a prefix to apply. Any exception returns an error
        /// message instead of throwing.
        /// </summary>
        public string FormatedNumber(string numberParam, string formatParam, string internationalParam)
        {
            try
            {
                if (numberParam.Length > 0)
                {
                    string tmpNumberParam = numberParam;
                    if (!string.IsNullOrEmpty(internationalParam))
                    {
                        bool boolVal;
                        if (bool.TryParse(internationalParam, out boolVal))
                        {
                            if (boolVal)
                            {
                                tmpNumberParam = LegacyAddPhoneCHCountryPrefix(numberParam);
                            }
                            else
                            {
                                tmpNumberParam = LegacyDeletePhoneCHCountryPrefix(numberParam);
                            }
                        }
                        else
                        {
                            tmpNumberParam = ApplyPhoneNumberPrefix(numberParam, internationalParam);
                        }
                    }

                    // Braces are removed from the format so it cannot break the composite format.
                    // Everything but digits and dots is stripped before long.Parse.
                    return string.Format("{0:" + formatParam.Replace("{", "").Replace("}", "") + "}", long.Parse(Regex.Replace(tmpNumberParam, "[^.0-9]", "")));
                }
                else
                    return "";
            }
            catch (Exception ex)
            {
                return "Formated number error (XSL: ScriptToCustomDatePart, number:" + numberParam + ", format:" + formatParam + ")";
            }
        }
        /// <summary>
        /// Example: "079 123 45 67" has no prefix to strip and 10 digits, so its leading zero is
        /// dropped and it becomes "+41 79 123 45 67".
        /// </summary>
        public string LegacyAddPhoneCHCountryPrefix(string numberParam)
        {
            string phone = LegacyDeletePhoneCHCountryPrefix(numberParam);
            string digits = Regex.Replace(phone, "[^.0-9]", "");
            if (digits.Length == 10)
            {
                // The character class matches a single leading '0', '(' or ')', not the literal
                // "(0)".
                phone = Regex.Replace(phone, "^([0]|[(0)])", "");
            }
            if (digits.Length == 10 || digits.Length == 11)
            {
                if (digits.Length == 11)
                    phone = Regex.Replace(phone, "^[+]? ?41", "");
                phone = "+41 " + phone;
            }

            return phone.Replace("  ", " ");
        }
        public string LegacyDeletePhoneCHCountryPrefix(string numberParam)
        {
            // A prefix is only removed when a space follows it. For example, "+41 79 123 45 67"
            // becomes "79 123 45 67".
            string phone = Regex.Replace(numberParam, "^([(+]41[)]|[+]41|[(]0041[)]|0041|[+] 41) ", "");
            string digits = Regex.Replace(phone, "[^.0-9]", "");
            // Nine remaining digits are taken as a national number without its trunk zero, which
            // is put back.
            if (digits.Length == 9)
            {
                phone = "0" + phone;
            }
            return phone.Replace("(", "").Replace(")", "");
        }
        /// <summary>
        /// Example: "079 123 45 67" with prefix "+41" gives "41791234567". Numbers starting with
        /// "00" or already with the prefix are only stripped to digits and dots.
        /// </summary>
        public string ApplyPhoneNumberPrefix(string numberParam, string prefixParam)
        {
            var cleanedNumber = Regex.Replace(numberParam, "[^.0-9]", "");
            var cleanedPrefix = Regex.Replace(prefixParam, "[^.0-9]", "");

            // If the provided number is local, then add the prefix and strip the leading zero
            if (cleanedNumber.StartsWith("0") && !cleanedNumber.StartsWith("00") && !cleanedNumber.StartsWith(cleanedPrefix))
            {
                return cleanedPrefix + cleanedNumber.Substring(1);
            }
            return cleanedNumber;
        }
        public string getFilename(string url)
        {
            // The '/' check comes first, so with mixed separators only the last '/' counts.
            if (url.Contains("/"))
                return url.Substring(url.LastIndexOf('/') + 1);
            else if (url.Contains(@"\"))
                return url.Substring(url.LastIndexOf('\\') + 1);
            else
                return url;
        }
        public string getURL(string url)
        {
            if (url.Contains("/"))
                return url.Substring(0, url.LastIndexOf('/'));
            else if (url.Contains(@"\"))
                return url.Substring(0, url.LastIndexOf('\\'));
            else
                return url;
        }
        /// <summary>
        /// Returns the count segments just before the last one, joined with backslashes. For
        /// example, "a/b/c/d" with count "2" splits into four parts, refCount is 3, and the loop
        /// gives "b\c".
        /// </summary>
        public string getRightURLDirs(string url, string count)
        {
            var temp = url;
            string[] urlDirs = temp.Split('\\', '/');

            int refCount = int.Parse(count) + 1;
            int total = urlDirs.Length;

            if (total > refCount)
            {
                string res = "";
                for (int i = refCount; i > 1 && total > i; i--)
                {
                    if (i != refCount)
                    {
                        res += @"\";
                    }
                    res += urlDirs[total - i];
                }
                return res;
            }
            else
                return getURL(url);
        }
        /// <summary>
        /// Example: "a/b/c/d" with count "2" gives "a\b". A count of "0" gives an empty string, and
        /// a count that is not a number makes int.Parse throw.
        /// </summary>
        public string getLeftURLDirs(string url, string count)
        {
            var temp = url;
            string[] urlDirs = temp.Split('\\', '/');

            int refCount = int.Parse(count);
            int total = urlDirs.Length;

            if (total > refCount)
            {
                string res = "";
                for (int i = 0; i < refCount && total > i; i++)
                {
                    if (i > 0)
                    {
                        res += @"\";
                    }
                    res += urlDirs[i];
                }
                return res;
            }
            else
                return getURL(url);
        }
        public string ReplaceTabs(string text)
        {
            // Each tab becomes a literal backslash followed by 't'.
            return text.Replace("\t", "\\t");
        }
    }
}
