/*
 * Groups entries that share a key. All entries live in an item-observing collection, and a
 * separate visible collection starts out with the same entries. The group counts as deleted only
 * when every entry is deleted. The delete command toggles that state across the whole group, and
 * entry Deleted changes are passed on so bindings to the group's Deleted value refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JalneTro.Shared;
using JalneTro.UI.Components.Infrastructure;

namespace JalneTro.UI.Components.GlobalProviderViewer
{
	public class GroupViewModel : ChangeViewModel
	{
		public GroupViewModel(string key, IEnumerable<EntryViewModel> entries)
		{
			Key = key;
			// ReSharper disable once RedundantTypeArgumentsOfMethod
			EntriesAll = TrackCollection<ItemObservableCollection<EntryViewModel>>(new ItemObservableCollection<EntryViewModel>(entries));
			EntriesAll.ItemPropertyChanged += Entries_ItemPropertyChanged;
			EntriesVisible = new ObservableCollection<EntryViewModel>(EntriesAll);
			DeleteCommand = new DelegateCommand(DeleteCommand_Execute);
		}

		private void DeleteCommand_Execute()
		{
			// If any entry is deleted, all entries are restored; otherwise all are deleted. For
			// example, with 1 of 3 entries deleted, toggledState is false and all three become
			// undeleted.
			bool anyEntryIsDeleted = EntriesAll.Any(e => e.Deleted);
			bool toggledState = !anyEntryIsDeleted;

			foreach (var entry in EntriesAll)
			{
				entry.Deleted = toggledState;
			}
		}

		private void Entries_ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// nameof(Deleted) gives the group's own property name, which is the same text as the
			// entry property being watched.
			if (e.PropertyName == nameof(Deleted))
			{
				RaisePropertyChanged(nameof(Deleted));
			}
		}

		private string _key;

		public string Key
		{
			get { return _key; }
			set { RaisePropertyChanged(ref _key, value); }
		}

		public ItemObservableCollection<EntryViewModel> EntriesAll { get; }

		public ObservableCollection<EntryViewModel> EntriesVisible { get; }

		/// <summary>
		/// An empty group reports true, because All over no items is true.
		/// </summary>
		public bool Deleted => EntriesAll.All(e => e.Deleted);
		public DelegateCommand DeleteCommand { get; }

		public DateTime NewestModifiedOnDate
		{
			get
			{
				// With no entries, Max throws InvalidOperationException, since DateTime is a
				// non-nullable value type.
				return EntriesAll.Select(entry => entry.NewestModifiedOnDate).Max();
			}
		}

		public override string ToString()
		{
			return Key;
		}
	}
}
