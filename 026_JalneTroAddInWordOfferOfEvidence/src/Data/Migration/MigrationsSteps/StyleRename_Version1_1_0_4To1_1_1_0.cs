using NetOffice.WordApi;
using JalneTro.AddIn.Word.OfferOfEvidence.Data.Migration;
using JalneTro.Core.Diagnostics;
using System;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Data.Migration.MigrationsSteps
{
    public class StyleRename_Version1_1_0_4To1_1_1_0 : MigrationStep
    {
        public StyleRename_Version1_1_0_4To1_1_1_0() : base(new Version(1, 1, 0, 4), new Version(1, 1, 1, 0))
        {
        }

        /// <summary>
        /// Works only on the document's styles. The container's data is left untouched.
        /// </summary>
        public override void Transform(JalneTro.Shared.Document.DataContainer container, object wordDoc)
        {
            var doc = wordDoc as Document;

            // Old style names had wrong name: The template name was used as prefix, but
            // templates can be renamed by the users! Change name to JalneTroLAW prefix:
            RenameStyle(doc, "OfferOfEvidence.TableStyle", "JalneTroLAW.TableStyle");
            RenameStyle(doc, "OfferOfEvidence.TableCharacterStyle", "JalneTroLAW.TableCharacterStyle");
            RenameStyle(doc, "OfferOfEvidence.EvidenceBaseStyle", "JalneTroLAW.EvidenceBaseStyle");
            RenameStyle(doc, "OfferOfEvidence.EvidenceTextStyle", "JalneTroLAW.EvidenceTextStyle");
            RenameStyle(doc, "OfferOfEvidence.EvidencePrefixStyle", "JalneTroLAW.EvidencePrefixStyle");
            RenameStyle(doc, "OfferOfEvidence.EvidenceSuffixStyle", "JalneTroLAW.EvidenceSuffixStyle");
            RenameStyle(doc, "OfferOfEvidence.MarginStyle", "JalneTroLAW.MarginStyle");
            RenameStyle(doc, "OfferOfEvidence.MarginNumberingStyle", "JalneTroLAW.MarginNumberingStyle");
        }

        private void RenameStyle(Document doc, string oldName, string newName)
        {
            try
            {
                // Setting NameLocal renames the style in place. Looking up a missing name throws,
                // and that is caught below.
                doc.Styles[oldName].NameLocal = newName;
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so the caller's migration carries on with
                // the next rename.
                SingletonProvider.Logger.Warn(
                    $"Could not rename style {oldName} to {newName}. " +
                    $"This may happen if the style is not present or not yet configured. Some styles are likely to get overriden!\n\nDetails:\n" + 
                    ExceptionDumper.GetExceptionString(ex));
            }
        }
    }
}
