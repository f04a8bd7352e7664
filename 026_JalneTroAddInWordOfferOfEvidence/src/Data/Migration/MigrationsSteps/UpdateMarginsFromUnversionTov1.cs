using NetOffice.OfficeApi.Enums;
using NetOffice.WordApi;
using JalneTro.AddIn.Word.OfferOfEvidence.Business;
using JalneTro.AddIn.Word.OfferOfEvidence.Data.Migration;
using JalneTro.AddIn.Word.OfferOfEvidence.Data.Migration.MigrationsSteps;
using JalneTro.Core.Helper;
using JalneTro.Core.WaitDialog;
using System;
using System.Collections.Generic;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Data.Migration.MigrationsSteps
{

    /// <summary>
    /// Migrationsschritt, mit dem Dokumenten, welche nach der Einführung des Update-Mechanismuses im
    /// OOE das Versionskennzeichen verlohren haben, auf einen definierten Wert zurückgesetzt werden.
    /// ausgelöst wird. 
    /// </summary>
    class UpdateMarginsFromUnversionTov1 : OutOfOrderMigrationStep
    {
        /// <summary>
        /// Runs only when the document has no margin version property. It renames each margin
        /// shape's bookmarks to one new unique name, then repoints REF fields at the new names.
        /// </summary>
        public override void Transform(JalneTro.Shared.Document.DataContainer container, object doc)
        {
            var document = (Document)doc;
            var numberingShapeConversionPerformed = false;

            if (CheckIfUpdateIsNecessary(document))
            {
                WaitDialogController.SetMessage("Marginalien werden auf die neuste Version gebracht.", true);

                var shapeBookmarkMap = new Dictionary<string, string>();
                // Saved is kept here so that opening a document that needs no conversion does not
                // mark it as changed.
                var documentState = document.Saved;

                using ( var shapesCollection = document.Shapes)
                {
                    // Word collections are 1-based, so the loop runs from 1 through Count
                    // inclusive.
                    for (int i = 1; i <= shapesCollection.Count; i++)
                    {
                        try
                        {
                            using (var shape = shapesCollection[i])
                            {
                                // The original implementation checked only 'Name' because AlternativeText was not yet used then.
                                if (shape.Name.StartsWith(numberingShapeNamePrefix) || shape.AlternativeText.StartsWith(numberingShapeNamePrefix))
                                {
                                    numberingShapeConversionPerformed = true;

                                    // Generate a new unique bookmark name. Since version 1.5.4 a client identifier GUID is appended to that name
                                    // in order to resolve multiclient editing issues.
                                    var newBookmarkName = numberingShapeBookmarkPrefix + CompressGUID(Guid.NewGuid());
                                    using (var bookmarks = shape.TextFrame.TextRange.Bookmarks)
                                    {
                                        var foundBookmarks = new List<Bookmark>();

                                        foreach (Bookmark bookmark in bookmarks)
                                        {
                                            // Add throws on a duplicate old name. The catch below
                                            // then skips the rest of this shape, and its bookmarks
                                            // are neither deleted nor replaced.
                                            shapeBookmarkMap.Add(bookmark.Name, newBookmarkName);
                                            foundBookmarks.Add(bookmark);
                                        }
                                        // delete found bookmarks as they were not deleted in a older version
                                        foundBookmarks.ForEach(b => b.Delete());     

                                        // now, add the new unique name to the textframe of the current shape.
                                        bookmarks.Add(newBookmarkName);
                                    }
                                }
                            }
                        }
                        catch {
                            // It is expected that the loop will throw exceptions when accessing any special shape which is not of type OOEMarg_<any> as they might not
                            // provide type information.
                        }

                        // Update the status UI only each 20 iterations to prevent screen flickering.
                        if (i % 20 == 0)
                            WaitDialogController.SetMessage("Marginalien werden auf die neuste Version gebracht.", true);
                    }
                }

                // since version 1.5.4 we update all REF fields to point to the newly created unqiue bookmarks as well.
                if (numberingShapeConversionPerformed)
                {
                    using (var fields = document.Fields)
                    {
                        for (int i = 1; i <= fields.Count; i++)
                        {
                            using (var field = fields[i])
                            {
                                var fieldCode = field.Code;
                                var fieldText = fieldCode.Text;
                                if (fieldText.StartsWith(" REF " + numberingShapeBookmarkPrefix))
                                {
                                    // Takes the text after " REF " and drops the last four
                                    // characters. Example: " REF OOEMargBookmarkX \h " becomes
                                    // "OOEMargBookmarkX". Field codes with a different suffix
                                    // length give a wrong key and are left unchanged.
                                    var oldReferencedBookmark = fieldText.Substring(5, fieldText.Length - 5 - 4); // 5 = REF at the beginning, -4 whiespaces at the end
                                    if (shapeBookmarkMap.ContainsKey(oldReferencedBookmark))
                                    {
                                        fieldCode.Text = " REF " + shapeBookmarkMap[oldReferencedBookmark];
                                    }
                                }
                            }

                            // Update the status UI only each 20 iterations to prevent screen flickering.
                            if (i % 20 == 0)
                                WaitDialogController.SetMessage("Marginalien werden auf die neuste Version gebracht.", true);
                        }
                    }

                    // The version property is written only after a conversion. A document without
                    // margin shapes therefore stays unversioned and is checked again next time.
                    SetVersion(document, new Version(1, 0, 0, 0));

                }
                else
                {
                    // If we opened a document which did not require any changes, we need to reset the document state when this method is called
                    // at the moment the document is openend.
                    if (documentState)
                        document.Saved = true;
                }
            }
        }

        /// <summary>
        /// Overwrites the property if it exists; if reading it throws, the property is added as a
        /// string instead.
        /// </summary>
        private void SetVersion(Document document, System.Version version)
        {
            var props = (NetOffice.OfficeApi.DocumentProperties)document.CustomDocumentProperties;
            try
            {
                props[numberingShapeVersionDocProperty].Value = version.ToString();
            }
            catch
            {
                props.Add(numberingShapeVersionDocProperty, false, MsoDocProperties.msoPropertyTypeString, version.ToString());
            }
        }

        /// <summary>
        /// True only when reading the version property throws, that is, when it is absent. Its
        /// value is never compared.
        /// </summary>
        private bool CheckIfUpdateIsNecessary(Document document)
        {
            if (document == null)
                return false;

            var props = (NetOffice.OfficeApi.DocumentProperties)document.CustomDocumentProperties;
            bool mustUpdate = false;
            try
            {
                var result = props[numberingShapeVersionDocProperty].Value;
            }
            catch
            {
                mustUpdate = true;
            }

            return mustUpdate;
        }

        const string numberingShapeNamePrefix = "OOEMarg_";
        const string numberingShapeBookmarkPattern = "OOEMargBookmark{0}_";
        const string numberingShapeBookmarkPrefix = "OOEMargBookmark";
        const string numberingShapeVersionDocProperty = "OOEMarginVersion";

        /// <summary>
        /// Example: a GUID of 32 hex digits and 4 dashes becomes a 32-character bookmark suffix.
        /// </summary>
        protected string CompressGUID(Guid guid)
        {
            // removes the dashes which have a special meaning in word for formula fields (use shape name instead of an AutoText-Object)
            return guid.ToString().Replace("-", "");
        }

    }
}
