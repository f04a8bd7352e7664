// Stand-in for NetOffice OutlookApi.dll: Outlook's mail, contact and distribution-list items (contacts as _ContactItem
// only: the callers' own ContactItem would clash with NetOffice's). They keep what is set;
// Save marks them saved, Delete takes them out of their folder; their events are raised by whoever drives the stand-in.
using System;
using System.Linq;
using NetOffice.OutlookApi.Enums;

namespace NetOffice.OutlookApi
{
    public delegate void ItemEvents_10_OpenEventHandler(ref bool Cancel);

    public delegate void ItemEvents_10_CloseEventHandler(ref bool Cancel);

    public delegate void ItemEvents_10_WriteEventHandler(ref bool Cancel);

    public delegate void ItemEvents_10_SendEventHandler(ref bool Cancel);

    public delegate void ItemEvents_10_PropertyChangeEventHandler(string Name);

    public delegate void ItemEvents_10_BeforeAutoSaveEventHandler(ref bool Cancel);

    public class _MailItem : COMObject
    {
        public _MailItem(_Application application)
        {
            Application = application;
        }

        public _Application Application { get; }

        public string EntryID { get; } = Guid.NewGuid().ToString("N").ToUpperInvariant();

        public string MessageClass { get; set; } = "IPM.Note";

        public DateTime CreationTime { get; } = DateTime.Now;

        /// <summary>Hex; a new thread has a 22-byte header, each answer appends a block (as set).</summary>
        public string ConversationIndex { get; set; } = string.Empty;

        public string Subject { get; set; }

        public string To { get; set; }

        public string CC { get; set; }

        public string BCC { get; set; }

        public OlBodyFormat BodyFormat { get; set; } = OlBodyFormat.olFormatHTML;

        public string SenderEmailAddress { get; set; }

        public Account SendUsingAccount { get; set; }

        public bool Sent { get; set; }

        public bool Saved { get; set; }

        public Recipients Recipients { get; } = new Recipients();

        public Attachments Attachments { get; } = new Attachments();

        public UserProperties UserProperties { get; } = new UserProperties();

        public PropertyAccessor PropertyAccessor { get; } = new PropertyAccessor();

        private Inspector inspector;

        /// <summary>The item's window, made when first asked for (shown nowhere).</summary>
        public Inspector GetInspector => inspector ?? (inspector = new Inspector { CurrentItem = this });

        public void Save()
        {
            Saved = true;
        }

        public void Close(OlInspectorClose SaveMode)
        {
        }
    }

    public class MailItem : _MailItem
    {
        public MailItem(_Application application) : base(application)
        {
        }

        public event ItemEvents_10_OpenEventHandler OpenEvent;

        public event ItemEvents_10_CloseEventHandler CloseEvent;

        public event ItemEvents_10_WriteEventHandler WriteEvent;

        public event ItemEvents_10_SendEventHandler SendEvent;

        public event ItemEvents_10_PropertyChangeEventHandler PropertyChangeEvent;

        public event ItemEvents_10_BeforeAutoSaveEventHandler BeforeAutoSaveEvent;
    }

    public class _ContactItem : COMObject
    {
        public _ContactItem(_Application application)
        {
            Application = application;
        }

        public _Application Application { get; }

        public string EntryID { get; } = Guid.NewGuid().ToString("N").ToUpperInvariant();

        // Text properties are empty, never null, as in Outlook.
        public string FirstName { get; set; } = string.Empty;

        public string LastName { get; set; } = string.Empty;

        public string CompanyName { get; set; } = string.Empty;

        /// <summary>4501-01-01 is Outlook's "none".</summary>
        public DateTime Birthday { get; set; } = new DateTime(4501, 1, 1);

        public string BusinessAddressStreet { get; set; } = string.Empty;

        public string BusinessAddressPostalCode { get; set; } = string.Empty;

        public string BusinessAddressCity { get; set; } = string.Empty;

        public string BusinessAddressCountry { get; set; } = string.Empty;

        public string HomeAddressStreet { get; set; } = string.Empty;

        public string HomeAddressPostalCode { get; set; } = string.Empty;

        public string HomeAddressCity { get; set; } = string.Empty;

        public string HomeAddressCountry { get; set; } = string.Empty;

        public string Email1Address { get; set; } = string.Empty;

        public string Email2Address { get; set; } = string.Empty;

        public string Email3Address { get; set; } = string.Empty;

        public string Email1AddressType { get; set; } = string.Empty;

        public string Email2AddressType { get; set; } = string.Empty;

        public string Email3AddressType { get; set; } = string.Empty;

        public string FullNameAndCompany { get; set; } = string.Empty;

        public UserProperties UserProperties { get; } = new UserProperties();

        public PropertyAccessor PropertyAccessor { get; } = new PropertyAccessor();

        /// <summary>Nothing to write: the contact is held from its making on.</summary>
        public void Save()
        {
        }
    }

    public class _DistListItem : COMObject
    {
        public _DistListItem(_Application application)
        {
            Application = application;
        }

        public _Application Application { get; }

        public string EntryID { get; } = Guid.NewGuid().ToString("N").ToUpperInvariant();

        public string DLName { get; set; }

        private readonly Recipients members = new Recipients();

        public int MemberCount => members.Count;

        public void AddMember(Recipient Recipient)
        {
            members.InnerList.Add(Recipient);
        }

        public void RemoveMember(Recipient Recipient)
        {
            members.InnerList.RemoveAll(m => m == Recipient || m.Address == Recipient.Address);
        }

        /// <summary>1-based, as in Outlook.</summary>
        public Recipient GetMember(int Index)
        {
            return members[Index];
        }

        /// <summary>Nothing to write: the list is held from its making on.</summary>
        public void Save()
        {
        }

        /// <summary>Takes the list out of the folders of its session.</summary>
        public void Delete()
        {
            Application.Session.GetDefaultFolder(OlDefaultFolders.olFolderContacts).Items.InnerList.Remove(this);
        }
    }

    public class DistListItem : _DistListItem
    {
        public DistListItem(_Application application) : base(application)
        {
        }
    }
}
