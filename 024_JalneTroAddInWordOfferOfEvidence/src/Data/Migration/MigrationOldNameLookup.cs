/*
 * Groups Word style names into two generations: older names with the "OfferOfEvidence." prefix and
 * newer ones with "JalneTroLAW.". Migration code can pair same-named members across the two nested
 * classes.
 */
namespace JalneTro.AddIn.Word.OfferOfEvidence.Data.Migration
{
    public static class MigrationOldNameLookup
    {
        /// <summary>
        /// Eight names, each with a same-named counterpart in FromVersion1_1_1_0.
        /// </summary>
        public static class UpTo1_1_0_4
        {
            public const string OfferOfEvidenceTableStyleName = "OfferOfEvidence.TableStyle";
            public const string OfferOfEvidenceTableCharacterStyle = "OfferOfEvidence.TableCharacterStyle";
            public const string OfferOfEvidenceBaseStyleName = "OfferOfEvidence.EvidenceBaseStyle";
            public const string OfferOfEvidenceTextStyleName = "OfferOfEvidence.EvidenceTextStyle";
            public const string OfferOfEvidencePrefixStyleName = "OfferOfEvidence.EvidencePrefixStyle";
            public const string OfferOfEvidenceSuffixStyleName = "OfferOfEvidence.EvidenceSuffixStyle";
            public const string MarginStyleName = "OfferOfEvidence.MarginStyle";
            public const string NumberingStyleName = "OfferOfEvidence.MarginNumberingStyle";
        }

        /// <summary>
        /// Repeats the eight style names with the new prefix and adds three numbering-shape names
        /// that have no older counterpart.
        /// </summary>
        public static class FromVersion1_1_1_0
        {
            public const string OfferOfEvidenceTableStyleName = "JalneTroLAW.TableStyle";
            public const string OfferOfEvidenceTableCharacterStyle = "JalneTroLAW.TableCharacterStyle";

            public const string OfferOfEvidenceBaseStyleName = "JalneTroLAW.EvidenceBaseStyle";
            public const string OfferOfEvidenceTextStyleName = "JalneTroLAW.EvidenceTextStyle";
            public const string OfferOfEvidencePrefixStyleName = "JalneTroLAW.EvidencePrefixStyle";
            public const string OfferOfEvidenceSuffixStyleName = "JalneTroLAW.EvidenceSuffixStyle";

            public const string MarginStyleName = "JalneTroLAW.MarginStyle";

            public const string NumberingStyleName = "JalneTroLAW.MarginNumberingStyle";
            public const string NumberingShapeNamePrefix = "OOEMarg_";
            /// <summary>
            /// Composite format with one placeholder; formatting it with 3 yields
            /// "OOEMargBookmark3_".
            /// </summary>
            public const string NumberingShapeBookmarkPattern = "OOEMargBookmark{0}_";
            /// <summary>
            /// Equals the pattern text before its placeholder, so every name built from the pattern
            /// begins with it.
            /// </summary>
            public const string NumberingShapeBookmarkPrefix = "OOEMargBookmark";
        }
    }
}
