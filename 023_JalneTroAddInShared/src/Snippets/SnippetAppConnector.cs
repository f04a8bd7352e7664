/*
 * Connects snippet content to the active Word document through the shared AppConnector.
 * PostProcess and Insert decode raw bytes with the named encoding and switch on the snippet type.
 * Text is assigned directly, RTF and images are pasted through the clipboard, and OpenXml goes
 * through InsertXML; the private PostProcess then updates fields and leaves the cursor after the
 * new content. Any range inside a content control is rejected. For OpenXml, UpdateBoundImages
 * renames bound ooImg_ drawings and merges their image definitions into the document's custom
 * part, while AddImagePart attaches the document's image part to copied flat OPC. GetEditScope
 * groups edits into one undo entry and suspends screen updating until the returned scope is
 * disposed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using System.Xml.XPath;
using NetOffice.WordApi;
using NetOffice.WordApi.Enums;
using JalneTro.AddIn.Shared.Binding;
using JalneTro.AddIn.Shared.Helper;
using JalneTro.Core.Helper;
using JalneTro.Core.JalneTroService;
using JalneTro.DocumentEngine.Helpers;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.Shared.Document;
using JalneTro.Shared.Helper;
using JalneTro.Shared.Utilities;

namespace JalneTro.AddIn.Shared.Snippets {
    public class SnippetAppConnector : ISnippetAppConnector {
        /// <summary>
        /// XPath that finds the JalneTroImageDefinitionPart element below any pkg:part of a flat
        /// OPC document; its prefixes resolve only with the manager from
        /// XmlHelper.CreateNamespaceManager.
        /// </summary>
        private const string PackageParts = "//pkg:part//imgPart:JalneTroImageDefinitionPart";
        private const string DocProperties = "//wp:docPr[@name = 'ooImg_{0}']";

        private readonly AppConnector _appConnector;

        public bool IsDesignMode => _appConnector.GetDesignMode();

        public SnippetAppConnector(AppConnector appConnector) {
            _appConnector = appConnector;
        }

        /// <summary>
        /// Inserts each entry at the current range in list order, but only if the range lies
        /// outside a content control (checked without a message) and its text is exactly
        /// SnippetMarker. Unknown types are skipped silently here, whereas Insert throws for them.
        /// </summary>
        public void PostProcess(List<(SnippetData SnippetData, byte[] Data)> snippetDataList) {
            Range range = _appConnector.GetRange();

            if (!ValidateRange(range, false)) {
                return;
            }

            // Any other text in the range ends the call with nothing inserted.
            if (range.Text != SnippetMarker()) {
                return;
            }

            // Read once before the loop, so the same plain-text decision applies to every entry.
            var plainText = _appConnector.IsPlainTextContentRequired();
            foreach ((SnippetData snippetData, byte[] rawData) in snippetDataList) {
                switch (snippetData.Type) {
                case "Image":
                    // An image cannot go into plain-text-only content, so the entry is skipped
                    // with a message box, though PostProcess(range) below still runs for it.
                    if (plainText == false) {
                        InsertImage(range, rawData);
                    } else {
                        MessageBox.Show(Resource.SnippetPasteErrorPlainTextRequired, Resource.ErrorTitle, MessageBoxButton.OK,
                            MessageBoxImage.Hand);
                    }
                    break;
                case "Text":
                    var text = GetText(snippetData.BlobEncoding, rawData);
                    InsertText(range, text);
                    break;
                case "RichText":
                    var rtf = GetText(snippetData.BlobEncoding, rawData);

                    // RTF is reduced to its plain characters when only plain text is allowed, so
                    // the formatting is lost but the words are kept.
                    if (plainText) {
                        var rtfAsText = GetRtfAsText(rtf);
                        InsertText(range, rtfAsText);
                    } else {
                        InsertRtf(range, rtf);
                    }
                    break;
                case "OpenXml":
                    var xml = GetText(snippetData.BlobEncoding, rawData);
                    InsertOpenXml(range, xml);
                    break;
                }

                // Updates fields and collapses the range to the end of this entry; the range is
                // then fetched again, so the next entry uses whatever range the connector now
                // reports.
                PostProcess(range);

                // Always re-get the range: poteniall a weird/an unnecessary workaround :D (M365 resulted in InvalidComObjectStates exception)
                range = _appConnector.GetRange();
            }
        }

        /// <summary>
        /// Replaces the range with the placeholder text [snippet:{id}] and bookmarks it as oo_ plus
        /// the Guid with its hyphens removed, since Word bookmark names allow only letters, digits
        /// and underscores. The cursor ends after the placeholder. Returns false, with a message,
        /// inside a content control.
        /// </summary>
        public bool InsertLink(Guid id) {
            Range range = _appConnector.GetRange();
            bool valid = ValidateRange(range);
            if (valid) {
                var text = $"[snippet:{id}]";
                var bookmarkName = $"oo_{id}".Replace("-", "");

                range.Text = text;
                // The bookmark is added before the collapse so that it spans the placeholder text
                // rather than an empty point.
                range.Bookmarks.Add(bookmarkName);
                range.Collapse(WdCollapseDirection.wdCollapseEnd);
                range.Select();
            }

            return valid;
        }

        /// <summary>
        /// The current range is used only for validation; the page break always goes at the very
        /// end of the document, and the cursor is placed after it.
        /// </summary>
        public bool CreateNewPageAtTheEnd() {
            Range range = _appConnector.GetRange();
            var valid = ValidateRange(range);
            if (valid) {
                range = range.Document.Range();
                range.Collapse(WdCollapseDirection.wdCollapseEnd);
                range.InsertBreak(WdBreakType.wdPageBreak);
                // The whole-document range is taken again after the break so that collapsing it
                // gives the new end, past the inserted break.
                range = range.Document.Range();
                range.Collapse(WdCollapseDirection.wdCollapseEnd);
                range.Select();
            }

            return valid;
        }

        /// <remarks>
        /// see https://docs.microsoft.com/en-us/office/vba/api/word.undorecord
        /// </remarks>
        public IDisposable GetEditScope(string undoActionName) {
            // On versions before Office 2013 the record stays null, so only screen updating is
            // suspended; EditScope tolerates the null record.
            UndoRecord record = null;
            if (AddInBase.OfficeVersion.IsOffice2013OrHigher) {
                record = _appConnector.GetRange().Document.Application.UndoRecord;
                record.StartCustomRecord(undoActionName);
            }
            // The caller must dispose the returned scope, typically with using, or screen updating
            // stays off and the undo record stays open.
            _appConnector.ScreenUpdating = false;

            return new EditScope(record, _appConnector);
        }

        /// <summary>
        /// Unlike the list-based PostProcess, no marker text is required, an invalid range shows a
        /// message, and an unknown type throws ArgumentException. The return value reports only
        /// whether the range was valid, so an image refused in plain-text mode still returns true.
        /// </summary>
        public bool Insert(string type, string contentType, string encoding, byte[] data) {
            var range = _appConnector.GetRange();
            var plainText = _appConnector.IsPlainTextContentRequired();
            var valid = ValidateRange(range);
            if (valid) {
                switch (type) {
                case "Text":
                    InsertText(range, GetText(encoding, data));
                    break;
                case "RichText":
                    var rtf = GetText(encoding, data);
                    
                    if (plainText) {
                        InsertText(range, GetRtfAsText(rtf));
                    } else {
                        InsertRtf(range, rtf);
                    }
                    break;
                case "Image":
                    if (plainText == false) {
                        InsertImage(range, data);
                    } else {
                        MessageBox.Show(Resource.SnippetPasteErrorPlainTextRequired, Resource.ErrorTitle, MessageBoxButton.OK,
                            MessageBoxImage.Hand);
                    }
                    break;
                case "OpenXml":
                    InsertOpenXml(range, GetText(encoding, data));
                    break;
                default:
                    throw new ArgumentException("Snippet-Type is not known: " + type, nameof(type));
                }

                PostProcess(range);
            }

            return valid;
        }

        /// <summary>
        /// Selects the inserted range so that Selection.Fields covers only its fields, then updates
        /// them. It then collapses and selects the end, so the cursor sits after the content, and
        /// activates the document.
        /// </summary>
        private static void PostProcess(Range range) {
            // Ensure that Options of WinWord for the current culture are used (e.g. ",", ";", "." for decimal separator)
            range.Select();
            if (range.Document.Application.Selection.Fields.Count > 0) {
                range.Document.Application.Selection.Fields.Update();
            }

            range.Collapse(WdCollapseDirection.wdCollapseEnd);
            range.Select();
            range.Document.Activate();
        }

        /// <summary>
        /// Overwrites the range with one space, inserts the XML at the range's start point, and
        /// then blanks the range's final character, leaving the inserted content in place of the
        /// original selection.
        /// </summary>
        private void InsertOpenXml(Range range, string text) {
            text = UpdateBoundImages(text, out var needsUpdate);

            // Prevents rare crash with InvalidComObjectStates on InsertXML
            range.Text = " ";

            // We need to remove the last character of the range, because otherwise
            // XML header information is copied into the document
            range.Document.Range(range.Start, range.Start).InsertXML(text);

            // 'Move' the cursor to the front and not select the inserted text ())
            range.Document.Range(range.End-1, range.End).Text = "";

            // Set by UpdateBoundImages only when the active document had no extracted images, so
            // bound images are refreshed after insertion instead of before it.
            if (needsUpdate) {
                _appConnector.UpdateImages();
            }
        }

        /// <summary>
        /// The bytes are decoded as a WPF BitmapImage, put on the clipboard inside a ClipboardScope
        /// and pasted at the range. The stream stays open until after the paste because it is
        /// disposed only at the end of its using block.
        /// </summary>
        private void InsertImage(Range range, byte[] data) {
            using (new ClipboardScope()) { 
                using (MemoryStream stream = new MemoryStream(data)) {
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    image.StreamSource = stream;
                    image.EndInit();

                    System.Windows.Clipboard.Clear();
                    System.Windows.Clipboard.SetImage(image);

                    range.Paste();
                }
            }
        }

        /// <summary>
        /// Returning a rtf as text, using the rich text box render.
        /// </summary>
        /// <param name="rtf">rich text format string</param>
        /// <returns></returns>
        private static string GetRtfAsText(string rtf) {
            // A WinForms RichTextBox parses the RTF, and its Text property returns only the
            // characters with all formatting dropped; the control is disposed afterwards.
            using (var renderer = new System.Windows.Forms.RichTextBox()) {
                renderer.Rtf = rtf;
                return renderer.Text;
            }
        }

        /// <summary>
        /// The string goes onto the clipboard in the Rtf format, so Word pastes it as formatted
        /// content rather than as literal RTF markup.
        /// </summary>
        private static void InsertRtf(Range range, string text) {
            using (new ClipboardScope()) {
                System.Windows.Clipboard.Clear();
                System.Windows.Clipboard.SetText(text, System.Windows.TextDataFormat.Rtf);

                range.Paste();
            }
        }

        /// <summary>
        /// Assigning Text replaces whatever the range covers, so any selected text is overwritten.
        /// </summary>
        private void InsertText(Range range, string text) {
            range.Text = text;
        }

        /// <summary>
        /// A range counts as valid only when it has no parent content control; a false
        /// showErrorMessage suppresses the message box.
        /// </summary>
        private bool ValidateRange(Range range, bool showErrorMessage = true) {
            var valid = range.ParentContentControl == null;
            if (!valid && showErrorMessage)
            {
                MessageBox.Show(Resource.SnippetNotPasteableIntoArea, Resource.SnippetPasteError, MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            return valid;
        }

        private string GetText(string encoding, byte[] data)
        {
            // The encoding is looked up by name, for example "utf-8"; an unknown name makes
            // GetEncoding throw.
            return Encoding.GetEncoding(encoding).GetString(data);
        }

        /// <summary>
        /// Returns the XML unchanged unless it contains both marker strings and an image definition
        /// part. Otherwise each definition whose ooImg_&lt;id&gt; drawing exists gets a new random
        /// id, and definitions without a drawing are dropped. The result is merged into the
        /// document's part, and images are either rewritten in the package or flagged for a later
        /// refresh.
        /// </summary>
        private string UpdateBoundImages(string xml, out bool updateImages) {
            updateImages = false;

            // Check for existance of our snippet image definition part
            if (!xml.Contains("ooImg_") || !xml.Contains("JalneTroImageDefinitionPart")) {
                return xml;
            }

            var snippetFlatOpc = XDocument.Parse(xml);
            if (snippetFlatOpc.Root == null) {
                return xml;
            }

            var nsManager = XmlHelper.CreateNamespaceManager();
            var snippetImageDefinitionNode = snippetFlatOpc.Root.XPathSelectElement(PackageParts, nsManager);

            if (snippetImageDefinitionNode == null) {
                return xml;
            }

            // Create image definition part from fetched flat opc
            var newImagePart = XmlHelper.DeserializeNotStrict<JalneTroImageDefinitionPart>(snippetImageDefinitionNode.ToString());

            // Check for conflicting / already existing ImageSizeDefinition and remove from our definitions
            var notFoundImageSizeDefinitions = new List<ImageSizeDefinition>();
            foreach (var definition in newImagePart.ImageDefinitions) {
                var docPr = snippetFlatOpc.Root.XPathSelectElement(string.Format(DocProperties, definition.Id), nsManager);
                if (docPr == null) {
                    notFoundImageSizeDefinitions.Add(definition);
                } else {
                    // Gives the pasted drawing a fresh non-negative id below int.MaxValue, so
                    // ooImg_42 becomes ooImg_ plus the new number in both the definition and the
                    // docPr name.
                    var newId = RandomEx.R.Next(int.MaxValue);
                    Trace.TraceInformation("Updating bound snippet image id: {0} -> {1}", definition.Id, newId);

                    definition.Id = newId;
                    docPr.Attribute(XName.Get("name")).SetValue("ooImg_" + newId);
                }
            }

            // Removal happens after the loop because removing from ImageDefinitions while
            // enumerating it would throw InvalidOperationException.
            notFoundImageSizeDefinitions.ForEach(x => newImagePart.ImageDefinitions.Remove(x));

            // Merge actual document's image definition and snippet image definition updated IDs
            var document = _appConnector.GetActiveDocument();
            // Null when the document has no JalneTro document part; the check below treats that
            // the same as an empty list.
            var currentImages = document.GetJalneTroDocumentPart()?.ExtractImages(false);
            var docImagePart = document.GetJalneTroCustomXmlPart<JalneTroImageDefinitionPart>();
            // Without an existing image part in the document, the snippet's definitions are not
            // stored, although the renamed XML is still returned.
            if (docImagePart != null) {
                docImagePart.ImageDefinitions.AddRange(newImagePart.ImageDefinitions);
                document.SetJalneTroDocumentPart(docImagePart);
            }

            // With no current images there is nothing to rewrite, so the renamed XML is returned
            // and the caller is asked to refresh images after insertion.
            if (currentImages == null || currentImages.Count <= 0) {
                Trace.TraceInformation("UpdateBoundImages: Refresh necessary");
                updateImages = true;

                return snippetFlatOpc.ToString();
            }

            // Updating images
            using (var opcStream = snippetFlatOpc.FlatToOpc()) {
                using (var package = DocumentFormat.OpenXml.Packaging.WordprocessingDocument.Open(opcStream, true)) {
                    JalneTro.DocumentEngine.Helpers.ImageHelper.UpdateImages(package, newImagePart, currentImages);

                    package.MainDocumentPart.Document.Save();
                    package.Package.Flush();
                    Trace.TraceInformation("UpdateBoundImages: Successfully updated images");

                    var updatedSnippetOpc = package.Package.OpcToFlatOpc();

                    return updatedSnippetOpc.ToString();
                }
            }
        }

        /// <summary>
        /// Acts only when the data object carries HTML containing Word's Office namespace. The XML
        /// then comes from the current range's WordOpenXML, not from the data object, and falls
        /// back to that range XML when AddImagePart returns null. In all other cases it returns
        /// null.
        /// </summary>
        public string GrabOpenXmlIncludingImagePart(System.Windows.IDataObject dataObject) {
            // Assuming copy from Office WordOpenXml
            if (dataObject.GetDataPresent(System.Windows.DataFormats.Html) && ((string)dataObject.GetData(System.Windows.DataFormats.Html)).Contains("urn:schemas-microsoft-com:office:word")) {
                var snippetDocumentWordOpenXml = _appConnector.GetRange().WordOpenXML;
                var document = _appConnector.GetActiveDocument().WordDocument;

                return AddImagePart(snippetDocumentWordOpenXml, document.WordOpenXML) ?? snippetDocumentWordOpenXml;
            }

            return null;
        }

        /// <summary>
        /// Returns null when the snippet has no ooImg_ marker, the document has no image definition
        /// part, or that part cannot be deserialized. It throws if the snippet already carries the
        /// part. Otherwise it copies the document's entire image part into the snippet package and
        /// returns the resulting flat OPC as a string.
        /// </summary>
        internal static string AddImagePart(string snippetDocumentXml, string documentWordOpenXml) {
            // Check for existance of our snippet image definition part
            if (!snippetDocumentXml.Contains("ooImg_")) {
                return null;
            }

            var nsManager = XmlHelper.CreateNamespaceManager();
            var docOpenXml = XDocument.Parse(documentWordOpenXml);
            var documentImageDefinitionNode = docOpenXml.Root.XPathSelectElement(PackageParts, nsManager);
            if (documentImageDefinitionNode == null) {
                return null;
            }

            // Create document image definition part from document flat opc
            var documentImagePart = XmlHelper.DeserializeNotStrict<JalneTroImageDefinitionPart>(documentImageDefinitionNode);
            if (documentImagePart == null) {
                return null;
            }

            // Adding the document snippet image part to the snippet opc. Pruning required if existing.
            var snippetFlatOpc = XDocument.Parse(snippetDocumentXml);
            if (snippetFlatOpc.Root == null) {
                return null;
            }

            string snippetOpenXmlWithImagePart;
            using (var opcStream = snippetFlatOpc.FlatToOpc()) {
                using (var package = DocumentFormat.OpenXml.Packaging.WordprocessingDocument.Open(opcStream, true)) {
                    // If the snippet has an image part, but only text is selected -> do not move
                    if (package.HasCxml<JalneTroImageDefinitionPart>()) {
                        throw new InvalidOperationException("Parameter 'snippetDocumentXml' contained a custom XML part.");
                    }

                    package.UpdateCxml(documentImagePart);
                    package.Package.Flush();

                    snippetOpenXmlWithImagePart = package.Package.OpcToFlatOpc().ToStringWithNoEncoding();
                }
            }

            Trace.TraceInformation("Successfully updated snippet image part");
            return snippetOpenXmlWithImagePart;
        }

        public IntPtr GetActiveOfficeWindow()
        {
            return _appConnector.GetActiveOfficeWindow();
        }

        /// <summary>
        /// Works on a duplicate so the user's selection is unchanged, collapses it to its start,
        /// and returns LanguageID as an int only when Word reports that a language was detected.
        /// Any exception is logged and treated as no result.
        /// </summary>
        public int? GetRangeLcid() {
            try {
                // https://docs.microsoft.com/en-us/office/vba/api/word.range.detectlanguage
                var range = _appConnector.GetRange().Duplicate;
                range.Collapse(WdCollapseDirection.wdCollapseStart);
                range.DetectLanguage();

                if (range.LanguageDetected) {
                    return (int)range.LanguageID;
                }
            } catch (Exception ex) {
                Trace.TraceError("DetectLanguage failed. Exception was: {0}", ex.ToMessageStack());
            }

            // The default of int? is null, so a failed or inconclusive detection returns null.
            return default;
        }

        public int GetDocumentLcid() {
            return _appConnector.GetLcid();
        }

        /// <summary>
        /// PostProcess compares the range text with this exact string before inserting any list of
        /// snippets.
        /// </summary>
        public string SnippetMarker()
        {
            return "OO.Snippet";
        }

        /// <summary>
        /// The flag is true when the selection was empty and the range was widened backwards by up
        /// to max characters, and false when the text is simply the existing selection.
        /// </summary>
        public (bool success, string) GetSelectedOrBehindCurosrText(int max) {
            var (originalOrModified, range) = GetRangeBehindCursor(max);

            return (originalOrModified, range.Text);
        }

        /// <summary>
        /// For an empty selection at position 10 with max 4, Start becomes 6 and the range covers
        /// the four characters before the cursor; at position 2, Start is clamped to 0. If the
        /// widened range reports no text, the selection is moved left and back right, the range is
        /// fetched again and widened once more.
        /// </summary>
        private (bool originalOrModified, Range range) GetRangeBehindCursor(int max) {
            var range = _appConnector.GetRange();
            if (range.End - range.Start == 0) {

                // start will be never less than 0.
                range.Start = Math.Max(0, range.Start - max);
                if (range.End - range.Start > 0 && string.IsNullOrEmpty(range.Text)) {
                    // HACK!!!!: Reselecting the range                    
                    Trace.TraceInformation("Hacky workaround for #15197 engaged.");
                    // MoveLeft returns the number of characters actually moved (0 at the document
                    // start), so MoveRight by that count returns the cursor to where it was.
                    var movedChars = range.Document.ActiveWindow.Selection.MoveLeft(WdUnits.wdCharacter, 1);
                    range.Document.ActiveWindow.Selection.MoveRight(WdUnits.wdCharacter, movedChars);
                    range = _appConnector.GetRange();

                    // Re-expanding the range, after reinitialization
                    range.Start = Math.Max(0, range.Start - max);
                }

                return (true, range);
            } 

            return (false, range);
        }
        
        /// <summary>
        /// Deletes up to usedLength characters before the cursor; with a non-empty selection, the
        /// selection itself is cleared instead, whatever the value of usedLength.
        /// </summary>
        public void ClearWord(int usedLength) {
            var (_, range) = GetRangeBehindCursor(usedLength);

            range.Text = "";
        }

        /// <summary>
        /// On Dispose, ends the custom undo record if there is one and turns screen updating back
        /// on. Each step has its own try block, so a failure in the first still lets the second
        /// run, and exceptions from either are swallowed.
        /// </summary>
        private class EditScope : IDisposable {
            private readonly UndoRecord _record;
            private AppConnector _appConnector;

            public EditScope(UndoRecord record, AppConnector appConnector) {
                _record = record;
                _appConnector = appConnector;
            }

            public void Dispose() {
                try {
                    _record?.EndCustomRecord();
                } catch { }
                
                try {
                    _appConnector.ScreenUpdating = true;
                } catch { }
            }
        }
    }
}
