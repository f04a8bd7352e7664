/*
 * Answers whether a word, ignoring case, is a known salutation. The set is parsed from a JSON
 * string array in the embedded resources on the first query and reused after that.
 */
using Newtonsoft.Json.Linq;

namespace JalneTro.Server.RecipientAddresses.AddressParser.Data
{
    using System.Collections.Generic;
    using System.Linq;
    using System;

    public static class SalutationList
    {
        private static HashSet<string> list;

        private static void InitList()
        {
            if (list == null)
            {
                var set = new HashSet<string>();
                foreach (var t in JArray.Parse(Resources.Resources.SalutationList))
                {
                    set.Add(t.ToObject<string>().ToLowerInvariant());
                }
                // The field is assigned only after every entry has been added, so a non-null set
                // is complete.
                list = set;
            }
        }

        public static bool IsSalutation(string value)
        {
            InitList();
            return list.Contains(value.ToLowerInvariant());
        }
    }
}
