using System;
using System.Collections.Generic;

namespace JalneTro.Shared.Contact
{
    [Serializable]
    public class ContactConflict
    {
        public ContactConflict()
            : this(new ContactItem())
        {
        }

        public ContactConflict(ContactItem contact)
        {
            Contact = contact;
            // Both Proposal and Resolution start at None, and SelectedItem starts unset, until a
            // choice is made.
            Proposal = ConflictResolutionEnum.None;
            Resolution = ConflictResolutionEnum.None;
            Items = new List<ContactItem>();
            SelectedItem = null;
        }

        /// <summary>
        /// The contact which has conflicts
        /// </summary>
        public ContactItem Contact { get; set; }

        /// <summary>
        /// The current proposal to solve the contact conflict
        /// </summary>
        public ConflictResolutionEnum Proposal { get; set; }

        /// <summary>
        /// The resolution you choose
        /// </summary>
        public ConflictResolutionEnum Resolution { get; set; }

        /// <summary>
        /// The solution items you could choose
        /// </summary>
        public IList<ContactItem> Items { get; set; }

        /// <summary>
        /// The selected solution
        /// </summary>
        public ContactItem SelectedItem { get; set; }
    }
}
