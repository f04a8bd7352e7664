using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using Microsoft.Practices.Prism.Logging;
using NetOffice.OutlookApi;
using NetOffice.OutlookApi.Enums;
using JalneTro.Core.Helper;
using JalneTro.Core.Interfaces;
using JalneTro.Core.Network;

namespace AddressProvider.OutlookAddressProvider
{
	/// <summary>
	/// Implementation of <see cref="IAddressbookProvider"/> for Outlook.
	/// </summary>
	[Export]
	[Export(typeof(IAddressbookProvider))]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class OutlookAddressbookProvider : IAddressbookProvider
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="OutlookAddressbookProvider"/> class.
		/// </summary>
		[ImportingConstructor]
		public OutlookAddressbookProvider()
		{
			AllowPublicAddressBooks = true;
			Addressbooks = null;
		}

		#region Public Methods

		/// <summary>
		///     Retrieves all addressbooks and saves them in <see cref="Addressbooks" />.
		/// </summary>
		public void InitializeAddressbooks()
		{
			lock (s_syncRoot)
			{
				// Addressbooks stays null until the first complete run, so later calls return at
				// once, even from other instances, because the lock object is static. Once set,
				// the list is never rebuilt, including after a failed or partial run.
				if (Addressbooks != null) return;

				// The network state is read once before any Outlook calls, so a change in
				// connectivity during the scan is not seen here.
				bool networkIsAvailable = NetworkAdapterStatus.IsAvailable;

				Dictionary<string, IAddressbook> addressbooks = new Dictionary<string, IAddressbook>();

				Application olApplication = ApplicationHelper.OutlookApplication;
				if (olApplication != null)
				{
					try
					{
						Trace.WriteLine("OutlookAddressbookProvider.Addressbooks: Start processing of Outlook AddressLists");
						foreach (AddressList addressBook in olApplication.Session.AddressLists)
							try {
								// An address list that has a contacts folder is added through that
								// folder, keyed by the folder's EntryID, together with its
								// subfolders as writable and local. Other lists are keyed by their
								// list ID, are read-only and are added only if they have entries.
								MAPIFolder contactFolder = addressBook.GetContactsFolder();
								if (contactFolder != null)
									AddFolderAndSubfolders(addressbooks, contactFolder, true, true);
								else if (!addressbooks.ContainsKey(addressBook.ID) && ContainsItems(addressBook))
										AddAddressBook(addressbooks, addressBook, false, false);
							}
							catch (Exception ex)
							{
								Trace.TraceError("OutlookAddressbookProvider.Addressbooks: Error occurred while processing an Outlook AddressList)");
								Trace.TraceError(ex.ToString());
							}
						Trace.WriteLine("OutlookAddressbookProvider.Addressbooks: Finished processing of Outlook AddressLists");

						Trace.WriteLine("OutlookAddressbookProvider.Addressbooks: Start processing of Outlook Public Folders");
						// Public folders are scanned only when three things hold: the network was
						// available at the start, public folders are allowed, and the current user
						// is an Exchange user. Otherwise this whole block is skipped.
						if (networkIsAvailable && AllowPublicAddressBooks && olApplication.Session.CurrentUser.AddressEntry.AddressEntryUserType == OlAddressEntryUserType.olExchangeUserAddressEntry)
						{
							MAPIFolder publicFoldersRoot = olApplication.Session.GetDefaultFolder(OlDefaultFolders.olPublicFoldersAllPublicFolders);
							// The root is checked with the ShowAsOutlookAB test skipped, because
							// public folders are often hidden from the address list.
							if (ContainsItems(publicFoldersRoot, true))
								AddFolderAndSubfolders(addressbooks, publicFoldersRoot, false, false, true);

							// The direct children are checked again with their own error handling.
							// The EntryID check keeps children already added by the recursive pass
							// above from being added twice, since a Dictionary.Add with a
							// duplicate key would throw.
							foreach (MAPIFolder olPublicFolderObj in publicFoldersRoot.Folders)
							{
								try
								{
									if (!addressbooks.ContainsKey(olPublicFolderObj.EntryID) && ContainsItems(olPublicFolderObj, true))
										AddAddressBook(addressbooks, olPublicFolderObj, false, false);
								}
								catch (Exception ex)
								{
									Trace.TraceError("OutlookAddressbookProvider.Addressbooks: Error occurred while processing an Outlook Folder");
									Trace.TraceError(ex.ToString());
								}
							}
						}
						Trace.WriteLine("OutlookAddressbookProvider.Addressbooks: Finished processing of Outlook Public Folders");
					}
					catch (Exception ex)
					{
						Trace.TraceError("OutlookAddressbookProvider.Addressbooks: Error getting outlook addressbooks");
						Trace.TraceError(ex.ToString());
					}
				}
				// This assignment is reached even if Outlook is missing or every step threw, so an
				// empty collection is stored and no further attempt is made.
				Addressbooks = addressbooks.Values;
			}
		}

