/*
 * Holds one global configuration value. It adds a local search term that sits outside tracking,
 * and it can make a new, unsaved copy of itself under another name.
 */
using System;

namespace JalneTro.UI.Components.GlobalProviderViewer
{
	public class GlobalConfigurationViewModel : ValueEntryViewModel
	{
		public GlobalConfigurationViewModel(Guid? oldId, ulong rowVersion) : base(oldId, rowVersion)
		{
			// LocalSearchTerm is passed to Untrack here, so changes to it are kept apart from the
			// entry's tracked properties.
			Untrack(nameof(LocalSearchTerm));
		}

		private string _localSearchTerm;

		public string LocalSearchTerm
		{
			get { return _localSearchTerm; }
			set { RaisePropertyChanged(ref _localSearchTerm, value); }
		}

		public override EntryViewModel CreateDuplicate(string nameOfDuplicate)
		{
			string localKey = GlobalConfigurationController.GetLocalKey(nameOfDuplicate);
			// The copy gets no old id, row version 0, empty audit fields and IsNew set. Only Value
			// is carried over, and Key and LocalKey come from the new name.
			return new GlobalConfigurationViewModel(null, 0)
			{
				Key = nameOfDuplicate,
				LocalKey = localKey,
				Value = Value,
				ModifiedBy = null,
				ModifiedOnUtc = null,
				CreatedBy = null,
				CreatedOnUtc = null,
				IsNew = true
			};
		}
	}
}
