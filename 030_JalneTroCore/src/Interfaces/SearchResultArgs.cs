using System;
using System.Collections.Generic;
using JalneTro.Shared.Contact;

namespace JalneTro.Core.Interfaces
{
    public delegate void SeachResultHandler(object sender, SearchResultArgs args);

    /// <summary>
    /// The contacts a search found, with the XPath that picks the details column of each.
    /// </summary>
    public class SearchResultArgs : EventArgs
    {
        public List<ContactItem> Items { get; set; }

        public string DetailsColumnMapping { get; set; }

        public static SearchResultArgs NewArgs(List<ContactItem> items, string detailsColumnMapping)
        {
            return new SearchResultArgs { Items = items, DetailsColumnMapping = detailsColumnMapping };
        }
    }
}
