// Stand-in for NetOffice OutlookApi.dll: not an Outlook type. Outlook's item filter language as Items.Restrict takes it:
// Jet ("[LastName] = 'Muster' and ([HomeAddressCity] = 'Bern' or [BusinessAddressCity] = 'Bern')") or DASL after
// "@SQL=" ("\"urn:schemas:contacts:sn\" LIKE 'Mu%'"), read against contact items. = and LIKE ('%': any text) compare
// case-insensitively; a property Outlook would not know fails with a COM error, as in Outlook.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace NetOffice.OutlookApi
{
    internal class ItemFilter
    {
        private const string UserPropertyNamespace = "http://schemas.microsoft.com/mapi/string/";

        private static readonly Regex Token = new Regex(@"\s*(\(|\)|=|\[[^\]]*\]|""[^""]*""|'(?:[^']|'')*'|\w+)");

        /// <summary>The contact properties of the DASL names in use ("urn:schemas:contacts" alone: every contact).</summary>
        private static readonly Dictionary<string, string> DaslNames = new Dictionary<string, string>
        {
            { "urn:schemas:contacts", "EntryID" },
            { "urn:schemas:contacts:o", "CompanyName" },
            { "urn:schemas:contacts:sn", "LastName" },
            { "urn:schemas:contacts:givenName", "FirstName" },
            { "urn:schemas:contacts:street", "BusinessAddressStreet" },
            { "urn:schemas:contacts:homeStreet", "HomeAddressStreet" },
            { "urn:schemas:contacts:postalcode", "BusinessAddressPostalCode" },
            { "urn:schemas:contacts:homePostalCode", "HomeAddressPostalCode" },
            { "urn:schemas:contacts:l", "BusinessAddressCity" },
            { "urn:schemas:contacts:homeCity", "HomeAddressCity" },
            { "urn:schemas:contacts:co", "BusinessAddressCountry" },
            { "urn:schemas:contacts:homeCountry", "HomeAddressCountry" }
        };

        private readonly List<string> tokens;
        private int position;

        public ItemFilter(string filter)
        {
            var text = filter.StartsWith("@SQL=") ? filter.Substring(5) : filter;
            tokens = Token.Matches(text).Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            Matches = Or();
            if (position < tokens.Count)
            {
                throw new COMException("Cannot parse condition. Error at \"" + tokens[position] + "\".");
            }
        }

        public Func<_ContactItem, bool> Matches { get; }

        private Func<_ContactItem, bool> Or()
        {
            var left = And();
            while (Next("or"))
            {
                var first = left;
                var second = And();
                left = item => first(item) || second(item);
            }

            return left;
        }

        private Func<_ContactItem, bool> And()
        {
            var left = Condition();
            while (Next("and"))
            {
                var first = left;
                var second = Condition();
                left = item => first(item) && second(item);
            }

            return left;
        }

        private Func<_ContactItem, bool> Condition()
        {
            if (Next("("))
            {
                var inner = Or();
                Expect(")");
                return inner;
            }

            var value = Property(Take());
            var like = Next("like");
            if (!like)
            {
                Expect("=");
            }

            var literal = Take();
            if (!literal.StartsWith("'"))
            {
                throw new COMException("Cannot parse condition. Error at \"" + literal + "\".");
            }

            var text = Regex.Escape(literal.Substring(1, literal.Length - 2).Replace("''", "'"));
            var pattern = new Regex("^" + (like ? text.Replace("%", ".*") : text) + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            return item =>
            {
                var actual = value(item);
                return actual != null && pattern.IsMatch(actual);
            };
        }

        /// <summary>Reads a [Jet] or "DASL" property of a contact; user properties by their DASL name.</summary>
        private static Func<_ContactItem, string> Property(string token)
        {
            var name = token.Substring(1, token.Length - 2);
            if (token.StartsWith("\"") && name.StartsWith(UserPropertyNamespace))
            {
                var userProperty = name.Substring(name.LastIndexOf('/') + 1);
                return item => item.UserProperties.Find(userProperty) is UserProperty found ? Convert.ToString(found.Value) : null;
            }

            var property = token.StartsWith("[") ? typeof(_ContactItem).GetProperty(name)
                : DaslNames.TryGetValue(name, out var mapped) ? typeof(_ContactItem).GetProperty(mapped) : null;
            if (property == null)
            {
                throw new COMException("The property \"" + name + "\" in the condition is not valid.");
            }

            return item => Convert.ToString(property.GetValue(item));
        }

        private bool Next(string token)
        {
            if (position < tokens.Count && string.Equals(tokens[position], token, StringComparison.OrdinalIgnoreCase))
            {
                position++;
                return true;
            }

            return false;
        }

        private void Expect(string token)
        {
            if (!Next(token))
            {
                throw new COMException("Cannot parse condition. \"" + token + "\" expected.");
            }
        }

        private string Take()
        {
            if (position == tokens.Count)
            {
                throw new COMException("Cannot parse condition.");
            }

            return tokens[position++];
        }
    }
}
