/*
 * Connects one Word document to the offer-of-evidence add-in. It loads and saves the add-in's data
 * as a custom XML part, inserts evidence entries, cross references and tables at the selection,
 * and rewrites their text and styles inside named bookmarks. Each inserted item is tracked by a
 * bookmark whose name the controller maps in BookmarkToEvidenceLookup or BookmarkToTableLookup,
 * and the positions of those bookmarks decide whether a new insertion collides with existing
 * content. The insert methods check the selection, synchronize neighbouring bookmarks through the
 * Synchronizer, and group their edits in one custom undo record. Nested Start/End calls are
 * counted so that only the outermost pair reaches Word. Init must be called before any other
 * member, and Release detaches the application-wide selection handler.
 */
using NetOffice;
using NetOffice.WordApi;
using NetOffice.WordApi.Enums;
using JalneTro.AddIn.Shared.Extensions;
using JalneTro.AddIn.Shared.OfferOfEvidence.Localization;
using JalneTro.AddIn.Word.OfferOfEvidence.Business;
using JalneTro.AddIn.Word.OfferOfEvidence.Data;
using JalneTro.AddIn.Word.OfferOfEvidence.Data.Migration;
using JalneTro.Core.Diagnostics;
using JalneTro.Core.Extensions;
using JalneTro.Core.Helper;
using JalneTro.Core.WaitDialog;
using JalneTro.Shared.Document;
using JalneTro.Shared.Helper;
using JalneTro.Shared.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Style = NetOffice.WordApi.Style;

namespace JalneTro.AddIn.Word.OfferOfEvidence
{
    /// <summary>
    /// Every member works on the document, controller and synchronizer set by Init, so nothing else
    /// may be called before Init.
    /// </summary>
    public class DocumentController
    {
        /// <summary>
        /// Shows hidden bookmarks and sorts bookmarks by location for the length of a using block,
        /// then restores both settings on Dispose. Wrappers can nest: IsWithInBookmark opens one
        /// and GetNearbyBookmarks opens a second. The inner Dispose restores the already changed
        /// values, and the outer one then restores the user's original settings.
        /// </summary>
        private class BookmarksWrapper : IDisposable
        {
            public Bookmarks Bookmarks { get; private set; }
            private WdBookmarkSortBy sorting;
            private bool showHidden;

            public BookmarksWrapper(Bookmarks bookmarks)
            {
                Bookmarks = bookmarks;
                // Both settings are saved before they are changed below, so that Dispose can put
                // them back.
                showHidden = bookmarks.ShowHidden;
                sorting = bookmarks.DefaultSorting;

                bookmarks.ShowHidden = true;
                bookmarks.DefaultSorting = WdBookmarkSortBy.wdSortByLocation;
            }

            public void Dispose()
            {
                Bookmarks.ShowHidden = showHidden;
                Bookmarks.DefaultSorting = sorting;
            }
        }

        private NetOffice.WordApi.Document document;
        /// <summary>
        /// The add-in's data part, found by LoadData or created by SaveCxml; SaveCxml deletes it
        /// before adding its replacement, so the document keeps at most one part written through
        /// this controller.
        /// </summary>
        private NetOffice.OfficeApi.CustomXMLPart customXMLPart;
        private Business.Synchronizer synchronizer;
        private Business.Controller controller;
        private NetOffice.WordApi.Application selectionChangeApplication;
        
        /// <summary>
        /// Nesting depth of StartCustomUndoRecord calls; only the change from and to zero reaches
        /// Word's UndoRecord.
        /// </summary>
        private int customUndoRecordCount;
        private object customUndoRecordSyncRoot = new object();
        /// <summary>
        /// Nesting depth of StopScreenUpdating calls; ScreenUpdating is turned off at the first
        /// level and back on when the count returns to zero.
        /// </summary>
        private int screenUpdatingCount;
        private object screenUpdatingSyncRoot = new object();

        /// <summary>
        /// Raised only for selection changes in this controller's document.
        /// </summary>
        public event EventHandler SelectionChanged;
        
        public DocumentController()
        {
        }

        public NetOffice.WordApi.Document Document
        {
            get
            {
                return document;
            }
        }

        /// <summary>
        /// Every other method reads the document, controller or synchronizer stored here, so this
        /// call comes first.
        /// </summary>
        public void Init(JalneTro.AddIn.Word.OfferOfEvidence.Business.Controller controller, JalneTro.AddIn.Shared.Binding.Document document, Synchronizer synchronizer)
        {
            this.document = document.WordDocument;
            this.synchronizer = synchronizer;
            this.controller = controller;
            // The handler is application-wide, so selection changes in other documents arrive here
            // as well and are filtered out in the handler. Release removes it through the same
            // application reference.
            selectionChangeApplication = document.WordDocument.Application;
            selectionChangeApplication.WindowSelectionChangeEvent += Application_WindowSelectionChange;
        }

        /// <summary>
        /// Detaches the selection handler; after this call, SelectionChanged no longer fires.
        /// </summary>
        public void Release()
        {
            selectionChangeApplication.WindowSelectionChangeEvent -= Application_WindowSelectionChange;
        }

