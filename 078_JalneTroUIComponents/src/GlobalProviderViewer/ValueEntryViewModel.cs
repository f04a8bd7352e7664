/*
 * Base for entries that carry a single string value plus audit data: who created and last modified
 * the entry, and when. The times are stored in UTC and exposed in local time. The old id and row
 * version are fixed at construction. It supplies the newest-modified date and the lowercased user
 * and value lists that the base entry type exposes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalneTro.UI.Components.GlobalProviderViewer
{
	public abstract class ValueEntryViewModel : EntryViewModel
	{
		public ValueEntryViewModel(Guid? oldId, ulong rowVersion)
		{
			OldId = oldId;
			RowVersion = rowVersion;
		}

		private DateTime? _modifiedOn;

		public DateTime? ModifiedOnUtc
		{
			get { return _modifiedOn; }
			set
			{
				RaisePropertyChanged(ref _modifiedOn, value);
				// ModifiedOn is computed from ModifiedOnUtc, so its change has to be announced by
				// hand here.
				RaisePropertyChanged(nameof(ModifiedOn));
			}
		}

		private string _modifiedBy;

		public string ModifiedBy
		{
			get { return _modifiedBy; }
			set { RaisePropertyChanged(ref _modifiedBy, value); }
		}

		private DateTime? _createdOn;

		public DateTime? CreatedOnUtc
		{
			get { return _createdOn; }
			set
			{
				RaisePropertyChanged(ref _createdOn, value);
				// CreatedOn is derived from CreatedOnUtc, so it is raised alongside it.
				RaisePropertyChanged(nameof(CreatedOn));
			}
		}

		private string _createdBy;

		public string CreatedBy
		{
			get { return _createdBy; }
			set { RaisePropertyChanged(ref _createdBy, value); }
		}

		private string _value;

		public string Value
		{
			get { return _value; }
			set { RaisePropertyChanged(ref _value, value); }
		}

		public DateTime? ModifiedOn => ModifiedOnUtc?.ToLocalTime();

		public DateTime? CreatedOn => CreatedOnUtc?.ToLocalTime();

		public Guid? OldId { get; }

		public ulong RowVersion { get; }

		public bool IsNew { get; set; }

		/// <summary>
		/// An entry never modified yields DateTime.MinValue, so any real date beats it in a group's
		/// Max.
		/// </summary>
		public override DateTime NewestModifiedOnDate => ModifiedOn ?? DateTime.MinValue;

		/// <summary>
		/// Blank names are dropped and the rest are lowercased with the invariant culture. If the
		/// creator and the modifier are the same user, the name appears twice.
		/// </summary>
		public override IEnumerable<string> AllCreatedAndModifiedByUsersLower =>
			new[]
				{
					CreatedBy,
					ModifiedBy
				}
				.Where(x => !string.IsNullOrWhiteSpace(x))
				.Select(x => x.ToLowerInvariant());

		/// <summary>
		/// Lowercasing happens before the blank check, so a null or whitespace value yields an
		/// empty sequence.
		/// </summary>
		public override IEnumerable<string> AllValuesLower =>
			new[]
				{
					Value?.ToLowerInvariant()
				}
				.Where(x => !string.IsNullOrWhiteSpace(x));

		public override string ToString()
		{
			return Key;
		}
	}
}
