// Stand-in for NetOffice OutlookApi.dll: Outlook's Application and session. The application holds the items made
// through it (in the session's default folders) and keeps what is set; no Outlook runs and nothing is sent.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using NetOffice.OutlookApi.Enums;

namespace NetOffice.OutlookApi
{
    public delegate void Explorers_NewExplorerEventHandler(_Explorer Explorer);

    public delegate void Inspectors_NewInspectorEventHandler(_Inspector Inspector);

    public class _Application : COMObject
    {
        public _Application()
        {
            UnderlyingComponentName = "Microsoft Outlook";
            Session = new _NameSpace();
        }

        public _Application(COMObject parentObject, object comProxy) : base(parentObject, comProxy)
        {
            UnderlyingComponentName = "Microsoft Outlook";
            Session = new _NameSpace();
        }

        public string Name => "Outlook";

        public string Version { get; set; } = "16.0";

        public _NameSpace Session { get; }

        public Explorers Explorers { get; } = new Explorers();

        public Inspectors Inspectors { get; } = new Inspectors();

        /// <summary>A new item, held in the default folder for its kind (mail: drafts; contacts and lists: contacts).</summary>
        public object CreateItem(OlItemType ItemType)
        {
            switch (ItemType)
            {
                case OlItemType.olMailItem:
                    return Session.GetDefaultFolder(OlDefaultFolders.olFolderDrafts).Hold(new MailItem(this));
                case OlItemType.olContactItem:
                    return Session.GetDefaultFolder(OlDefaultFolders.olFolderContacts).Hold(new _ContactItem(this));
                case OlItemType.olDistributionListItem:
                    return Session.GetDefaultFolder(OlDefaultFolders.olFolderContacts).Hold(new DistListItem(this));
                default:
                    throw new ArgumentOutOfRangeException(nameof(ItemType));
            }
        }
    }

    public class Application : _Application
    {
        private static Application running;

        public Application()
        {
            running = this;
        }

        public Application(COMObject parentObject, object comProxy) : base(parentObject, comProxy)
        {
            running = this;
        }

        /// <summary>The Outlook started last in this process and not disposed, else null.</summary>
        public static Application GetActiveInstance()
        {
            return running;
        }

        public override void Dispose()
        {
            if (running == this)
            {
                running = null;
            }
        }
    }

    /// <summary>The MAPI session: default folders (made when first asked for), address lists, recipients.</summary>
    public class _NameSpace : COMObject
    {
        private readonly Dictionary<OlDefaultFolders, MAPIFolder> folders = new Dictionary<OlDefaultFolders, MAPIFolder>();

        public AddressLists AddressLists { get; } = new AddressLists();

        public Recipient CurrentUser { get; set; }

        public Accounts Accounts { get; } = new Accounts();

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
        {
            if (!folders.TryGetValue(FolderType, out var folder))
            {
                folders[FolderType] = folder = new MAPIFolder(this)
                {
                    Name = FolderType.ToString().Replace("olFolder", string.Empty),
                    DefaultItemType = FolderType == OlDefaultFolders.olFolderContacts ? OlItemType.olContactItem : OlItemType.olMailItem
                };
            }

            return folder;
        }

        /// <summary>A folder of the session (default folders and their subfolders) by entry id.</summary>
        public MAPIFolder GetFolderFromID(string EntryIDFolder, object EntryIDStore = null)
        {
            return AllFolders().FirstOrDefault(f => f.EntryID == EntryIDFolder) ?? throw new COMException("The folder cannot be found.");
        }

        /// <summary>An item held in the session's folders by entry id.</summary>
        public object GetItemFromID(string EntryIDItem, object EntryIDStore = null)
        {
            foreach (var item in AllFolders().SelectMany(f => f.Items))
            {
                var entryId = (item as _MailItem)?.EntryID ?? (item as _ContactItem)?.EntryID ?? (item as _DistListItem)?.EntryID;
                if (entryId == EntryIDItem)
                {
                    return item;
                }
            }

            throw new COMException("The item cannot be found.");
        }

        internal void Remove(MAPIFolder folder)
        {
            foreach (var parent in AllFolders().ToList())
            {
                parent.Folders.InnerList.Remove(folder);
            }

            foreach (var type in folders.Where(f => f.Value == folder).Select(f => f.Key).ToList())
            {
                folders.Remove(type);
            }
        }

        private IEnumerable<MAPIFolder> AllFolders()
        {
            var pending = new Stack<MAPIFolder>(folders.Values);
            while (pending.Count > 0)
            {
                var folder = pending.Pop();
                yield return folder;
                foreach (var child in folder.Folders)
                {
                    pending.Push(child);
                }
            }
        }

        public Recipient CreateRecipient(string RecipientName)
        {
            return new Recipient { Name = RecipientName, Address = RecipientName, Session = this };
        }

        internal _ContactItem FindContact(string address)
        {
            return AllFolders().SelectMany(f => f.Items).OfType<_ContactItem>().FirstOrDefault(c =>
                !string.IsNullOrEmpty(address) && new[] { c.Email1Address, c.Email2Address, c.Email3Address }.Contains(address));
        }

        /// <summary>No directory to look in: null.</summary>
        public Recipient GetRecipientFromID(string EntryID)
        {
            return null;
        }
    }
}
