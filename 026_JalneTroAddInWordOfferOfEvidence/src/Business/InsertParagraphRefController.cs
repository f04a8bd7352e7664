/*
 * Searches a Word document for a term on a background thread and returns the matching paragraphs
 * to the caller in batches, each with an excerpt built around the match. When the term is a whole
 * number, a parallel task also looks for the margin shape showing that paragraph number. Both
 * report through the same callback. The fields stop and t connect FindAsync with Stop: the search
 * loop checks stop before each Find step, and Stop sets it and joins t. InsertPRef inserts text
 * around a bookmark cross-reference to a paragraph's margin number, and first creates the margin
 * when the paragraph has no bookmark yet.
 */
using NetOffice.WordApi;
using NetOffice.WordApi.Enums;
using JalneTro.AddIn.Word.OfferOfEvidence.ViewModel;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Business
{
    public class InsertParagraphRefController
    {
        Document doc;
        ParagraphNumberingController paragraphNumberingController;
        Controller controller;
        DocumentController docController;

        public InsertParagraphRefController(Document doc, ParagraphNumberingController paragraphNumberingController, Controller controller, DocumentController docController)
        {
            this.doc = doc;
            this.paragraphNumberingController = paragraphNumberingController;
            this.controller = controller;
            this.docController = docController;
        }

        /// <summary>
        /// Volatile, because Stop writes it from the caller's thread while the search thread reads
        /// it.
        /// </summary>
        volatile bool stop = false;
        /// <summary>
        /// Every FindAsync call replaces this, so Stop only joins the thread of the latest search.
        /// </summary>
        Thread t = null;

        public void FindAsync(string searchTerm, bool allParagraphs, Action<IEnumerable<ParagraphViewModel>> callback, Action finishedCallback)
        {
            // Cleared here so that a Stop from an earlier search does not end this one at once.
            stop = false;
            t = new Thread(() =>
            {
                docController.StopScreenUpdating();
                // The caller's selection is saved here and selected again in finally, together
                // with turning screen updating back on, even when the search throws.
                var origin = doc.Application.Selection.Range;
                try
                {
                    HashSet<int> deletedRanges = new HashSet<int>();
                    // Every character position from a to b inclusive is recorded. A paragraph
                    // whose start or end falls inside a deleted revision is then skipped by both
                    // searches.
                    docController.GenerateDeletedRevisionList((a, b) => { for (int i = a; i <= b; i++) deletedRanges.Add(i); });
                    // The term is lowercased and cut to its first 255 characters. The same
                    // shortened term is used for Find, for the regex and for the number test.
                    searchTerm = searchTerm.ToLower().Substring(0, Math.Min(255, searchTerm.Length));
                    int singleParagraphNumber = 0;
                    bool isSingleNumber = false;
                    bool singleParagraphNumberFound = false;
                    ParagraphViewModel viewModel;
                    var results = new List<ParagraphViewModel>();
                    // A term such as "12" starts the number search. A term such as "12a" or "1.2"
                    // only runs the text search.
                    isSingleNumber = int.TryParse(searchTerm, out singleParagraphNumber);
                    Task singleChapterResultFinderTask = null;
                    //start task if needed
                    if (isSingleNumber)
                    {
                        // The task runs at the same time as the Find loop below, so the callback
                        // can be called from two threads.
                        singleChapterResultFinderTask = new Task(() => { FindNumberedParagraph(singleParagraphNumber, callback, ref singleParagraphNumberFound, deletedRanges); });
                        singleChapterResultFinderTask.Start();
                    }

                    // Find stops at every hit, so several hits in one paragraph would otherwise
                    // list that paragraph more than once. The first hit's paragraph start is kept
                    // and later hits are dropped.
                    HashSet<int> paragraphStarts = new HashSet<int>();//avoid duplicates
                    string docText = doc.Content.Text;
                    // The regex is used only to find where the match sits inside a paragraph's
                    // text for the excerpt. Word's Find decides which paragraphs count as hits.
                    var regex = new Regex(Regex.Escape(searchTerm), RegexOptions.IgnoreCase);
                    Paragraph paragraph;
                    Range range;
                    var searchRange = doc.Content;
                    var find = searchRange.Find;
                    DateTime lastUpdate = DateTime.Now;
                    // Each successful Execute shrinks searchRange to the text it found, so the
                    // next call continues after that hit. The loop ends when nothing more is found
                    // or when Stop sets the flag.
                    while (!stop && find.Execute(searchTerm))
                    {
                        paragraph = searchRange.Paragraphs.First();
                        range = paragraph.Range;
                        if (!paragraphStarts.Add(range.Start) || deletedRanges.Contains(range.Start) || deletedRanges.Contains(range.End))
                        {
                            paragraph.Dispose();
                            continue;//skip duplicates and deleted parargaphs
                        }

                        viewModel = new ParagraphViewModel();
                        string displayNumber;
                        // When the paragraph has no margin content, DisplayNumber keeps its
                        // default value.
                        if (paragraphNumberingController.TryGetParagraphMarginContent(paragraph, out displayNumber))
                        {
                            viewModel.DisplayNumber = displayNumber;
                        }
                        viewModel.Paragraph = paragraph;
                        string partBefore, highlightedPart, partAfter;
                        try
                        {
                            GetEllipsisBeforeAndAfterMatch(regex, 240, range.Text, out partBefore, out highlightedPart, out partAfter);
                        }
                        catch (InvalidOperationException)
                        {
                            // Find matched text that the regex does not see; show the start of the paragraph instead.
                            string paragraphText = range.Text ?? "";
                            partBefore = paragraphText.Substring(0, Math.Min(240, paragraphText.Length));
                            highlightedPart = "";
                            partAfter = paragraphText.Length > 240 ? "..." : "";
                        }
                        viewModel.TextExcerptBefore = partBefore;
                        viewModel.TextExcerptHighlighted = highlightedPart;
                        viewModel.TextExcerptAfter = partAfter;
                        results.Add(viewModel);
                        // A batch goes out only when the Seconds part of the elapsed time is above
                        // 1. A copy is passed on, so the callback still has its own list after
                        // results is cleared.
                        if (results.Count > 0 && (DateTime.Now - lastUpdate).Seconds > 1)
                        {
                            callback(results.ToList());
                            results.Clear();
                            lastUpdate = DateTime.Now;
                        }
                    }
                    // Whatever the timed batches did not send goes out here, so no result is lost.
                    if (results.Count > 0)
                    {
                        callback(results.ToList());
                        results.Clear();
                    }
                    // Waiting here makes the number result arrive before finishedCallback.
                    if (isSingleNumber)
                        singleChapterResultFinderTask.Wait();//wait for single chapter result to be loaded
                    finishedCallback();
                }
                finally
                {
                    origin.Select();
                    docController.RestartScreenUpdating(false);
                }
            });
            // A background thread does not keep the process running if the add-in shuts down
            // during a search.
            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// Builds an excerpt of at most maximumLength characters, with the match in the middle. For
        /// example, with 240 characters, a 10-character match at index 200 leaves 115 on each side.
        /// The text before becomes "..." plus input[88..200), 115 characters. The text after
        /// becomes 112 characters plus "...", when that many are left. A match with no result
        /// throws, and FindAsync catches it.
        /// </summary>
        private void GetEllipsisBeforeAndAfterMatch(Regex regex, int maximumLength, string input, out string partBefore, out string highlightedPart, out string partAfter)
        {
            var match = regex.Match(input);
            if (match.Success)
            {
                highlightedPart = match.Value;
                if (highlightedPart.Length > maximumLength)
                {
                    // A match longer than the limit is cut on its own. For example, a
                    // 300-character match becomes "..." plus 234 characters plus "...", which is
                    // exactly 240.
                    highlightedPart = "..." + highlightedPart.Substring(0, maximumLength - 6) + "...";
                    partAfter = "";
                    partBefore = "";
                    return;
                }
                else
                {
                    int charactersBefore = (maximumLength - highlightedPart.Length) / 2;
                    int start = Math.Max(0, match.Index - charactersBefore);
                    int length = match.Index - start;
                    if (match.Index > charactersBefore - 3)
                        partBefore = "..." + input.Substring(start + 3, length - 3);
                    else
                        partBefore = input.Substring(start, length);

                    start = match.Index + match.Length;
                    if (input.Length - start > charactersBefore - 3)
                        partAfter = input.Substring(start, charactersBefore - 3) + "...";
                    else
                        partAfter = input.Substring(start, input.Length - start);
                    return;
                }

            }
            throw new InvalidOperationException("Regex has to return at least one match!");
        }

        /// <summary>
        /// Looks for the first margin shape whose trimmed text equals the number and whose anchor
        /// is not in a deleted revision. It reports that one paragraph with the first 120
        /// characters of its text, then returns. If no shape matches, the callback is never called.
        /// </summary>
        private void FindNumberedParagraph(int singleParagraphNumber, Action<IEnumerable<ParagraphViewModel>> callback, ref bool singleParagraphNumberFound, HashSet<int> deletedRanges)
        {
            int startPosition = controller.GetParagraphNumberingStart();
            doc.Bookmarks.ShowHidden = true;
            Trace.TraceInformation("Failed to find Margin via bookmark, slow search initiated. Give the user the advice to sync from time to time.");
            //start search at paragraphnumber
            startPosition = Math.Max(1, Math.Min(doc.Shapes.Count, singleParagraphNumber - startPosition));
            ParagraphViewModel model;
            Shape shape;
            Paragraph paragraph;
            for (int i = doc.Shapes.Count, x = startPosition; x <= i; x++)
            {
                shape = doc.Shapes[x];
                Range anchor = shape.Anchor;
                //skip deleted paragraphs
                if (!deletedRanges.Contains(anchor.Start) && !deletedRanges.Contains(anchor.End) && shape.TextFrame.TextRange.Text.Trim() == singleParagraphNumber.ToString())
                {
                    model = new ParagraphViewModel();
                    model.DisplayNumber = singleParagraphNumber.ToString();
                    model.Paragraph = paragraph = anchor.Paragraphs.First;
                    string extendedText = paragraph.Range.Text;
                    model.TextExcerptBefore = extendedText.Substring(0, Math.Min(120, extendedText.Length));
                    if (extendedText.Length > 120)
                        model.TextExcerptAfter = "...";
                    model.TextExcerptHighlighted = "";
                    callback(new ParagraphViewModel[] { model });
                    return;
                }
                shape.Dispose();
            }
            // This second pass wraps around and checks the shapes before the starting index, so
            // every shape is looked at once.
            for (int x = 1; x < startPosition; x++)
            {
                shape = doc.Shapes[x];
                Range anchor = shape.Anchor;
                //skip deleted paragraphs
                if (!deletedRanges.Contains(anchor.Start) && !deletedRanges.Contains(anchor.End) && shape.TextFrame.TextRange.Text.Trim() == singleParagraphNumber.ToString())
                {
                    model = new ParagraphViewModel();
                    model.DisplayNumber = singleParagraphNumber.ToString();
                    model.Paragraph = paragraph = anchor.Paragraphs.First;
                    string extendedText = paragraph.Range.Text;
                    model.TextExcerptBefore = extendedText.Substring(0, Math.Min(120, extendedText.Length));
                    if (extendedText.Length > 120)
                        model.TextExcerptAfter = "...";
                    model.TextExcerptHighlighted = "";
                    callback(new ParagraphViewModel[] { model });
                    return;
                }
                shape.Dispose();
            }
        }


        /// <summary>
        /// Waits for the search thread while it is alive; a thread that was never started is
        /// not joined.
        /// </summary>
        public void Stop()
        {
            // The search thread checks the flag before each Find step. Join therefore waits for
            // the current step, any final flush of results, and the wait for the number task.
            stop = true;
            if (t != null && t.IsAlive)
                t.Join();
        }

        public void InsertPRef(string pattern, Paragraph p)
        {
            // Everything up to finally is recorded as one custom undo entry. This includes
            // creating a margin when one is needed.
            docController.StartCustomUndoRecord();
            docController.StopScreenUpdating();
            try
            {
                // When the paragraph has no margin bookmark yet, any margin it already has is
                // removed, a new margin is formatted, and the bookmark is read again. The
                // selection is selected again afterwards, so the text still goes in at the
                // caller's cursor.
                if (!paragraphNumberingController.TryGetParagraphMarginBookmarkID(p, out string bookmark))
                {
                    var origin = doc.Application.Selection.Range;
                    if (paragraphNumberingController.IsParagraphFormattedWithMargin(p))
                        paragraphNumberingController.RemoveMarginsFromParagraph(p);
                    paragraphNumberingController.FormatParagraphWithMargin(p, false);
                    paragraphNumberingController.TryGetParagraphMarginBookmarkID(p, out bookmark);

                    origin.Select();
                }
                // The pattern is split only at its first "{0}". For example, "para. {0} ff."
                // becomes "para. " and " ff.", and a pattern with no placeholder gives a single
                // piece.
                string[] segments = pattern.Split(new[] { "{0}" }, 2, StringSplitOptions.None);
                int position = doc.Application.Selection.Start;
                if (segments.Length > 0)
                {
                    // Setting Text replaces the selection. The start and end are then both moved
                    // past the new text, so the cross-reference goes in after it.
                    doc.Application.Selection.Text = segments[0];
                    doc.Application.Selection.Start = doc.Application.Selection.End = position + segments[0].Length;
                }
                docController.LeaveTextFrame();
                // Inserts the bookmark's text, meaning the margin number, as a reference that Word
                // can update and that works as a hyperlink.
                doc.Application.Selection.InsertCrossReference(WdReferenceType.wdRefTypeBookmark, WdReferenceKind.wdContentText, bookmark, true);
                try
                {
                    doc.Application.Selection.Collapse(WdCollapseDirection.wdCollapseEnd);//Collapse seems to be necessary
                }
                catch { }

                // The text after the placeholder is typed after the reference, and the cursor is
                // left at its end.
                if (segments.Length > 1)
                {
                    position = doc.Application.Selection.Start;
                    doc.Application.Selection.Text = segments[1];
                    doc.Application.Selection.Collapse(WdCollapseDirection.wdCollapseEnd);
                    doc.Application.Selection.Start = doc.Application.Selection.End = position + segments[1].Length;
                }
            }
            finally
            {
                // Closing the undo record and restoring screen updating both happen in finally, so
                // they run even when an insertion step throws.
                docController.EndCustomUndoRecord(true);
                docController.RestartScreenUpdating(true);
            }
        }
    }
}
