/*
 * Read-only record of who created and last modified snippet data in one language, with short
 * display strings for both.
 */
using System;

namespace JalneTro.AddIn.Shared.Snippets.ViewModel
{
	public class SnippetDataChangeInformationViewModel
	{
		public SnippetDataChangeInformationViewModel(string createdBy, DateTime createdOn, string modifiedBy, DateTime modifiedOn, string language)
		{
			CreatedBy = createdBy;
			CreatedOn = createdOn;
			ModifiedBy = modifiedBy;
			ModifiedOn = modifiedOn;
			Language = language;
		}

		public string CreatedBy { get; }
		public DateTime CreatedOn { get; }
		public string ModifiedBy { get; }
		public DateTime ModifiedOn { get; }
		public string Language { get; }


		public string ModificationInfo
		{
			get
			{
				// The "d" format gives the short date pattern of the current culture, followed by
				// " - " and the user name.
				return $"{ModifiedOn:d} - {ModifiedBy}";
			}
		}

		public string CreationInfo
		{
			get
			{
				return $"{CreatedOn:d} - {CreatedBy}";
			}
		}
	}
}