		#endregion Public Methods

		#region Public Properties

		/// <summary>
		/// Gets the addressbooks collected by <see cref="InitializeAddressbooks"/>.
		/// </summary>
		public IEnumerable<IAddressbook> Addressbooks { get; private set; }

		/// <summary>
		/// Gets or sets the allow public address books.
		/// </summary>
		/// <value>
		/// The allow public address books.
		/// </value>
		public bool AllowPublicAddressBooks { get; set; }

		/// <summary>
		///     Gets whether the provider is available (returns false if Outlook is not
		///     available).
		/// </summary>
		/// <value>
		///     The available.
		/// </value>
		public bool Available => ApplicationHelper.OutlookApplication != null;

		/// <summary>
		/// Gets or sets the logger.
		/// </summary>
		/// <value>
		/// The logger.
		/// </value>
		[Import]
		internal ILoggerFacade Logger { get; set; }

		#endregion Public Properties

		#region Private Methods

		/// <summary>
		/// Adds the folder and its subfolders to the given list of addressbooks.
		/// </summary>
		/// <param name="addressbooks">A list of addressbook into which the folder should be added.</param>
		/// <param name="folder">The folder, that should be added to the given list of addressbook.</param>
		/// <param name="isWritable">if set to <c>true</c> [is writable].</param>
		/// <param name="isLocal">if set to <c>true</c> [is local].</param>
		/// <param name="showAsOutlookABcanBeFalse">if set to <c>true</c> [show as outlook ABcan be false].</param>
		private void AddFolderAndSubfolders(Dictionary<string, IAddressbook> addressbooks, MAPIFolder folder, bool isWritable, bool isLocal, bool showAsOutlookABcanBeFalse = false)
		{
			// The duplicate check guards Dictionary.Add, which throws on a key that is already
			// present. A folder reached through two address lists is kept only once.
			if (!addressbooks.ContainsKey(folder.EntryID) && ContainsItems(folder, showAsOutlookABcanBeFalse))
				AddAddressBook(addressbooks, folder, isWritable, isWritable);

			// Recursion passes isWritable for both flags and leaves out the last argument.
			// Subfolders therefore get the default false, so they always need ShowAsOutlookAB and
			// must pass the contact filter.
			foreach (MAPIFolder subFolder in folder.Folders)
				AddFolderAndSubfolders(addressbooks, subFolder, isWritable, isWritable);
		}

		/// <summary>
		/// Checks the given folder for having the right format (specifically the <c>DefaultItemType</c>
		/// and whether it contains contacts) and creates an instance of <see cref="Addressbook"/> for the
		/// given folder, which is added to the given list of addressbooks.
		/// </summary>
		/// <param name="addressbooks">A list of addressbooks to which the new addressbook should be added.</param>
		/// <param name="folder">The folder for which a new addressbook should be created, in
		/// order to be added to the given list of addressbooks.</param>
		/// <param name="isWritable">if set to <c>true</c> [is writable].</param>
		/// <param name="isLocal">if set to <c>true</c> [is local].</param>
		private void AddAddressBook(Dictionary<string, IAddressbook> addressbooks, MAPIFolder folder, bool isWritable, bool isLocal)
		{
			if (folder == null)
				return;

			// Only folders whose default item type is contact become address books. Folders of any
			// other type are skipped without a message.
			if (folder.DefaultItemType == OlItemType.olContactItem)
				addressbooks.Add(folder.EntryID, new Addressbook(folder.EntryID, folder.StoreID, folder.Name, isWritable, isLocal, this.Logger));
		}