        /// <summary>
        /// If reading sel.Document throws, the exception is swallowed and doc stays null, so no
        /// event is raised.
        /// </summary>
        private void Application_WindowSelectionChange(NetOffice.WordApi.Selection sel) {
            NetOffice.WordApi.Document doc = null;
            try {
                doc = sel.Document;
            }
            catch { //in some cases this could occur 
            }

            if (doc == document && SelectionChanged != null)
                SelectionChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// True when the range collides with a bookmark that the controller tracks as evidence or
        /// as a table. Only names returned by GetNearbyBookmarks are tested, and of those only
        /// names present in one of the two lookups. The collision itself is decided by
        /// controller.CheckCollision on start and end positions.
        /// </summary>
        private bool IsWithInBookmark(Range range)
        {
            using (var bookmarks = new BookmarksWrapper(document.Bookmarks))
            {
                return GetNearbyBookmarks(range).Any(s =>
                {
                    var intersection = controller.BookmarkToEvidenceLookup.ContainsKey(s) || controller.BookmarkToTableLookup.ContainsKey(s);
                    if (intersection)
                    {
                        var bookmarkRange = bookmarks.Bookmarks[s].Range;
                        intersection = controller.CheckCollision(range.Start, range.End, bookmarkRange.Start, bookmarkRange.End);
                    }

                    return intersection;
                });
            }
        }

        /// <summary>
        /// Always returns data to work with: the deserialized part when it is found, otherwise a
        /// fresh default root. isOfferOfEvidenceDocument is true only when the part was found and
        /// loaded without error, and DocumentPath is set from the document's full name in every
        /// case.
        /// </summary>
        public OfferOfEvidenceDataRoot LoadData(out bool isOfferOfEvidenceDocument)
        {
            isOfferOfEvidenceDocument = false;
            OfferOfEvidenceDataRoot data;

            //Loading of data: find data part of add-in and deserialize
            try
            {
                // The first part whose namespace matches is taken, and its reference is kept for
                // SaveCxml.
                foreach (NetOffice.OfficeApi.CustomXMLPart part in document.CustomXMLParts)
                    if (part.NamespaceURI == "http://schema.jalnetro.com/JalneTroDocumentPart/OfferOfEvidence")
                    {
                        customXMLPart = part;
                        break;
                    }

                if (customXMLPart != null)
                {
                    // The part's XML is deserialized leniently into a DataContainer, and
                    // Utilities.LoadFromDataContainer turns that into the root, with the document
                    // and its window handle passed along.
                    data = Utilities.LoadFromDataContainer(XmlHelper.DeserializeNotStrict<DataContainer>(customXMLPart.XML), document, WindowHandleHelper.GetWindowHandle(document));

                    // Entries without a file get an empty EvidenceFile, so later reads of
                    // evidence.File.Source, as in UpdateEvidence and UpdateTable, find an object.
                    foreach (var e in data.AllEvidence)
                        if (e.File == null)
                            e.File = new EvidenceFile();
                    isOfferOfEvidenceDocument = true;
                }
                else
                {
                    data = null;
                    // Documents without the part still go through the out-of-order migrations,
                    // with null in place of a container.
                    MigrationManager.PerformOutOfOrderMigrations(null, document, WindowHandleHelper.GetWindowHandle(document));
                }
            }
            catch (Exception e)
            {
                // Error path: the exception is dumped, the wait dialog is stopped and one
                // screen-updating level is released before the modal message box is shown.
                ExceptionDumper.DumpException(e);
                controller.StopWaitDialog(true);
                RestartScreenUpdating(false);

                isOfferOfEvidenceDocument = false;

                // When a migration fails because the stored data is newer than this add-in, the
                // message includes the stored version and DataContainer.CurrentDataVersion; every
                // other failure gets the generic text.
                if (e is MigrationException && ((MigrationException)e).Detail == MigrationExcetptionDetail.VersionToNew)
                    System.Windows.MessageBox.Show(Resources.DataRootLoadDataException, string.Format(Resources.DataRootLoadDataExceptionNewerVersion, ((MigrationException)e).From, DataContainer.CurrentDataVersion));
                else
                    System.Windows.MessageBox.Show(Resources.DataRootLoadDataException, Resources.DataRootLoadDataExceptionDetail);

                data = null;
            }

            // Covers both the missing part and the error path; the replacement root is filled by
            // CreateDefault.
            if (data == null)
            {
                isOfferOfEvidenceDocument = false;
                data = new OfferOfEvidenceDataRoot();
                data.CreateDefault();
            }

            data.DocumentPath = document.FullName;

            return data;
        }

        /// <summary>
        /// Replaces the stored part with the given XML. The previous part is deleted first and the
        /// new part becomes customXMLPart, so repeated saves do not pile up parts.
        /// </summary>
        public void SaveCxml(string cxml)
        {
            if (customXMLPart != null)
                customXMLPart.Delete();
            customXMLPart = document.CustomXMLParts.Add(cxml);
        }

        /// <summary>
        /// Inserts a full evidence entry at the end of the current selection. It returns false and
        /// changes nothing when the selection is outside the main text, inside a content control,
        /// or colliding with a tracked bookmark.
        /// </summary>
        public bool InsertIntoDocument(Data.Evidence evidence)
        {
            bool isValidRange = false;
            using (var application = document.Application)
            {
                // A selection inside a text box is first moved to the shape's anchor, so the
                // checks below see positions in the main text.
                LeaveTextFrame();

                Selection selection = application.Selection;
                Range range = selection.Range.Duplicate;
                isValidRange = IsWithinNormalText(range);
                isValidRange = isValidRange && !IsWithInBookmark(range);

                if (isValidRange)
                {
                    // An entry never starts at position 0: a paragraph is inserted in front, and
                    // the collapse below puts the insertion point after it.
                    if (range.Start == 0)
                        range.InsertParagraphBefore();

                    range.Collapse(WdCollapseDirection.wdCollapseEnd);

                    // Neighbouring tracked elements are synchronized before the new bookmark
                    // exists.
                    synchronizer.SynchronizeElements(GetNearbyBookmarks(range), new Business.Synchronizer.SynchronizationContext(0), "");

                    // The evidence styles must exist before UpdateEvidence assigns them by name.
                    PrepareOfferOfEvidenceStyles();

                    StartCustomUndoRecord();

                    BookmarkIdentifier identifier = new BookmarkIdentifier()
                    {
                        ID = Guid.NewGuid()
                    };
                    // The identifier is added before UpdateEvidence runs, because UpdateEvidence
                    // chooses the first-occurrence pattern by comparing the identifier with
                    // Occurrences[0].
                    evidence.Occurrences.Add(identifier);

                    using (var bookmarksWrapper = new BookmarksWrapper(document.Bookmarks))
                    {
                        // The bookmark starts collapsed at the insertion point; UpdateEvidence
                        // writes the text and widens the bookmark over it.
                        bookmarksWrapper.Bookmarks.Add(identifier.BookmarkID, range);
                    }

                    UpdateEvidence(evidence, identifier);

                    synchronizer.SynchronizeEvidence(evidence, new Business.Synchronizer.SynchronizationContext(1), true);

                    // After the entry, a new paragraph is opened and its formatting reset with
                    // ClearFormattingWithoutLanguage, so typing continues outside the bookmark.
                    SelectBookmark(identifier.BookmarkID);
                    selection.Collapse(WdCollapseDirection.wdCollapseEnd);
                    selection.InsertParagraph();
                    selection.Move(WdUnits.wdParagraph);

                    selection.ClearFormattingWithoutLanguage();

                    EndCustomUndoRecord();
                }
            }

            return isValidRange;
        }

        /// <summary>
        /// Only the main text story outside any content control counts; headers, footnotes, text
        /// boxes and content controls are rejected.
        /// </summary>
        private bool IsWithinNormalText(Range range)
        {
            return (range.StoryType == WdStoryType.wdMainTextStory
                    && range.ParentContentControl == null);
        }


        /// <summary>
        /// Empties the bookmarked text; a bookmark that does not exist is ignored.
        /// </summary>
        public void DeleteBookmark(BookmarkIdentifier bookmark)
        {
            using (var bookmarkWrapper = new BookmarksWrapper(document.Bookmarks))
            {
                if (bookmarkWrapper.Bookmarks.Exists(bookmark.BookmarkID))
                    bookmarkWrapper.Bookmarks[bookmark.BookmarkID].Range.Text = "";
            }
        }

        /// <summary>
        /// Inserts a short reference to existing evidence at the selection. Unlike full insertion,
        /// the evidence is synchronized first, the range is not collapsed, and no styles are
        /// prepared. A non-empty selection is replaced by text built from the parental pattern that
        /// GetCorrectPattern returns when called with true.
        /// </summary>
        public bool InsertCrossReference(Data.Evidence evidence)
        {
            synchronizer.SynchronizeEvidence(evidence, new Business.Synchronizer.SynchronizationContext(0), false);

            bool isValidRange = true;
            using (var application = document.Application)
            {
                LeaveTextFrame();

                Selection selection = application.Selection;
                Range range = selection.Range.Duplicate;

                isValidRange = IsWithinNormalText(range);
                isValidRange = isValidRange && !IsWithInBookmark(range);

                if (isValidRange)
                {
                    if (range.Start == 0)
                        range.InsertParagraphBefore();

                    StartCustomUndoRecord();

                    BookmarkIdentifier identifier = new BookmarkIdentifier()
                    {
                        ID = Guid.NewGuid()
                    };

                    using (var bookmarkWrapper = new BookmarksWrapper(document.Bookmarks))
                    {
                        bookmarkWrapper.Bookmarks.Add(identifier.BookmarkID, range);

                        string prefix;
                        string suffix;
                        string dummy;
                        string parentalPattern;
                       
                        controller.GetCorrectPattern(evidence, true, out prefix, out suffix, out dummy, out parentalPattern);

                        UpdateBookmarkText(evidence, identifier,
                            Business.Utilities.GetString(evidence, parentalPattern, controller.Data, false, 0));
                        // The caret is placed at the bookmark's end and a space is typed there, so
                        // further typing lands outside the bookmark.
                        document.Application.Selection.SetRange(bookmarkWrapper.Bookmarks[identifier.BookmarkID].End,
                                                                         bookmarkWrapper.Bookmarks[identifier.BookmarkID].End);
                        document.Application.Selection.Collapse(WdCollapseDirection.wdCollapseEnd);
                        document.Application.Selection.TypeText(" ");
                    }
                    // The reference is added to the list only after its text is in place;
                    // MarkWithBookmark inside UpdateBookmarkText has already added the lookup
                    // entry.
                    evidence.CrossReferences.Add(identifier);

                    EndCustomUndoRecord();
                }
            }

            return isValidRange;
        }

        /// <summary>
        /// Compares the end position of the whole-document range with the limit: an end of 100001
        /// counts as huge, and 100000 does not.
        /// </summary>
        internal bool IsHuge() => document.Range().End > 100000;

        /// <summary>
        /// Makes sure the four evidence styles exist and creates any that are missing. Styles that
        /// already exist are left as they are, so user changes to them remain. Each lookup has its
        /// own try block because the Styles indexer throws for an unknown name, which here only
        /// means the style must be created.
        /// </summary>
        public void PrepareOfferOfEvidenceStyles()
        {
            // base style

            using (Styles containerStyles = document.Styles)
            {
                Style style = null;
                Style prefixStyle = null, suffixStyle = null, textStyle = null;
                try
                {
                    style = containerStyles["JalneTroLAW.EvidenceBaseStyle"];

                }
                catch
                {
                }

                try
                {
                    prefixStyle = containerStyles["JalneTroLAW.EvidencePrefixStyle"];
                }
                catch
                {

                }

                try
                {
                    suffixStyle = containerStyles["JalneTroLAW.EvidenceSuffixStyle"];
                }
                catch
                {

                }

                try
                {
                    textStyle = containerStyles["JalneTroLAW.EvidenceTextStyle"];
                }
                catch
                {

                }

                if (style == null)
                {
                    style = containerStyles.Add("JalneTroLAW.EvidenceBaseStyle");
                    NetOffice.WordApi.ParagraphFormat format = style.ParagraphFormat;
                    NetOffice.WordApi.PageSetup setup = document.PageSetup;

                    style.BaseStyle = WdBuiltinStyle.wdStyleNormal;

                    // Hanging indent: the first line starts 56.7 points left of the other lines,
                    // which start at 56.7 points.
                    format.FirstLineIndent = -56.7f;
                    format.LeftIndent = 56.7f;
                    format.RightIndent = 113.4f;

                    // The right-aligned tab sits 85.05 points inside the right margin. For
                    // example, a 612-point page with a 72-point margin gives 612 - 72 - 85.05 =
                    // 454.95. The value is set only when the style is created.
                    float position = setup.PageWidth - setup.RightMargin - 85.05f;
                    format.TabStops.Add(position, WdTabAlignment.wdAlignTabRight);

                    style.NextParagraphStyle = WdBuiltinStyle.wdStyleNormal;
                }

                if (prefixStyle == null)
                {
                    prefixStyle = containerStyles.Add("JalneTroLAW.EvidencePrefixStyle", WdStyleType.wdStyleTypeCharacter);
                    prefixStyle.Font.Bold = 1;
                }

                if (suffixStyle == null)
                {
                    suffixStyle = containerStyles.Add("JalneTroLAW.EvidenceSuffixStyle", WdStyleType.wdStyleTypeCharacter);
                    suffixStyle.Font.Bold = 1;
                }

                if (textStyle == null)
                {
                    textStyle = containerStyles.Add("JalneTroLAW.EvidenceTextStyle", WdStyleType.wdStyleTypeCharacter);
                }
            }

            // Throws if the base style is still not present.
            CheckOfferOfEvidenceStyles();
        }

        /// <summary>
        /// Uses the same create-if-missing pattern for the table paragraph style and the table
        /// character style.
        /// </summary>
        public void PrepareTableStyles()
        {
            using (Styles containerStyles = document.Styles)
            {
                Style style = null;
                Style characterStyle = null;
                try
                {
                    style = containerStyles["JalneTroLAW.TableStyle"];
                }
                catch
                {

                }

                try
                {
                    characterStyle = containerStyles["JalneTroLAW.TableCharacterStyle"];
                }
                catch
                {
                }

                if (style == null)
                {
                    style = containerStyles.Add("JalneTroLAW.TableStyle");
                    var format = style.ParagraphFormat;

                    style.BaseStyle = WdBuiltinStyle.wdStyleNormal;
                    // Hanging indent of 85.05 points: the first line starts 85.05 points left of
                    // the following lines.
                    format.LeftIndent = 85.05f;
                    format.FirstLineIndent = -85.05f;
                    style.NextParagraphStyle = WdBuiltinStyle.wdStyleNormal;
                    style.NoSpaceBetweenParagraphsOfSameStyle = true;
                }
                if (characterStyle == null)
                    characterStyle = containerStyles.Add("JalneTroLAW.TableCharacterStyle", WdStyleType.wdStyleTypeCharacter);
            }
        }

        /// <summary>
        /// Reading a style by name throws when it does not exist, and that exception is this
        /// method's only effect.
        /// </summary>
        public void CheckOfferOfEvidenceStyles()
        {
            using (Styles containerStyles = document.Styles)
            {
                Style style = containerStyles["JalneTroLAW.EvidenceBaseStyle"];
            }
        }

        /// <summary>
        /// Updates the fields in Document.Fields, which covers the main text story.
        /// </summary>
        public void UpdateFields()
        {
            document.Fields.Update();
        }

        /// <summary>
        /// Drags an RTF snippet that holds only an empty bookmark named after a new identifier.
        /// When the drop lands in this document, Word creates that bookmark at the drop point, and
        /// the code then turns it into either a full occurrence or a cross reference. Returns false
        /// only when the drop landed inside a tracked bookmark.
        /// </summary>
        public bool DoDragAndDrop(System.Windows.DependencyObject sender, Data.Evidence evidence)
        {
            bool isValidRange = true;
            PrepareOfferOfEvidenceStyles();

            // The undo record spans the whole drag and is ended whatever the drop result is.
            StartCustomUndoRecord();

            BookmarkIdentifier identifier = new BookmarkIdentifier()
            {
                ID = Guid.NewGuid()
            };

            // Braces are doubled for string.Format. The result is an RTF group with bkmkstart and
            // bkmkend destinations, both named by BookmarkID, and no text between them.
            string markedString = string.Format("{{\\rtf1 {{\\*\\bkmkstart {0}}} {{\\*\\bkmkend {0}}} }}", identifier.BookmarkID);

            DataObject dataObject = new DataObject(DataFormats.Rtf, markedString);

            // DoDragDrop blocks until the drag ends. Any result other than Copy, such as a
            // cancelled drag, skips all document changes.
            DragDropEffects result = DragDrop.DoDragDrop(sender, dataObject, DragDropEffects.Copy);
            if (result == DragDropEffects.Copy)
            {
                using (var bookmarkWrapper = new BookmarksWrapper(document.Bookmarks))
                {
                    // The bookmark exists only if the drop went into this document.
                    if (bookmarkWrapper.Bookmarks.Exists(identifier.BookmarkID))
                    {
                        var bookmark = bookmarkWrapper.Bookmarks[identifier.BookmarkID];
                        var range = bookmark.Range;

                        // Applies the same rule as the insert methods: a paragraph is put in
                        // front, the range is collapsed after it, and the bookmark is recreated on
                        // that collapsed range.
                        if (range.Start == 0)
                        {
                            range.InsertParagraphBefore();
                            range.Collapse(WdCollapseDirection.wdCollapseEnd);

                            bookmark.Delete();
                            bookmark = bookmarkWrapper.Bookmarks.Add(identifier.BookmarkID, range);
                        }

                        // A drop inside a tracked element marks the result invalid and only
                        // resynchronizes the neighbours; the identifier is added to neither list.
                        if (IsWithInBookmark(bookmark.Range))
                        {
                            isValidRange = false;

                            synchronizer.SynchronizeElements(GetNearbyBookmarks(bookmark.Range), new Business.Synchronizer.SynchronizationContext(0), "");
                        }
                        else if (controller.Data.InsertionBehaviour == Data.InsertionBehaviour.InsertAlwaysCompletly ||
                            (evidence.Occurrences.Count == 0 && controller.Data.InsertionBehaviour == Data.InsertionBehaviour.InsertOneCompletlyThenCREF))
                        {
                            // Becomes a full occurrence when InsertionBehaviour is
                            // InsertAlwaysCompletly, or when it is InsertOneCompletlyThenCREF and
                            // the evidence has no occurrence yet.
                            evidence.Occurrences.Add(identifier);
                        }
                        else
                        {
                            // Every other drop becomes a cross reference, and its paragraph is set
                            // back to the Normal style.
                            range.Style = WdBuiltinStyle.wdStyleNormal;

                            evidence.CrossReferences.Add(identifier);
                        }
                    }
                }

                // Runs for every Copy result, including the invalid case, with the same context as
                // full insertion.
                synchronizer.SynchronizeEvidence(evidence, new Business.Synchronizer.SynchronizationContext(1), true);
            }

            EndCustomUndoRecord();
            return isValidRange;
        }

        /// <summary>
        /// Returns the local names of all paragraph styles in collection order; the list capacity
        /// uses the total style count as an upper bound.
        /// </summary>
        public IEnumerable<string> GetAllParagraphStyleNames()
        {
            using (Styles styles = document.Styles)
            {
                List<string> names = new List<string>(styles.Count);

                foreach (Style style in styles)
                {
                    if (style.Type == WdStyleType.wdStyleTypeParagraph)
                        names.Add(style.NameLocal);
                }

                return names;
            }
        }

        /// <summary>
        /// Inserts a table at the end of the selection. Here the range is collapsed before
        /// validation, so only the end position is checked, while the evidence insertion checks the
        /// whole selection.
        /// </summary>
        public bool InsertIntoDocument(Data.Table table)
        {
            LeaveTextFrame();

            Range range = document.Application.Selection.Range.Duplicate;
            range.Collapse(WdCollapseDirection.wdCollapseEnd);

            bool isValidRange = IsWithinNormalText(range) && !IsWithInBookmark(range);
            if (isValidRange)
            {
                synchronizer.SynchronizeElements(GetNearbyBookmarks(range), new Business.Synchronizer.SynchronizationContext(0), "");

                if (range.Start == 0)
                    range.InsertParagraphBefore();

                PrepareTableStyles();

                StartCustomUndoRecord();

                // Added without the wrapper, under table.BookmarkID as given; UpdateTable then
                // fills in the text.
                document.Bookmarks.Add(table.BookmarkID, range);

                UpdateTable(table);

                synchronizer.SynchronizeTable(table, new Business.Synchronizer.SynchronizationContext(0), true);

                EndCustomUndoRecord();
            }

            return isValidRange;
        }

        /// <summary>
        /// Rebuilds the table's text inside its bookmark: the title, an optional pre-text, one line
        /// per evidence from TableEntryPattern and an optional post-text, each becoming one
        /// paragraph. Text is written only when it differs from the current bookmark text. Styles
        /// and hyperlinks are rewritten only when the text changed or when they differ, so an
        /// unchanged table gets no text or style writes, apart from re-marking the bookmark.
        /// </summary>
        public void UpdateTable(Data.Table table)
        {
            using (var bookmarkWrapper = new BookmarksWrapper(document.Bookmarks))
            {
                // Throws if table.BookmarkID names no bookmark.
                Range range = bookmarkWrapper.Bookmarks[table.BookmarkID].Range.Duplicate;
                var evidences = controller.GetTableElements(table);
                // The capacity assumes 100 characters per entry; it only affects allocation.
                var bld = new System.Text.StringBuilder(evidences.Count * 100);

                bld.AppendLine(table.Title);
                if (!string.IsNullOrWhiteSpace(table.PreTableText))
                    bld.AppendLine(table.PreTableText);

                foreach (var evidence in evidences)
                    bld.AppendLine(Business.Utilities.GetString(evidence, table.TableEntryPattern, controller.Data, false, 0));

                if (!string.IsNullOrWhiteSpace(table.PostTableText))
                    bld.AppendLine(table.PostTableText);

                // Trim drops the newline appended after the last line, along with any outer
                // whitespace.
                string text = bld.ToString().Trim();
                bool textchanged = text != range.Text;
                if (textchanged)
                    range.Text = text;

                // numberOfParagraphs is the 1-based index of the paragraph being styled.
                int numberOfParagraphs = 1;
                int lastParagraph = range.Paragraphs.Count;
                // lastParagraph marks the first index past the entry lines. Example: a title, a
                // pre-text, three entries and no post-text make 5 paragraphs, so lastParagraph
                // becomes 6 and the loop visits 3, 4 and 5. With a post-text there are 6
                // paragraphs, lastParagraph stays 6, and paragraph 6 gets the post-text style.
                if (string.IsNullOrWhiteSpace(table.PostTableText))
                    lastParagraph++; //correcting number

                var paragraphs = range.Paragraphs;
                var para = paragraphs[numberOfParagraphs];
                var style = para.Style as Style;
                var correct = GetStyle(table.TitleStyle);
                // EqualsOnServer compares the styles on the COM side rather than as .NET proxy
                // objects.
                if (textchanged || ((COMObject)style).EqualsOnServer(correct) == false)
                {
                    para.Style = correct;
                }
                ++numberOfParagraphs;

                if (!string.IsNullOrWhiteSpace(table.PreTableText)) //PreTableText starts _after_ Title
                {
                    para = paragraphs[numberOfParagraphs];
                    style = para.Style as Style;
                    correct = GetStyle(table.PreTableTextStyle);
                    if (textchanged || ((COMObject)style).EqualsOnServer(correct) == false)
                    {
                        para.Style = correct;
                    }
                    ++numberOfParagraphs;
                }

                int index = 0;
                int oldNOP = numberOfParagraphs;

                // The paragraph order must match the order returned by GetTableElements, since
                // evidences[index] is paired with the current paragraph.
                while (numberOfParagraphs < lastParagraph)
                {
                    if (evidences[index].File.Source != null) //check file that _should_ be there
                    {
                        para = range.Paragraphs[numberOfParagraphs];
                        var paraRange = para.Range.Duplicate;
                        string address = controller.GetFileLink(evidences[index]);
                        // Hyperlinks[1] is the first link in the paragraph, and only its address
                        // is compared with controller.GetFileLink.
                        if (textchanged || paraRange.Hyperlinks.Count < 1 || paraRange.Hyperlinks[1].Address != address)
                        { //textchanged or wrong file => trim whitespaces => add hyperlink 
                            CollapseRangeToText(paraRange, SingletonProvider.LineControlWhitespaces);
                            document.Hyperlinks.Add(paraRange, address);
                        }
                    }

                    ++numberOfParagraphs;
                    ++index;
                }

                if (oldNOP == numberOfParagraphs + 1)
                {
                    para = range.Paragraphs[numberOfParagraphs];
                    style = para.Range.Style as Style;
                    if (textchanged || style.NameLocal != "JalneTroLAW.TableCharacterStyle")
                        para.Range.Style = "JalneTroLAW.TableCharacterStyle";

                    style = para.Style as Style;
                    correct = GetStyle(table.TableStyle);
                    if (textchanged || style.NameLocal != correct.NameLocal)
                        para.Style = correct;
                }
                else if (oldNOP < numberOfParagraphs)
                {
                    // When there is at least one entry, a single range from the first to the last
                    // entry paragraph gets the table character style first and then the paragraph
                    // style from table.TableStyle.
                    Range Evidences = document.Range(range.Paragraphs[oldNOP].Range.Start, range.Paragraphs[numberOfParagraphs - 1].Range.End);
                    style = Evidences.Style as Style;
                    if (textchanged || style.NameLocal != "JalneTroLAW.TableCharacterStyle")
                        Evidences.Style = "JalneTroLAW.TableCharacterStyle";

                    style = Evidences.Style as Style;
                    correct = GetStyle(table.TableStyle);
                    if (textchanged || !((COMObject)style).EqualsOnServer(correct))
                        Evidences.Style = correct;
                }


                // The post-text paragraph is the one right after the entries, at
                // numberOfParagraphs.
                if (!string.IsNullOrWhiteSpace(table.PostTableText))
                {
                    para = paragraphs[numberOfParagraphs];
                    style = para.Style as Style;
                    correct = GetStyle(table.PostTableTextStyle);
                    if (textchanged || ((COMObject)style).EqualsOnServer(correct) == false)
                    {
                        para.Style = correct;
                    }
                    ++numberOfParagraphs;
                }

                //mark
                MarkWithBookmark(table, table.BookmarkID, range);
                // The start and end after all edits are recorded on the table; MarkWithBookmark
                // above has re-added the bookmark over the same range.
                table.StartIndex = range.Start;
                table.EndIndex = range.End;
            }
        }

        /// <summary>
        /// Built-in styles are looked up by their enum index, so the lookup works whatever their
        /// local name is; other styles are looked up by local name, which throws if the name is
        /// missing.
        /// </summary>
        private Style GetStyle(StyleRef styleRef)
        {
            if (styleRef.IsBuiltInStyle)
                return document.Styles[styleRef.BuiltInStyle];
            else
                return document.Styles[styleRef.NameLocal];
        }

        /// <summary>
        /// In Word, adding a bookmark under an existing name moves it to the new range. The lookup
        /// entry is likewise inserted or replaced, so the method can be called again for the same
        /// table.
        /// </summary>
        public void MarkWithBookmark(Data.Table table, string bookmarkID, Range range)
        {
            using (Bookmarks bookmarks = document.Bookmarks)
            {
                bookmarks.Add(bookmarkID, range);
                if (!controller.BookmarkToTableLookup.ContainsKey(bookmarkID))
                    controller.BookmarkToTableLookup.Add(bookmarkID, table);
                else
                    controller.BookmarkToTableLookup[bookmarkID] = table;
            }
        }

        /// <summary>
        /// Writes one entry as three tab-separated parts, here named line, prefixString and
        /// suffixString. It gives each part a character style and the whole entry the base
        /// paragraph style, then trims the range and re-marks the bookmark. Which patterns fill the
        /// parts depends on whether identifier is the evidence's first occurrence.
        /// </summary>
        public void UpdateEvidence(Data.Evidence evidence, BookmarkIdentifier identifier)
        {
            using (var bookmarkWrapper = new BookmarksWrapper(document.Bookmarks))
            {
                Range range = bookmarkWrapper.Bookmarks[identifier.BookmarkID].Range.Duplicate;

                string prefix;
                string suffix;
                string dummy;
                string parentalPattern;
                // The patterns come back as prefix, suffix, dummy and parentalPattern. Below, line
                // uses prefix, prefixString uses suffix and suffixString uses dummy, and the last
                // argument passed to GetString is 0 or 1.
                controller.GetCorrectPattern(evidence, evidence.Occurrences[0] == identifier, out prefix, out suffix, out dummy, out parentalPattern);

                string line = Business.Utilities.GetString(evidence, prefix, controller.Data, false, 0);

                // With GroupEvidence on, line is left empty when the paragraph before this entry
                // is non-blank and uses the evidence base style, so in a run of adjacent entries
                // only the first carries it. When there is no previous paragraph, line is kept.
                if (controller.Data.GroupEvidence)
                {
                    var paragraph = range.Paragraphs[1]; paragraph = paragraph.Previous();
                        Style paraStyle = null;

                    if (paragraph != null) paraStyle = paragraph.Style as Style;
                    if (paragraph != null && !string.IsNullOrWhiteSpace(paragraph.Range.Text) && paraStyle.NameLocal == "JalneTroLAW.EvidenceBaseStyle")
                        line = "";
                }

                string prefixString = Business.Utilities.GetString(evidence, suffix, controller.Data, true, 0), suffixString = Business.Utilities.GetString(evidence, dummy, controller.Data, true, 1);
                string finalString = line + "\t" + prefixString + "\t" + suffixString;
                // The text is written only when it differs, so an unchanged entry causes no text
                // edit.
                if (range.Text != finalString)
                    range.Text = finalString;

                // Example: a line of length 4 starting at 200 gives 200..204, which is then
                // trimmed of whitespace. The suffix range is counted back from the end the same
                // way, and the name part is whatever lies between the two.
                Range prefixRange = document.Range(range.Start, range.Start + line.Length);
                CollapseRangeToText(prefixRange, new char[0]);

                Range suffixRange = document.Range(range.End - suffixString.Length, range.End);
                CollapseRangeToText(suffixRange, new char[0]);

                Range nameRange = document.Range(prefixRange.End, suffixRange.Start);

                if (evidence.File.Source != null) //Creating hyperlink 
                {
                    document.Hyperlinks.Add(suffixRange, controller.GetFileLink(evidence)); //create Hyperlink
                    // After the link is added, the suffix range is widened one character to the
                    // left, so the tab before it also gets the suffix style.
                    suffixRange.MoveStart(WdUnits.wdCharacter, -1);
                }
                else //Deleting hyperlinks
                {
                    // Index 1 is deleted repeatedly because each deletion shrinks the collection.
                    while (range.Hyperlinks.Count > 0)
                        range.Hyperlinks[1].Delete();
                }

                if ((range.Style as Style).NameLocal != "JalneTroLAW.EvidenceBaseStyle")
                    range.Style = "JalneTroLAW.EvidenceBaseStyle";

                if ((prefixRange.Style as Style).NameLocal != "JalneTroLAW.EvidencePrefixStyle")
                    prefixRange.Style = "JalneTroLAW.EvidencePrefixStyle";

                if ((nameRange.Style as Style).NameLocal != "JalneTroLAW.EvidenceTextStyle")
                    nameRange.Style = "JalneTroLAW.EvidenceTextStyle";

                if ((suffixRange.Style as Style).NameLocal != "JalneTroLAW.EvidenceSuffixStyle")
                    suffixRange.Style = "JalneTroLAW.EvidenceSuffixStyle";

                // The final bookmark excludes line-control whitespace at both ends of the written
                // text.
                CollapseRangeToText(range, SingletonProvider.LineControlWhitespaces);
                MarkWithBookmark(evidence, identifier, range);
            }
        }

        /// <summary>
        /// Reuses the existing bookmark or adds one, then sets its bounds to the range and stores
        /// the same positions in identifier's StartIndex and EndIndex. It also maps the bookmark
        /// name to the evidence in the controller, replacing any earlier entry.
        /// </summary>
        public void MarkWithBookmark(Data.Evidence evidence, BookmarkIdentifier identifier, Range range)
        {
            using (var bookmarkWrapper = new BookmarksWrapper(document.Bookmarks))
            {
                Bookmark bookmark;
                if (bookmarkWrapper.Bookmarks.Exists(identifier.BookmarkID))
                    bookmark = bookmarkWrapper.Bookmarks[identifier.BookmarkID];
                else
                    bookmark = bookmarkWrapper.Bookmarks.Add(identifier.BookmarkID, range);

                bookmark.Start = identifier.StartIndex = range.Start;
                bookmark.End = identifier.EndIndex = range.End;
                if (!controller.BookmarkToEvidenceLookup.ContainsKey(identifier.BookmarkID))
                    controller.BookmarkToEvidenceLookup.Add(identifier.BookmarkID, evidence);
                else
                    controller.BookmarkToEvidenceLookup[identifier.BookmarkID] = evidence;
            }
        }

        /// <summary>
        /// Shrinks the range to its trimmed text; with no characters given, the default whitespace
        /// Trim is used. Example: text "  ab " at start 100 trims to "ab" at offset 2, so the range
        /// becomes 102 to 104. All-whitespace text trims to "", IndexOf returns 0, and the range
        /// collapses to its start. Null text leaves the range unchanged.
        /// </summary>
        void CollapseRangeToText(Range range, params char[] charsToTrim)
        {
            string text = range.Text;
            if (text == null)
                return;

            string trimmed;
            if (charsToTrim.Length == 0) trimmed = text.Trim();
            else trimmed = text.Trim(charsToTrim);

            int start = range.Start + text.IndexOf(trimmed);
            int end = start + trimmed.Length;
            range.SetRange(start, end);
        }

        /// <summary>
        /// Prepares the table styles first and then the evidence styles; the evidence step throws
        /// through CheckOfferOfEvidenceStyles if the base style is missing.
        /// </summary>
        public void PrepareAllStyles()
        {
            PrepareTableStyles();
            PrepareOfferOfEvidenceStyles();
        }

        /// <summary>
        /// Trims line-control whitespace from the bookmarked range, replaces only the remaining
        /// text, and re-marks the bookmark over the new text, so that whitespace ends up outside
        /// the bookmark.
        /// </summary>
        public void UpdateBookmarkText(Data.Evidence parent, BookmarkIdentifier bookmark, string text)
        {
            using (var bookmarkWrapper = new BookmarksWrapper(document.Bookmarks))
            {
                Range range = bookmarkWrapper.Bookmarks[bookmark.BookmarkID].Range.Duplicate;

                CollapseRangeToText(range, SingletonProvider.LineControlWhitespaces);

                range.Text = text;

                MarkWithBookmark(parent, bookmark, range);
            }
        }

        public void SaveDocument()
        {
            try
            {
                document.Save();
            }
            catch
            {
                //saving did not work out. However, Word will ask another time if it is the end of the story and you want to save
            }
        }

        /// <summary>
        /// Writes a PDF or XPS file named after the document into directory and returns its path;
        /// any other format returns null without exporting. The cast to WdExportFormat relies on
        /// OutputFormat's PDF and XPS values matching Word's values.
        /// </summary>
        public string Export(string directory, Data.OutputFormat format, bool openAfterExport)
        {
            string fileName = Path.GetFileNameWithoutExtension(document.FullName);
            fileName = Path.Combine(directory, fileName);

            if (format == Data.OutputFormat.PDF ||
                format == Data.OutputFormat.XPS)
            {
                if (format == Data.OutputFormat.PDF)
                    fileName = fileName + ".pdf";
                else
                    fileName = fileName + ".xps";

                // Opening an existing target for writing and closing it at once throws before the
                // export when the file is locked or read-only, and it leaves the file's content as
                // it was.
                if (File.Exists(fileName))
                {
                    using (FileStream fstream = File.OpenWrite(fileName))
                        fstream.Close();
                }

                document.ExportAsFixedFormat(fileName, (WdExportFormat)format, openAfterExport);
                return fileName;
            }

            return null;
        }

        /// <summary>
        /// Reads and writes Word's setting directly, unlike the temporary change made by
        /// BookmarksWrapper.
        /// </summary>
        public bool ShowHiddenBookmarks
        {
            get
            {
                return document.Bookmarks.ShowHidden;
            }
            set
            {
                document.Bookmarks.ShowHidden = value;
            }
        }

        /// <summary>
        /// Exposed as an int; 1 is Word's value for sorting by location, which
        /// WdBookmarkSortBy_wdSortByLocation also returns.
        /// </summary>
        public int BookmarksDefaultSorting
        {
            get
            {
                return (int)document.Bookmarks.DefaultSorting;
            }

            set
            {
                document.Bookmarks.DefaultSorting = (NetOffice.WordApi.Enums.WdBookmarkSortBy)value;
            }
        }

        public int WdBookmarkSortBy_wdSortByLocation { get { return 1; } }

        public bool BookmarkExists(string bookMarkName)
        {
            using (var bookmarkWrapper = new BookmarksWrapper(document.Bookmarks))
            {
                return bookmarkWrapper.Bookmarks.Exists(bookMarkName);
            }
        }

        /// <summary>
        /// Reports the bookmark's positions, or 0 and 0 when it is missing. With a predicate, a
        /// bookmark whose start or end falls inside a deleted range counts as missing, although
        /// start and end are still set.
        /// </summary>
        public bool BookmarkExists(string bookMarkName, out int start, out int end, Func<int, bool> isWithinDeletedRange)
        {
            using (var bookmarkWrapper = new BookmarksWrapper(document.Bookmarks))
            {
                start = end = 0;
                bool exists = bookmarkWrapper.Bookmarks.Exists(bookMarkName);
                if (exists)
                {
                    Bookmark bookmark = bookmarkWrapper.Bookmarks[bookMarkName];
                    start = bookmark.Start;
                    end = bookmark.End;
                    exists = isWithinDeletedRange == null || (!isWithinDeletedRange(start) && !isWithinDeletedRange(end));
                }

                return exists;
            }
        }

        /// <summary>
        /// Returns the names of all bookmarks, hidden ones included, that collide with the range
        /// widened by one paragraph on each side, as decided by controller.CheckCollision. The
        /// HashSet keeps the names unique.
        /// </summary>
        public IEnumerable<string> GetNearbyBookmarks(Range input)
        {
            var result = new HashSet<string>();

            using (Range range = input.Duplicate)
            using (var bookmarkWrapper = new BookmarksWrapper(document.Bookmarks))
            {
                // next receives the paragraph before the range and previous the paragraph after
                // it; a null side, at the start or end of the story, leaves that bound unchanged.
                Range next = range.Previous(WdUnits.wdParagraph, 1);
                Range previous = range.Next(WdUnits.wdParagraph, 1);

                range.SetRange(next == null ? range.Start : next.Start, previous == null ? range.End : previous.End);

                // Walks every bookmark in the document, so the cost grows with the number of
                // bookmarks.
                foreach (Bookmark bookmark in bookmarkWrapper.Bookmarks)
                {
                    if (controller.CheckCollision(bookmark.Start, bookmark.End, range.Start, range.End))
                        result.Add(bookmark.Name);
                }
            }

            return result;
        }

        /// <summary>
        /// Throws if bookmarkID names no bookmark.
        /// </summary>
        public IEnumerable<string> GetNearbyBookmarks(string bookmarkID)
        {
            using (var bookmarkWrapper = new BookmarksWrapper(document.Bookmarks))
            {
                Range input = bookmarkWrapper.Bookmarks[bookmarkID].Range;
                return GetNearbyBookmarks(input);
            }
        }

        /// <summary>
        /// Works like GetAllParagraphStyleNames, but for character styles.
        /// </summary>
        public IEnumerable<string> GetAllCharacterStyleNames()
        {
            using (Styles styles = document.Styles)
            {
                List<string> names = new List<string>(styles.Count);

                foreach (Style style in styles)
                {
                    if (style.Type == WdStyleType.wdStyleTypeCharacter)
                        names.Add(style.NameLocal);
                }

                return names;
            }
        }

        /// <summary>
        /// Selects the Bookmark with the given ID.
        /// </summary>
        public void SelectBookmark(string bookmarkID)
        {
            using (var bookmarkWrapper = new BookmarksWrapper(document.Bookmarks))
            {
               bookmarkWrapper.Bookmarks[bookmarkID].Select();
            }
        }

        /// <summary>
        /// When the selection is inside a text box, selects the anchor of the first shape in the
        /// selection; selections in other stories are left alone.
        /// </summary>
        public void LeaveTextFrame()
        {
            Selection selection = document.Application.Selection;

            if (selection.StoryType == WdStoryType.wdTextFrameStory)
                if (selection.ShapeRange.Count > 0 && selection.ShapeRange.First().Anchor != null)
                    selection.ShapeRange.First().Anchor.Select();
        }
        
        public void GetSelection(out int selectionStart, out int selectionEnd)
        {
            Selection selection = document.Application.Selection;
            selectionStart = selection.Start;
            selectionEnd = selection.End; 
        }

        public void SetSelection(int selectionStart, int selectionEnd)
        {
            Selection selection = document.Application.Selection;
            selection.Start = selectionStart;
            selection.End = selectionEnd;
        }

        /// <summary>
        /// Highlights every match of expression on screen through Find.HitHighlight; ClearHighlight
        /// removes the highlighting.
        /// </summary>
        public void Highlight(string expression)
        {
            document.Application.Selection.Find.HitHighlight(expression);
        }

        public void ClearHighlight()
        {
            document.Application.Selection.Find.ClearHitHighlight();
        }

        /// <summary>
        /// Selects the next or previous bookmark of the evidence relative to the current selection.
        /// Occurrences and cross references are taken together and ordered by start position, and
        /// bookmarks no longer in the document are skipped.
        /// </summary>
        public void MarkNextBookmark(Data.Evidence evidence, bool forward)
        {
            using (var bookmarkWrapper = new BookmarksWrapper(document.Bookmarks))
            {
                List<Bookmark> bookmarks = new List<Bookmark>();

                foreach (var bm in evidence.Occurrences)
                    if (bookmarkWrapper.Bookmarks.Exists(bm.BookmarkID))
                        bookmarks.Add(bookmarkWrapper.Bookmarks[bm.BookmarkID]);
                foreach (var bm in evidence.CrossReferences)
                    if (bookmarkWrapper.Bookmarks.Exists(bm.BookmarkID))
                        bookmarks.Add(bookmarkWrapper.Bookmarks[bm.BookmarkID]);

                bookmarks = bookmarks.OrderBy(bs => bs.Start).ToList();

                int selStart;
                int selEnd;
                GetSelection(out selStart, out selEnd);

                // pos is the first bookmark that starts after the selection start;
                // posGreaterSelStart is the first one that encloses the selection.
                int pos = bookmarks.FindIndex(bs => bs.Start > selStart);
                int posGreaterSelStart = bookmarks.FindIndex(bs => bs.Start <= selStart && bs.End >= selEnd);

                Bookmark bookmarkToSelect = null;

                if (forward)
                {
                    // Going forward wraps to the first bookmark when none starts after the
                    // selection.
                    if (pos == -1 && bookmarks.Count > 0)
                        bookmarkToSelect = bookmarks[0];
                    else if (pos > -1)
                        bookmarkToSelect = bookmarks[pos];
                }
                else
                {
                    // Backward: pos-1 is the bookmark at or before the selection, so pos-2 is
                    // chosen. Example: starts of 10, 50 and 90 with the selection at 50 give pos
                    // 2, and the bookmark at 10 is selected. When nothing starts after the
                    // selection, the last bookmark is chosen, or the second-to-last if one
                    // encloses the selection. pos 1 wraps to the last, and pos 0 selects nothing.
                    if (pos == -1 && bookmarks.Count > 0)
                    {
                        if (posGreaterSelStart == -1)
                            bookmarkToSelect = bookmarks[bookmarks.Count - 1];
                        else if (bookmarks.Count > 1)
                            bookmarkToSelect = bookmarks[bookmarks.Count - 2];
                    }
                    else if (pos > 1)
                        bookmarkToSelect = bookmarks[pos - 2];
                    else if (pos == 1 && bookmarks.Count > 0)
                    {
                        bookmarkToSelect = bookmarks[bookmarks.Count - 1];
                    }
                }

                if (bookmarkToSelect != null)
                    bookmarkToSelect.Select();
            }
        }

        /// <summary>
        /// Reads a separate part that has its own namespace; returns null when the document has
        /// none.
        /// </summary>
        public JalneTroDocumentPart GetJalneTroPart()
        {
            NetOffice.OfficeApi.CustomXMLPart docSettingsPart = ((IEnumerable<NetOffice.OfficeApi.CustomXMLPart>)document.CustomXMLParts).FirstOrDefault(x => x.NamespaceURI == "http://schema.jalnetro.com/JalneTroDocumentPart/1");

            JalneTroDocumentPart part = null;
            if (docSettingsPart != null)
                part = XmlHelper.DeserializeNotStrict<JalneTroDocumentPart>(docSettingsPart.XML);

            return part;
        }

        public string GetWordML()
        {
            return document.WordOpenXMLSafe();
        }

        /// <summary>
        /// Adds 1000 evidence entries with random category, type and language to the data only,
        /// without bookmarks. It then runs 1000 rounds that each type a line at the selection with
        /// a probability of 0.4, about 400 lines on average.
        /// </summary>
        public void PerformanceTest()
        {
            //Performance test. Stresses OFE document with a large amount of entries to test scalability.
            OfferOfEvidenceDataRoot data = controller.Data;

            string type, category, submitter = Business.Utilities.GetCurrentUserName();
            int UL = 1000;


            for (int i = 0; i < UL; i++)
            {
                // Throws if the data has no categories, types or languages, because Next(0)
                // returns 0 and indexing an empty list fails.
                category = data.Categories[RandomEx.R.Next(data.Categories.Count)];
                type = data.Types[RandomEx.R.Next(data.Types.Count)].Name;

                Data.Evidence evidence = new Data.Evidence()
                {
                    Category = category,
                    CreationTime = DateTime.Now,
                    LastEdited = DateTime.Now,
                    Creator = submitter,
                    LastEditedBy = submitter,
                    ID = Guid.NewGuid(),
                    Number = controller.GetFreeNumber(type, category),
                    Prefix = "",
                    Suffix = "",
                    Text = new Data.EvidenceText()
                    {
                        Language = data.Languages[RandomEx.R.Next(data.Languages.Count)]
                    },
                    Type = type,
                    DatePrefix = data.DatePrefix
                };

                data.AllEvidence.Add(evidence);
            }

            for (int i = 0; i < UL; ++i)
            {
                if (RandomEx.R.NextDouble() > 0.6)
                {
                    document.Application.Selection.Range.Text = "jhsdfjhsdfjhsdfsdfj" + "\n";
                    document.Application.Selection.Collapse(WdCollapseDirection.wdCollapseEnd);
                }
            }
        }

        public IntPtr GetDocumentWindowHwnd()
        {
            return WindowHandleHelper.GetWindowHandle(document);
        }

        /// <summary>
        /// Returns the property object itself, not its Value, unlike TryGetDocumentProperty.
        /// </summary>
        public object GetDocumentProperty(string name)
        {
            var customDocumentProperties = (NetOffice.OfficeApi.DocumentProperties)document.CustomDocumentProperties;

            return customDocumentProperties[name];
        }

        /// <summary>
        /// A missing name shows up as an exception from the indexer, which is turned into false.
        /// </summary>
        public bool TryGetDocumentProperty(string name, out object value)
        {
            value = null;
            var customDocumentProperties = (NetOffice.OfficeApi.DocumentProperties)document.CustomDocumentProperties;

            try
            {
                value = customDocumentProperties[name].Value;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Updates the value when the property exists; otherwise the failed assignment leads to
        /// Add, with LinkToContent false and the given type.
        /// </summary>
        public void SetDocumentProperty(string name, object value, NetOffice.OfficeApi.Enums.MsoDocProperties type)
        {
            var customDocumentProperties = (NetOffice.OfficeApi.DocumentProperties)document.CustomDocumentProperties;

            try
            {
                customDocumentProperties[name].Value = value;
            }
            catch
            {
                customDocumentProperties.Add(name, false, type, value);
            }
        }

        /// <summary>
        /// A built-in reference resolves to the style's name in the document's language; a custom
        /// reference returns its stored name without touching the document.
        /// </summary>
        public string GetStyleName(StyleRef styleRef)
        {
            if (styleRef.IsBuiltInStyle)
            {
                NetOffice.WordApi.Style style = document.Styles[styleRef.BuiltInStyle];
                return style.NameLocal;
            }
            else
            {
                return styleRef.NameLocal;
            }
        }

        /// <summary>
        /// Throws if nameLocal is not a style of the document. A built-in style becomes an
        /// index-based reference when its index can be found; otherwise, and for custom styles, the
        /// name is stored.
        /// </summary>
        public StyleRef GetStyleRef(string nameLocal)
        {
            if (document.Styles[nameLocal].BuiltIn)
            {
                try
                {
                    return new StyleRef(BuiltInStyleDictionary.GetBuiltInStyleIndexDynamic(nameLocal, document));
                }
                catch
                {
                    // Reserved for potential future use in case there is no local representation of an Office built-in style
                }
            }

            return new StyleRef(nameLocal);
        }

        public void SetDocumentAsUnsaved()
        {
            document.Saved = false;
        }

        /// <summary>
        /// Only the first of nested calls opens Word's custom undo record, and only on Office 2010
        /// or newer; the counter is kept either way. Each call needs a matching
        /// EndCustomUndoRecord, and the insert methods pair the two around their edits.
        /// </summary>
        public void StartCustomUndoRecord()
        {
            lock (customUndoRecordSyncRoot)
            {
                if (customUndoRecordCount == 0 && JalneTro.AddIn.Shared.AddInBase.OfficeVersion.IsOffice2010OrHigher)
                    document.Application.UndoRecord.StartCustomRecord();

                customUndoRecordCount++;
            }
        }

        /// <summary>
        /// force sets the depth to zero, so the record closes whatever the nesting.
        /// </summary>
        public void EndCustomUndoRecord(bool force = false)
        {
            lock (customUndoRecordSyncRoot)
            {
                customUndoRecordCount--;
                if (force)
                    customUndoRecordCount = 0;

                if (customUndoRecordCount == 0 && JalneTro.AddIn.Shared.AddInBase.OfficeVersion.IsOffice2010OrHigher)
                    document.Application.UndoRecord.EndCustomRecord();
            }
        }

        /// <summary>
        /// Uses the same counting scheme for ScreenUpdating, so a nested Stop does not touch Word.
        /// </summary>
        public void StopScreenUpdating()
        {
            lock (screenUpdatingSyncRoot)
            {
                if (screenUpdatingCount == 0)
                    document.Application.ScreenUpdating = false;
                screenUpdatingCount++;
            }
        }

        /// <summary>
        /// LoadData's error handler calls this once to release one level.
        /// </summary>
        public void RestartScreenUpdating(bool force = false)
        {
            lock (screenUpdatingSyncRoot)
            {
                screenUpdatingCount--;
                if (force)
                    screenUpdatingCount = 0;

                if (screenUpdatingCount == 0)
                    document.Application.ScreenUpdating = true;
            }
        }

        /// <summary>
        /// Reports the start and end of every tracked deletion in the main text through addToList;
        /// other revision types and other stories are skipped.
        /// </summary>
        public void GenerateDeletedRevisionList(Action<int, int> addToList)
        {
            using (var revisions = document.Revisions)
            {
                int count = revisions.Count;
                if (count > 0)
                {
                    // The wait dialog message is changed only when there are revisions.
                    WaitDialogController.SetMessage(Resources.GatheringRevisionInformation, true);

                    foreach (Revision revision in revisions)
                    {
                        Range range = revision.Range;
                        if (revision.Type == WdRevisionType.wdRevisionDelete && range.StoryType == WdStoryType.wdMainTextStory)
                        {
                            addToList(range.Start, range.End);
                        }

                      // Each revision proxy is released after use, so COM references do not pile
                      // up over many revisions.
                      revision.Dispose();
                    }
                }
            }
        }
    }
}
