// Stand-in for NetOffice OutlookApi.dll: folders and the items they hold (mail, contacts, distribution lists),
// recipients, user properties and MAPI properties. Everything keeps what is set; sending needs Outlook and does
// nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using NetOffice.OutlookApi.Enums;

namespace NetOffice.OutlookApi
{
    public class MAPIFolder : COMObject
    {
        private readonly _NameSpace session;

        public MAPIFolder(_NameSpace session)
        {
            this.session = session;
        }

        public string Name { get; set; }

        public string EntryID { get; } = Guid.NewGuid().ToString("N").ToUpperInvariant();

        public string StoreID { get; set; } = string.Empty;

        public OlItemType DefaultItemType { get; set; }

        public bool ShowAsOutlookAB { get; set; }

        public Folders Folders { get; } = new Folders();

        public _Items Items { get; } = new _Items();

        /// <summary>Leaves the session's folders.</summary>
        public void Delete()
        {
            session.Remove(this);
        }

        internal T Hold<T>(T item) where T : COMObject
        {
            Items.InnerList.Add(item);
            return item;
        }
    }

    public class Folders : StandInCollection<MAPIFolder>
    {
    }

    public class _Items : StandInCollection<object>
    {
        /// <summary>The contacts that match the filter (see <see cref="ItemFilter"/>).</summary>
        public _Items Restrict(string Filter)
        {
            var filter = new ItemFilter(Filter);
            var items = new _Items();
            items.InnerList.AddRange(InnerList.OfType<_ContactItem>().Where(filter.Matches));
            return items;
        }

        /// <summary>1-based, as in Outlook.</summary>
        public void Remove(int Index)
        {
            InnerList.RemoveAt(Index - 1);
        }
    }

    public class PropertyAccessor : COMObject
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        /// <summary>A property that was never set is missing, as in Outlook.</summary>
        public object GetProperty(string SchemaName)
        {
            if (!properties.TryGetValue(SchemaName, out var value))
            {
                throw new System.Runtime.InteropServices.COMException("The property \"" + SchemaName + "\" is unknown or cannot be found.");
            }

            return value;
        }

        public void SetProperty(string SchemaName, object Value)
        {
            properties[SchemaName] = Value;
        }

        public void DeleteProperty(string SchemaName)
        {
            properties.Remove(SchemaName);
        }

        /// <summary>A binary property (byte[]) as hex, as Outlook writes entry ids.</summary>
        public string BinaryToString(object Value)
        {
            return BitConverter.ToString((byte[])Value).Replace("-", string.Empty);
        }
    }

    public class UserProperties : StandInCollection<UserProperty>
    {
        public UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields = null, object DisplayFormat = null)
        {
            var property = new UserProperty { Name = Name };
            InnerList.Add(property);
            return property;
        }

        public UserProperty Find(string Name, object Custom = null)
        {
            return InnerList.FirstOrDefault(p => p.Name == Name);
        }

        protected override bool Matches(UserProperty item, object key) => item.Name == key as string;
    }

    public class UserProperty : COMObject
    {
        public string Name { get; set; }

        public object Value { get; set; }
    }

    public class Recipients : StandInCollection<Recipient>
    {
        /// <summary>1-based, as in Outlook.</summary>
        public void Remove(int Index)
        {
            InnerList.RemoveAt(Index - 1);
        }

        /// <summary>No address book to check names against: every recipient counts as resolved.</summary>
        public bool ResolveAll()
        {
            InnerList.ForEach(r => r.Resolved = true);
            return true;
        }
    }

    public class Recipient : COMObject
    {
        public string Name { get; set; }

        public string Address { get; set; }

        /// <summary>An OlMailRecipientType value.</summary>
        public int Type { get; set; } = (int)OlMailRecipientType.olTo;

        public bool Resolved { get; set; }

        public AddressEntry AddressEntry { get; set; }

        public PropertyAccessor PropertyAccessor { get; } = new PropertyAccessor();

        /// <summary>The session that made the recipient, whose contacts its address entry finds.</summary>
        internal _NameSpace Session { get; set; }

        /// <summary>No address book to check the name against: the recipient counts as resolved, as an SMTP address.</summary>
        public bool Resolve()
        {
            Resolved = true;
            AddressEntry = AddressEntry ?? new AddressEntry { ID = Address, Name = Name, Address = Address, Type = "SMTP", Session = Session };
            return true;
        }
    }

    public class Attachments : StandInCollection<Attachment>
    {
        public Attachment Add(object Source, object Type = null, object Position = null, object DisplayName = null)
        {
            var attachment = new Attachment { Source = Source };
            InnerList.Add(attachment);
            return attachment;
        }
    }

    public class Attachment : COMObject
    {
        /// <summary>What was attached (a file path).</summary>
        internal object Source { get; set; }
    }

    public class Accounts : StandInCollection<Account>
    {
    }

    /// <summary>The account a mail is sent from.</summary>
    public class Account : COMObject
    {
        public string DisplayName { get; set; }

        public string SmtpAddress { get; set; }
    }
}
