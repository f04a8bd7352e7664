/*
 * Answers whether a word, ignoring case, is a known forename. The list is read on first use from a
 * JSON array of objects, and each object's "N" value is percent-decoded and lowercased.
 */
using Newtonsoft.Json.Linq;

namespace JalneTro.Server.RecipientAddresses.AddressParser.Data
{
    using System.Collections.Generic;
    using System;

    public static class FornameList
    {
        private static HashSet<string> nameList;

        public static bool IsName(string name)
        {
            InitNameList();
            return nameList.Contains(name.ToLowerInvariant());
        }

        private static void InitNameList()
        {
            if (nameList == null)
            {
                var list = new HashSet<string>();
                foreach (JObject jObject in JArray.Parse(Resources.Resources.FornameList))
                {
                    list.Add(Uri.UnescapeDataString(jObject["N"].Value<string>()).ToLowerInvariant());
                }

                // The set is published through a volatile write only after it has been fully
                // filled.
                System.Threading.Volatile.Write(ref nameList, list);
            }
        }
    }
}