		/// <summary>
		/// Creates an instance of <see cref="Addressbook"/> for the
		/// given address list and adds it to the given list of addressbooks.
		/// </summary>
		/// <param name="addressbooks">A list of addressbooks to which the new addressbook should be added.</param>
		/// <param name="addressList">The address list for which a new addressbook should be created, in
		/// order to be added to the given list of addressbooks.</param>
		/// <param name="isWritable">if set to <c>true</c> [is writable].</param>
		/// <param name="isLocal">if set to <c>true</c> [is local].</param>
		private void AddAddressBook(Dictionary<string, IAddressbook> addressbooks, AddressList addressList, bool isWritable, bool isLocal)
		{
			if (addressList == null)
				return;
			addressbooks.Add(addressList.ID, new Addressbook(addressList, Logger));
		}

		/// <summary>
		/// Checks whether the given folder contains any contacts and whether the folder is "a contact folder".
		/// </summary>
		/// <param name="folder">The folder that should be checked.</param>
		/// <param name="showAsOutlookABcanBeFalse">if set to <c>true</c> [show as outlook ABcan be false].</param>
		/// <returns><c>true</c> if the folder contains a contact and is a contacts folder; otherwise, <c>false</c>.</returns>
		private bool ContainsItems(MAPIFolder folder, bool showAsOutlookABcanBeFalse = false)
		{
			// When the flag is false, a folder not shown as an Outlook address book is rejected
			// before any items are counted.
			if (!showAsOutlookABcanBeFalse && !folder.ShowAsOutlookAB) // ShowAsOutlookAB defines whether a folder should be displayed within the address list, i.e. public folders are often not displayed
				return false;

			if (folder == null)
			{
				Trace.WriteLine("OutlookAddressbookProvider.Addressbooks: Folder was null.");
				return false;
			}

			const string filter = "@SQL=\"urn:schemas:contacts\" LIKE '%'";
			// With the flag true, any folder with at least one item passes. With it false, at
			// least one item must also match the contacts filter. For example, a folder with 5
			// mail items and 0 contacts passes only when the flag is true.
			bool containsContacts = folder.Items.Count > 0; // Shows also "normal" folders, which contain just normal items
			bool containsContactsInFilter = true;
			if (!showAsOutlookABcanBeFalse)
				containsContactsInFilter = folder.Items.Restrict(filter).Count > 0; // Shows also "normal" folders, that don't contain contacts
			Trace.WriteLine($"OutlookAddressbookProvider.Addressbooks: Folder '{folder.Name}' contains items: {containsContacts}; items get caught by filter: {containsContactsInFilter}");
			return containsContacts && containsContactsInFilter;
		}

		/// <summary>
		/// Checks whether the given <see cref="AddressList"/> contains any entries.
		/// </summary>
		/// <param name="addressList">The AddressList that should be checked.</param>
		/// <returns><c>true</c> if the address list contains entries; otherwise, <c>false</c>.</returns>
		private bool ContainsItems(AddressList addressList)
		{
			// Counting every entry can be slow for large server lists, but only a count greater
			// than zero is used.
			int numberOfEntries = addressList.AddressEntries.Count;
			Trace.WriteLine($"OutlookAddressbookProvider.Addressbooks: AddressList '{addressList.Name}' contains {numberOfEntries} items");
			return numberOfEntries > 0;
		}
		#endregion

		/// <summary>
		/// The lock is static, so all provider instances, which are NonShared, serialize their
		/// initialization against one another.
		/// </summary>
		private static object s_syncRoot = new object();
	}
}
