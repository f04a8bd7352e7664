/*
 * Supplies the add-in's localized ribbon strings and images to a lookup base class. It points the
 * generated Resource class at a requested culture and builds two dictionaries, one of strings and
 * one of images. OfferOfEvidenceAddIn creates an instance and passes it to its base constructor.
 * Each key is the nameof of the Resource property it reads, so a lookup by that property name
 * returns that property's value.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using JalneTro.Shared.Helper;

namespace JalneTro.AddIn.Word.OfferOfEvidence
{
	internal class ResourceByStringLookup : ResourceByStringLookupBase
	{
		/// <summary>
		/// Setting Resource.Culture makes later reads of Resource properties resolve for this
		/// culture instead of the thread's current UI culture.
		/// </summary>
		protected override void SetResourcesCulture(CultureInfo culture)
		{
			Resource.Culture = culture;
		}

		/// <summary>
		/// Values are read from Resource once, when this method runs, so they carry whatever
		/// culture Resource had at that moment. A later culture change reaches the dictionaries
		/// only if they are built again.
		/// </summary>
		protected override void CreateDictionaries()
		{
			// nameof ties each key to its property name at compile time, so renaming a Resource
			// property also renames its key, and anything that looks the entry up by the old
			// string stops finding it. A duplicate key would make this collection initializer
			// throw ArgumentException. Not every entry is a label: the two URL entries are kept in
			// this same string dictionary.
			StringDictionary = new Dictionary<string, string>()
			{
				{ nameof(Resource.groupOfferOfEvidenceJalneTroAdHomeLabel), Resource.groupOfferOfEvidenceJalneTroAdHomeLabel},
				{ nameof(Resource.HighlightAllEvidenceLabel), Resource.HighlightAllEvidenceLabel},
				{ nameof(Resource.JumpToLastEvidenceLabel), Resource.JumpToLastEvidenceLabel},
				{ nameof(Resource.JumpToNextEvidenceLabel), Resource.JumpToNextEvidenceLabel},
				{ nameof(Resource.NumberParagraphOfferOfEvidenceLabel), Resource.NumberParagraphOfferOfEvidenceLabel},
				{ nameof(Resource.OfferOfEvidenceHomeLabel), Resource.OfferOfEvidenceHomeLabel},
				{ nameof(Resource.OfferOfEvidenceJalneTroAdLabel), Resource.OfferOfEvidenceJalneTroAdLabel},
				{ nameof(Resource.OfferOfEvidenceSearchAndFindLabel), Resource.OfferOfEvidenceSearchAndFindLabel},
				{ nameof(Resource.OpenOfferOfEvidenceLabel), Resource.OpenOfferOfEvidenceLabel},
				{ nameof(Resource.SyncOfferOfEvidenceLabel), Resource.SyncOfferOfEvidenceLabel},
				{ nameof(Resource.TabOfferOfEvidenceLabel), Resource.TabOfferOfEvidenceLabel},
				{ nameof(Resource.JalneTroAdUrl), Resource.JalneTroAdUrl },
				{ nameof(Resource.ParagraphFormattingSettingsLabel), Resource.ParagraphFormattingSettingsLabel },
				{ nameof(Resource.InsertCrossReferenceToParagraphNumber), Resource.InsertCrossReferenceToParagraphNumber},
				{ nameof(Resource.CrossReferenceToParagraphNumberLabel), Resource.CrossReferenceToParagraphNumberLabel},
				{ nameof(Resource.HelpLabel), Resource.HelpLabel},
				{ nameof(Resource.HelpLandingUrl), Resource.HelpLandingUrl},
				{ nameof(Resource.LawyerPaneTitle), Resource.LawyerPaneTitle},
				{ nameof(Resource.CompleteSyncOfferOfEvidenceLabel), Resource.CompleteSyncOfferOfEvidenceLabel},
				{ nameof(Resource.OfferOfEvidenceMarginsLabel), Resource.OfferOfEvidenceMarginsLabel},
				{ nameof(Resource.UpdateParagraphNumbersLabel), Resource.UpdateParagraphNumbersLabel},
				{ nameof(Resource.UpdatePositionsLabel), Resource.UpdatePositionsLabel},
				{ nameof(Resource.UpdateReferencesLabel), Resource.UpdateReferencesLabel},
			};

			// Images are kept in a separate dictionary keyed the same way by nameof, so a name
			// present in both dictionaries would not clash.
			ImageDictionary = new Dictionary<string, Image>()
			{
				{ nameof(Resource.CompleteSyncOfferOfEvidenceImage), Resource.CompleteSyncOfferOfEvidenceImage},
				{ nameof(Resource.CrossReferenceToParagraphNumberImage), Resource.CrossReferenceToParagraphNumberImage},
				{ nameof(Resource.FileSystemSourceIcon), Resource.FileSystemSourceIcon},
				{ nameof(Resource.HighlightAllEvidenceImage), Resource.HighlightAllEvidenceImage},
				{ nameof(Resource.JumpToLastEvidenceImage), Resource.JumpToLastEvidenceImage},
				{ nameof(Resource.JumpToNextEvidenceImage), Resource.JumpToNextEvidenceImage},
				{ nameof(Resource.NumberParagraphOfferOfEvidenceImage), Resource.NumberParagraphOfferOfEvidenceImage},
				{ nameof(Resource.OfferOfEvidenceJalneTroAdImage), Resource.OfferOfEvidenceJalneTroAdImage},
				{ nameof(Resource.OpenOfferOfEvidenceImage), Resource.OpenOfferOfEvidenceImage},
				{ nameof(Resource.Plato), Resource.Plato},
				{ nameof(Resource.RemoveHighlightingImage), Resource.RemoveHighlightingImage},
				{ nameof(Resource.SyncOfferOfEvidenceImage), Resource.SyncOfferOfEvidenceImage},
				{ nameof(Resource.UpdateParagraphNumbersImage), Resource.UpdateParagraphNumbersImage},
				{ nameof(Resource.UpdatePositionsImage), Resource.UpdatePositionsImage},
				{ nameof(Resource.UpdateReferencesImage), Resource.UpdateReferencesImage},
			};
		}
	}
}
