// Stand-in for the EWS Managed API (Microsoft.Exchange.WebServices.Data), which no registry serves:
// the service object and its connection settings. The service holds folders and items in memory
// (put there with Folder.Save and Item.Save) and answers searches from them.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum ExchangeVersion { Exchange2007_SP1 }

    public enum TraceFlags : long { All = long.MaxValue }

    public enum ConnectingIdType { SmtpAddress }

    public delegate bool AutodiscoverRedirectionUrlValidationCallback(string redirectionUrl);

    public interface ITraceListener
    {
        void Trace(string traceType, string traceMessage);
    }

    public class ImpersonatedUserId
    {
        public ImpersonatedUserId(ConnectingIdType idType, string id) { }
    }

    public class ExchangeServerInfo
    {
        public string VersionString { get; internal set; }
    }

    public class NameResolution
    {
        public EmailAddress Mailbox { get; internal set; }
    }

    public class NameResolutionCollection : IEnumerable<NameResolution>
    {
        private readonly List<NameResolution> items;

        internal NameResolutionCollection(IEnumerable<NameResolution> items) { this.items = items.ToList(); }

        public IEnumerator<NameResolution> GetEnumerator() => items.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ExchangeService
    {
        internal readonly List<Folder> Folders = new List<Folder>();
        internal readonly List<Item> Items = new List<Item>();

        public ExchangeService(ExchangeVersion requestedServerVersion)
        {
            ServerInfo = new ExchangeServerInfo { VersionString = requestedServerVersion.ToString() };
        }

        public Uri Url { get; set; }

        public ICredentials Credentials { get; set; }

        public ImpersonatedUserId ImpersonatedUserId { get; set; }

        public ITraceListener TraceListener { get; set; }

        public TraceFlags TraceFlags { get; set; }

        public bool TraceEnabled { get; set; }

        public ExchangeServerInfo ServerInfo { get; }

        /// <summary>No autodiscover server here: takes the EWS end point on the host of the address's domain.</summary>
        public void AutodiscoverUrl(string emailAddress, AutodiscoverRedirectionUrlValidationCallback validateRedirectionUrlCallback)
        {
            Url = new Uri("https://" + emailAddress.Substring(emailAddress.IndexOf('@') + 1) + "/EWS/Exchange.asmx");
        }

        public FindFoldersResults FindFolders(WellKnownFolderName parentFolderName, FolderView view)
        {
            return FindFolders(parentFolderName, null, view);
        }

        /// <summary>Folders below the parent (children, or all descendants with Deep traversal) that pass the filter, one page.</summary>
        public FindFoldersResults FindFolders(WellKnownFolderName parentFolderName, SearchFilter searchFilter, FolderView view)
        {
            CheckUrl();
            FolderId parent = parentFolderName;
            var found = Folders.Where(f => IsBelow(f, parent, view.Traversal) && (searchFilter == null || searchFilter.Matches(f))).ToList();
            var page = found.Skip(view.Offset).Take(view.PageSize).ToList();
            var more = view.Offset + page.Count < found.Count;
            return new FindFoldersResults(page, more, more ? view.Offset + page.Count : (int?)null);
        }

        /// <summary>Items in the folder that pass the filter, one page.</summary>
        public FindItemsResults<Item> FindItems(FolderId parentFolderId, SearchFilter searchFilter, ItemView view)
        {
            CheckUrl();
            return new FindItemsResults<Item>(Items
                .Where(i => i.ParentFolderId.Key == parentFolderId.Key && (searchFilter == null || searchFilter.Matches(i)))
                .Skip(view.Offset)
                .Take(view.PageSize));
        }

        /// <summary>Contacts whose display name or one of whose e-mail addresses is the given name.</summary>
        public NameResolutionCollection ResolveName(string nameToResolve)
        {
            CheckUrl();
            return new NameResolutionCollection(Items.OfType<Contact>()
                .Select(c => c.EmailAddresses.Entries.Values.FirstOrDefault(e =>
                    string.Equals(e.Address, nameToResolve, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(c.DisplayName, nameToResolve, StringComparison.OrdinalIgnoreCase)))
                .Where(e => e != null)
                .Select(e => new NameResolution { Mailbox = e }));
        }

        private bool IsBelow(Folder folder, FolderId parent, FolderTraversal traversal)
        {
            for (var id = folder.ParentFolderId; id != null; id = Folders.FirstOrDefault(f => f.Id.Key == id.Key)?.ParentFolderId)
            {
                if (id.Key == parent.Key)
                {
                    return true;
                }

                if (traversal == FolderTraversal.Shallow)
                {
                    return false;
                }
            }

            return false;
        }

        private void CheckUrl()
        {
            if (Url == null)
            {
                throw new InvalidOperationException("The Url property on the ExchangeService object must be set.");
            }
        }
    }
}
