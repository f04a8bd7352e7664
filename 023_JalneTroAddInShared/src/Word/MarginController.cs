/*
 * Adds small numbered text boxes beside Word paragraphs and later renumbers and repositions them.
 * Subclasses supply the margin styles, the offsets, the box text and the bookmark names. To format
 * a selection, each paragraph is checked and either a deleted margin revision is rejected or a new
 * text box is built through the protected FormatParagraphWithMargin, which gets its coordinates
 * from GetMarginPosition. UpdateMargins can first collect target positions with ObtainMarginInfo.
 * It then rewrites the document's WordOpenXML in chunks through UpdateWordML, carrying a running
 * number and a name-to-number map across chunks. Margin shapes are recognised by a name or
 * alternative-text prefix, and removal gathers shapes and bookmarks before asking about REF fields
 * that point to them.
 */
namespace JalneTro.AddIn.Shared.Word {

    using NetOffice.OfficeApi.Enums;
    using NetOffice.WordApi;
    using NetOffice.WordApi.Enums;
    using Application = NetOffice.WordApi.Application;
    using Style = NetOffice.WordApi.Style;

    using JalneTro.Core.WaitDialog;
    using JalneTro.DocumentEngine.Helpers;
    using JalneTro.Shared.Helper;

    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.Schema;
    using System.Xml.XPath;

    /// <summary>
    /// Base class for word margin generation. Provides the basic members used in margin generation using style based user settings.
    /// </summary>
    public abstract class MarginController {

        /// <summary>
        /// Gets the left margin style name.
        /// </summary>
        public string LeftMarginStyleName => this.leftMarginStyleName;

        /// <summary>
        /// Gets the right margin style name.
        /// </summary>
        public string RightMarginStyleName => this.rightMarginStyleName;

        /// <summary>
        /// Gets the margin shape bookmark prefix.
        /// </summary>
        public string MarginShapeBookmarkPrefix => marginShapeBookmarkPrefix;

        /// <summary>
        /// Gets the margin shape name prefix.
        /// </summary>
        public string MarginShapeNamePrefix => marginShapeNamePrefix;

        /// <summary>
        /// Size of a newly inserted margin text frame.
        /// </summary>
        protected Size size = new Size(35, 20);

        /// <summary>
        /// Standard horizontal margin (used to parametrize AddIn-owned representation of the corresponding attribute of MSO preset styles).
        /// </summary>
        protected int leftStandardHorizontalMargin = -40;

        /// <summary>
        /// Added to the horizontal coordinate of right-side boxes in GetMarginPosition, just as
        /// leftStandardHorizontalMargin is for left-side boxes.
        /// </summary>
        protected int rightStandardHorizontalMargin = -60;

        /// <summary>
        /// Styles to be skipped by the margin algorithm.
        /// </summary>
        protected HashSet<string> styleBlacklist = new HashSet<string>();

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MarginController"/> class.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="marginPosition">The margin position.</param>
        /// <param name="leftMarginStyleName">Name of the left margin style.</param>
        /// <param name="rightMarginStyleName">Name of the right margin style.</param>
        /// <param name="marginShapeNamePrefix">The margin shape name prefix.</param>
        /// <param name="marginShapeBookmarkPrefix">The margin shape bookmark prefix.</param>
        public MarginController(Document document, MarginPosition marginPosition, string leftMarginStyleName, string rightMarginStyleName, string marginShapeNamePrefix, string marginShapeBookmarkPrefix) {
            // The document is used by every member, including the virtual PrepareStyleBlacklist at
            // the end. That call runs from this base constructor, so an override sees
            // derived-class fields before the derived constructor body has set them.
            this.document = document;
            this.leftMarginStyleName = leftMarginStyleName;
            this.rightMarginStyleName = rightMarginStyleName;
            this.marginShapeNamePrefix = marginShapeNamePrefix;
            this.marginShapeBookmarkPrefix = marginShapeBookmarkPrefix;
            this.marginPosition = marginPosition;
            PrepareStyleBlacklist();
        }

        #endregion

        #region Style Initialization

        /// <summary>
        /// Initializes the style blacklist.
        /// </summary>
        protected virtual void PrepareStyleBlacklist() {
            // Localized names (NameLocal) are stored because every lookup compares against
            // p.Style.NameLocal. This keeps paragraphs in Heading 1 to Heading 9 out of margin
            // formatting whatever the UI language is.
            this.styleBlacklist.Add(document.Styles[WdBuiltinStyle.wdStyleHeading1].NameLocal);
            this.styleBlacklist.Add(document.Styles[WdBuiltinStyle.wdStyleHeading2].NameLocal);
            this.styleBlacklist.Add(document.Styles[WdBuiltinStyle.wdStyleHeading3].NameLocal);
            this.styleBlacklist.Add(document.Styles[WdBuiltinStyle.wdStyleHeading4].NameLocal);
            this.styleBlacklist.Add(document.Styles[WdBuiltinStyle.wdStyleHeading5].NameLocal);
            this.styleBlacklist.Add(document.Styles[WdBuiltinStyle.wdStyleHeading6].NameLocal);
            this.styleBlacklist.Add(document.Styles[WdBuiltinStyle.wdStyleHeading7].NameLocal);
            this.styleBlacklist.Add(document.Styles[WdBuiltinStyle.wdStyleHeading8].NameLocal);
            this.styleBlacklist.Add(document.Styles[WdBuiltinStyle.wdStyleHeading9].NameLocal);
        }

        #endregion

        #region Selection Margins

        /// <summary>
        /// Formats the selection with margins.
        /// </summary>
        /// <param name="ignoreEmptyParagraphs">if set to <c>true</c> empty paragraphs are ignored.</param>
        /// <returns>Number of margins formated</returns>
        /// <exception cref="System.InvalidOperationException">
        /// </exception>
        public virtual int FormatSelectionWithMargins(bool ignoreEmptyParagraphs = true) {
            // The Selection wrapper is disposed when the method ends, including on the exception
            // path below.
            using (Selection sel = this.document.Application.Selection) {
                Range range = sel.Range;

                // Only body text outside content controls can be formatted. A selection in a
                // header, footnote, text box or content control throws before anything is changed.
                if (range.StoryType != WdStoryType.wdMainTextStory || range.ParentContentControl != null) {
                    throw new InvalidOperationException();
                }

                PrepareParagraphMarginStyles();

                // Check for deleted margins
                // Get all deleted ranges
                HashSet<int> deletedRanges;
                bool hasNonmarginRevisions;
                Dictionary<int, int> deletedRangesWithRevisionId = new Dictionary<int, int>();
                // The result maps each character position covered by a tracked deletion that
                // contains a margin shape, and the dictionary gives the 1-based revision index for
                // that position. The bool out value is true as soon as one such deletion is found.
                this.GetDeletedRevisionRanges(out deletedRanges, out hasNonmarginRevisions, deletedRangesWithRevisionId);

                int paragraphCounter = 0;
                int formattedCount = 0;
                // Paragraphs are read again from the application selection. The loop indexes this
                // snapshot by position, from 1 to the count read here.
                using (Paragraphs ps = this.document.Application.Selection.Paragraphs) {
                    int paragraphCount = ps.Count;
                    int leftHorizontalMargin;
                    int rightHorizontalMargin;
                    // Offsets are read once per call and reused for every paragraph in the
                    // selection.
                    int verticalMargin = this.GetParagraphNumberVerticalMargin();
                    this.GetParagraphNumberHorizontalMargin(out leftHorizontalMargin, out rightHorizontalMargin);
                    StartTiming();


                    // prepare margin styles
                    Style marginStyle;
                    Style leftMarginStyle = this.document.Styles[this.leftMarginStyleName];
                    Style rightMarginStyle = this.document.Styles[this.rightMarginStyleName];

                    // The cache is shared by all paragraphs in this call, so GetMarginPosition
                    // computes the raw horizontal coordinate only once per side, flag set and
                    // paragraph style.
                    Dictionary<string, float> xPositionCache = new Dictionary<string, float>();
                    for (int i = 1; i <= paragraphCount; i++) {
                        Paragraph p = ps[i];
                        marginStyle = p.Style as Style;
                        Range r = p.Range;
                        // Whitespace-only paragraphs (when ignored) and heading-styled paragraphs
                        // advance only paragraphCounter. They do not advance formattedCount, so
                        // they use up no number.
                        if ((ignoreEmptyParagraphs && string.IsNullOrWhiteSpace(r.Text))
                            || this.styleBlacklist.Contains(marginStyle.NameLocal)) {
                            paragraphCounter++;
                            continue;
                        }

                        Shape s;
                        // The paragraph start lies inside a tracked deletion that removed a margin
                        // shape, and a margin shape is still anchored here. Rejecting that
                        // deletion restores the earlier box instead of adding a second one.
                        if (deletedRanges.Contains(r.Start) && this.TryGetParagraphMarginShape(p, out s)) {
                            // Former margin attached to this paragraph was deleted, reject it. Previous content will be restored
                            int rev = deletedRangesWithRevisionId[r.Start];
                            using (Revisions revisions = this.document.Revisions) {
                                revisions[rev].Reject();
                            }

                            // Update list of deleted ranges as indices might have changed again.
                            if (i < paragraphCount) {
                                deletedRangesWithRevisionId.Clear();
                                this.GetDeletedRevisionRanges(out deletedRanges, out hasNonmarginRevisions, deletedRangesWithRevisionId);
                            }

                            paragraphCounter++;
                            formattedCount++;
                            continue;
                        }

                        // formattedCount is the number shown in the new box. For paragraphs [text,
                        // empty, text], the text paragraphs receive 0 and 1, and the empty one is
                        // skipped.
                        this.FormatParagraphWithMargin(p, formattedCount, ignoreEmptyParagraphs, leftHorizontalMargin, rightHorizontalMargin, verticalMargin, leftMarginStyle, rightMarginStyle, xPositionCache);
                        paragraphCounter++;
                        formattedCount++;

                        // Progress is shown only after more than three paragraphs. ReportTiming
                        // shows the remaining count, so with 10 paragraphs the fourth one reports
                        // 6.
                        if (paragraphCounter > 3) {
                            this.ReportTiming(Resource.FormattingDocumentWithSimpleProgressRemaining, paragraphCounter, paragraphCount);
                        }

                        p.Dispose();
                    }

                    return formattedCount;
                }
            }
        }

        #endregion

        #region Progress Reporting

        /// <summary>
        /// Fills the message's first placeholder with the remaining count (count minus done). For
        /// example, done 4 of 10 shows 6.
        /// </summary>
        private void ReportTiming(string message, int done, int count) {
            WaitDialogController.SetMessage(String.Format(message, count - done), false);
        }

        #region Timer

        private DateTime startTime;

        /// <summary>
        /// Records the current time in startTime. Both the selection pass and the XML pass call
        /// this.
        /// </summary>
        private void StartTiming() {
            startTime = DateTime.Now;
        }

        /// <summary>
        /// Durations above 120 seconds become whole minutes, rounded half away from zero. For
        /// example, 150 s gives 2.5 and becomes "3 min", while 90 s stays "90 s".
        /// </summary>
        private string FormatSecondsString(double seconds) {
            if (seconds > 120) {
                return Math.Round(seconds / 60, MidpointRounding.AwayFromZero).ToString() + " min";
            }

            return seconds.ToString() + " s";
        }

        #endregion

        #endregion

        #region Bulk Read Operations

        /// <summary>
        /// Returns for all margin shapes in the document their position and position validity.
        /// </summary>
        /// <param name="updatePositions">Determines whether bulk read or write operation is in effect.</param>
        /// <returns>Dictionary mapping margin shape name to position and position validity (true -> valid position)</returns>
        public Dictionary<string, Tuple<Point, bool>> ObtainMarginInfo(bool updatePositions) {
            // Builds a map from each margin shape's name to its target position, with Item2 set to
            // the isLeft result of GetMarginPosition. UpdateWordML uses Item2 to choose the left
            // or right style. When updatePositions is false, every value is null and only the
            // names are collected.
            PrepareParagraphMarginStyles();

            WaitDialogController.SetMessage(Resource.FormattingDocument, true);

            int leftHorizontalMargin = 0;
            int rightHorizontalMargin = 0;
            int verticalMargin = 0;
            if (updatePositions) {
                GetParagraphNumberHorizontalMargin(out leftHorizontalMargin, out rightHorizontalMargin);
                verticalMargin = this.GetParagraphNumberVerticalMargin();
            }

            Paragraph p;
            // The count is read once. A shape that cannot be fetched by index is skipped by the
            // catch below.
            int shapeCount = this.document.Shapes.Count;
            Dictionary<string, Tuple<Point, bool>> result = new Dictionary<string, Tuple<Point, bool>>(shapeCount);
            Dictionary<string, float> xPositionCache = new Dictionary<string, float>();

            // Get the positions for each shape.
            Shapes shapes = this.document.Shapes;
            try {
                for (int i = 1; i <= shapeCount; i++) {
                    // Starts as null so that a failed fetch leaves nothing to dispose before the
                    // loop continues.
                    Shape s = null;
                    try {
                        // Do not perform System.Linq.Enumerable.Range() because COM object must not be released!
                        s = shapes[i];
                    } catch {
                        continue;
                    }

                    string name = s.Name;
                    // A shape counts as a margin if either its name or its alternative text starts
                    // with the prefix, which matches the test in GetDeletedRevisionRanges.
                    if (name.StartsWith(this.marginShapeNamePrefix) || s.AlternativeText.StartsWith(this.marginShapeNamePrefix)) {
                        float left;
                        float top;
                        bool isLeft;

                        Range anchor = s.Anchor;

                        // A second shape with a name already collected gets a fresh prefixed GUID
                        // name. This keeps every dictionary key unique, and the new name is what
                        // UpdateWordML will find in the XML.
                        if (result.ContainsKey(name)) {
                            string newName = UpdateInvalidShapeName(s);

                            Trace.TraceWarning("MarginController.GetCorrectPositions(): Shape with the same name \"{0}\" has been found. Renamed to \"{1}\". " +
                                "Content of the shape might not be updated correctly!", name, newName);

                            name = newName;
                        }

                        Tuple<Point, bool> position = null;
                        if (updatePositions) {
                            p = anchor.Paragraphs.First;
                            // The flags are user settings on, indent on, page-relative vertical
                            // position off, horizontal on and WordML mode on. WordML mode skips
                            // the version and compatibility checks, so top holds only the
                            // configured vertical offsets.
                            this.GetMarginPosition(out left, out top, out isLeft, leftHorizontalMargin, rightHorizontalMargin, verticalMargin, p, true, true, xPositionCache, false, true, true);
                            position = new Tuple<Point, bool>(new Point(left, top), isLeft);
                        }

                        result.Add(name, position);
                    }

                    s.Dispose();

                    // The count goes down from shapeCount. With 5 shapes, the message shows 5 at i
                    // = 1 and 1 at i = 5.
                    WaitDialogController.SetMessage(String.Format(Resource.FormattingDocumentWithSimpleProgressRemaining, shapeCount - i + 1), false);
                }
            } finally {
                // The Shapes collection wrapper is released even if a COM call in the loop throws.
                shapes?.Dispose();
            }

            return result;
        }

        /// <summary>
        /// Sets the name and the alternative text to the same prefixed GUID. UpdateWordML renames
        /// any shape whose name and description differ, so keeping them equal avoids a second
        /// rename.
        /// </summary>
        private string UpdateInvalidShapeName(Shape shape) {
            string guid = this.marginShapeNamePrefix + this.CompressGUID(Guid.NewGuid());
            shape.Name = guid;
            shape.AlternativeText = guid;

            return guid;
        }

        #endregion

        #region Margin Formatting

        /// <summary>
        /// Each tracked deletion whose range holds a prefixed shape adds every position from its
        /// Start to its End, both included. For example, a deletion spanning 120 to 122 adds 120,
        /// 121 and 122. When revisions overlap, the later revision index overwrites the map entry.
        /// </summary>
        private void GetDeletedRevisionRanges(out HashSet<int> deletedRevisonRanges, out bool hasDeletedRevisions, Dictionary<int, int> deletedRangesWithRevisionId) {
            deletedRevisonRanges = new HashSet<int>();
            hasDeletedRevisions = false;

            // A null dictionary is allowed, and then only the position set is filled.
            // IsSelectionFormattedWithMargins calls it this way.
            bool wRev = deletedRangesWithRevisionId != null;

            using (Revisions revisions = this.document.Revisions) {
                int revCount = revisions.Count;
                for (int r = 1; r <= revCount; r++) {
                    Revision revision = revisions[r];
                    if (revision.Type == WdRevisionType.wdRevisionDelete
                        && revision.Range.ShapeRange.Any(shape => shape.Name.StartsWith(this.marginShapeNamePrefix) || shape.AlternativeText.StartsWith(this.marginShapeNamePrefix))) {
                        int start = revision.Range.Start;
                        int end = revision.Range.End;
                        for (int i = start; i <= end; i++) {
                            deletedRevisonRanges.Add(i);

                            if (wRev) {
                                deletedRangesWithRevisionId[i] = r;
                            }
                        }

                        hasDeletedRevisions = true;
                    }

                    // Each Revision wrapper is released after use, including the revisions that do
                    // not match.
                    revision.Dispose();
                }
            }
        }

        /// <summary>
        /// Format the specified paragraph with a margin.
        /// Because of the numbering feature this should only be called on a line-by-line basis.
        /// </summary>
        /// <param name="p">Paragraph</param>
        /// <param name="ignoreEmptyParagraphs">if set to <c>true</c> [ignore empty paragraphs].</param>
        public virtual void FormatParagraphWithMargin(Paragraph p, bool ignoreEmptyParagraphs = true) {
            // Single-paragraph entry point. It reads offsets and styles, applies the same
            // empty-paragraph and heading filters as the selection loop, and then delegates with a
            // fresh position cache.
            PrepareParagraphMarginStyles();

            // The number passed on is always 0 here, so GetText receives 0 for a box created this
            // way.
            int paragraphCount = 0;

            int leftHorizontalMargin;
            int rightHorizontalMargin;
            int verticalMargin = this.GetParagraphNumberVerticalMargin();
            this.GetParagraphNumberHorizontalMargin(out leftHorizontalMargin, out rightHorizontalMargin);

            Style leftMarginStyle = this.document.Styles[this.leftMarginStyleName];
            Style rightMarginStyle = this.document.Styles[this.rightMarginStyleName];
            Style paragraphStyle = p.Style as Style;

            if (ignoreEmptyParagraphs && string.IsNullOrWhiteSpace(p.Range.Text)) {
                return;
            }

            if (this.styleBlacklist.Contains(paragraphStyle.NameLocal)) {
                return;
            }

            Dictionary<string, float> xPositionCache = new Dictionary<string, float>();
            this.FormatParagraphWithMargin(p, paragraphCount, ignoreEmptyParagraphs, leftHorizontalMargin, rightHorizontalMargin, verticalMargin, leftMarginStyle, rightMarginStyle, xPositionCache);
        }

        protected virtual void FormatParagraphWithMargin(Paragraph p, int number, bool ignoreEmptyParagraphs, int leftHorizontalMargin, int rightHorizontalMargin, int verticalMargin, object leftMarginStyle,
                                                 object rightMarginStyle, Dictionary<string, float> horizontalCache) {
            // Creates one anchored text box. It does nothing for ignored empty paragraphs and for
            // paragraphs that already own a margin shape, as found by TryGetParagraphMarginShape.
            string text = p.Range.Text;
            if (ignoreEmptyParagraphs && string.IsNullOrWhiteSpace(text)) {
                return;
            }

            bool formatted = this.IsParagraphFormattedWithMargin(p);
            if (formatted) {
                // Format already set, use UpdateMargin to correct the page number
                return;
            }

            Styles styles = this.document.Styles;
            float left;
            float top;
            bool isLeft;
            // Office 2010 or later changes how the box is positioned. User settings are left out
            // of the first estimate, top is nudged by 10, and the box is moved again after it has
            // been created.
            bool is2010 = AddInBase.OfficeVersion.IsOffice2010OrHigher;

            this.GetMarginPosition(out left, out top, out isLeft, leftHorizontalMargin, rightHorizontalMargin, verticalMargin, p, !is2010, false, horizontalCache);
            if (is2010) {
                top += 10;
            }

            // Both style parameters are object so they can be assigned directly to
            // ContainingRange.Style below.
            object marginStyle = isLeft ? leftMarginStyle : rightMarginStyle;

            // The box is anchored to the paragraph's range, with its width and height taken from
            // size (35 by 20 points by default).
            Shape shape = this.document.Shapes.AddTextbox(MsoTextOrientation.msoTextOrientationHorizontal, left, top, (float)this.size.Width, (float)this.size.Height, p.Range);
            WrapFormat wrap = shape.WrapFormat;

            // The box is placed in front of the text and may overlap other shapes. Each property
            // is written only when it differs from the target value.
            if (wrap.Type != WdWrapType.wdWrapFront) {
                wrap.Type = WdWrapType.wdWrapFront;
            }

            if (wrap.AllowOverlap != -1) {
                wrap.AllowOverlap = -1; // overlap = true
            }

            // The horizontal position is made page-relative before the 2010-mode recalculation, so
            // the page-relative left computed there applies to a page-relative frame.
            if (shape.RelativeHorizontalPosition != WdRelativeHorizontalPosition.wdRelativeHorizontalPositionPage) {
                shape.RelativeHorizontalPosition = WdRelativeHorizontalPosition.wdRelativeHorizontalPositionPage;
            }

            if (is2010) {
                // The position is recomputed with the WordML flag set, so the version and
                // compatibility checks are skipped and the paragraph's page-relative horizontal
                // position plus the user offsets are used. The vertical page position is left out
                // as in ObtainMarginInfo.
                this.GetMarginPosition(out left, out top, out isLeft, leftHorizontalMargin, rightHorizontalMargin, verticalMargin, p, true, true, horizontalCache, false, true, true);
                shape.Left = left;
                shape.Top = top;
            }

            // -1 is the COM value for true. It locks the anchor to this paragraph so that
            // TryGetParagraphMarginShape keeps finding the box through p.Range.ShapeRange.
            if (shape.LockAnchor != -1) {
                shape.LockAnchor = -1; // TRUE
            }

            // Hides the text box border.
            if (shape.Line.Visible != MsoTriState.msoFalse) {
                shape.Line.Visible = MsoTriState.msoFalse;
            }

            // Add random identifier to later find it
            shape.Name = this.marginShapeNamePrefix + this.CompressGUID(Guid.NewGuid());
            // The alternative text mirrors the name. Recognition accepts either field, and
            // UpdateWordML treats a name that differs from its description as a collision.
            shape.AlternativeText = shape.Name;

            using (TextFrame tf = shape.TextFrame) {
                // The margin style is applied to the frame's whole range before the number text is
                // written, so the text takes the left or right style.
                tf.ContainingRange.Style = marginStyle;
                tf.TextRange.Text = this.GetText(number, p);

                // Auto-size is forced to autoSizeBoxes (msoFalse by default), which keeps the box
                // at the fixed size.
                if (tf.AutoSize != (int)this.autoSizeBoxes) {
                    shape.TextFrame.AutoSize = (int)this.autoSizeBoxes;
                }

                // The bookmark wraps the number text so that REF fields can point at it.
                // TryGetParagraphMarginBookmarkID and removal read it back.
                tf.TextRange.Bookmarks.Add(this.GetUniqueBookmarkName());
            }
        }

        /// <summary>
        /// Calculates the optimal position.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="top">The top.</param>
        /// <param name="isLeft">if set to <c>true</c> [is left] margin.</param>
        /// <param name="leftHorizontalMargin">The left horizontal margin.</param>
        /// <param name="rightHorizontalMargin">The right horizontal margin.</param>
        /// <param name="verticalMargin">The vertical margin.</param>
        /// <param name="p">The Paragraph with the margin.</param>
        /// <param name="addUserSettings">if set to <c>true</c> [add global margin settings].</param>
        /// <param name="addIndent">if set to <c>true</c> [add indentation].</param>
        protected virtual void GetMarginPosition(out float left, out float top, out bool isLeft, int leftHorizontalMargin, int rightHorizontalMargin, int verticalMargin, Paragraph p, bool addUserSettings, bool addIndent, Dictionary<string, float> horizontalCache,
            bool addWdVertical = true, // added with Word XML formatting for UpdateMargins()
            bool addWdHorizontal = true, // added with Word XML formatting for UpdateMargins()
            bool isWordML = false) {
            // Starts from 0 so the result is only the configured offsets when the version and
            // compatibility check below fails and nothing is cached.
            left = 0;
            top = 0;

            string keyPrefix;
            // Encodes the five flags as T or F in parameter order. For example, true, true, false,
            // true, true gives "TTFTT". The cache key adds L or R in front and the paragraph's
            // local style name after it.
            string combinedKey = (addUserSettings ? "T" : "F")
                + (addIndent ? "T" : "F")
                + (addWdVertical ? "T" : "F")
                + (addWdHorizontal ? "T" : "F")
                + (isWordML ? "T" : "F");

            // For the alternating modes, the page number of the paragraph start decides the side.
            // With LeftRightPageAlternate, page 3 gets a left box and page 4 a right box, and
            // RightLeftPageAlternate reverses this. Otherwise only MarginPosition.Left gives a
            // left box, and any other value gives a right box.
            if (this.marginPosition == MarginPosition.LeftRightPageAlternate || this.marginPosition == MarginPosition.RightLeftPageAlternate) {
                // Duplicate is collapsed instead of p.Range itself, so the paragraph's own range
                // is not moved.
                Range pageRange = p.Range.Duplicate;
                pageRange.Collapse(WdCollapseDirection.wdCollapseStart);

                if (((int)pageRange.Information(WdInformation.wdActiveEndPageNumber) % 2) == 0) {
                    isLeft = this.marginPosition == MarginPosition.RightLeftPageAlternate;
                } else {
                    isLeft = this.marginPosition == MarginPosition.LeftRightPageAlternate;
                }
            } else {
                isLeft = this.marginPosition == MarginPosition.Left;
            }

            if (isLeft) {
                keyPrefix = "L" + combinedKey;
                Style ps = (Style)p.Style;
                // On a cache hit, the stored raw horizontal value replaces the computation. All
                // paragraphs of one style on the same side in one call therefore share the first
                // paragraph's horizontal value. A miss sets left to 0.
                bool cached = horizontalCache.TryGetValue(keyPrefix + ps.NameLocal, out left);

                // Adjust position relative to the anchor in Word 2010 Style.
                // NOTE: Respect changes related to the handling of margins in Compatibility Mode in Word 2013. See MSDN topic "Handling of the position of floating objects in certain documents" 2013."
                // NOTE: Do not address 2010 mode for method caller (as before), but use WDXmL on call
                if ((isWordML || AddInBase.OfficeVersion.IsOffice2010OrHigher)
                    && (isWordML || JalneTro.Core.Helper.OfficeVersionHelper.IsOffice2010OrHigher(document.CompatibilityMode))) {
                    // Indentation for paragraph
                    if (!cached) {
                        if (addIndent) {
                            // Subtracting the left indent and adding the text's page position
                            // gives the paragraph's unindented edge. For example, text at 90 pt
                            // with an 18 pt indent gives 72, and with a user offset of 0 and the
                            // standard -40 the box lands at 32.
                            left = left + -p.LeftIndent;
                        }

                        // Horizontal position
                        if (addWdHorizontal) {
                            left = left + (float)p.Range.Information(WdInformation.wdHorizontalPositionRelativeToPage);
                        }
                    }

                    // Vertical position
                    if (addWdVertical) {
                        // The vertical position is never cached, because it differs for every
                        // paragraph even within one style.
                        top = top + (float)p.Range.Information(WdInformation.wdVerticalPositionRelativeToPage);
                    }
                }

                // The value is cached before the user and standard offsets are added, so callers
                // with different offsets can share one entry. A 0 is also stored when the version
                // check skipped the computation.
                if (!cached) {
                    horizontalCache.Add(keyPrefix + ps.NameLocal, left);
                }

                // Vertical & horizontal margin defined in the settings
                if (addUserSettings) {
                    // Offsets from the subclass's user settings. Both are added only when
                    // addUserSettings is true.
                    left = left + leftHorizontalMargin;
                    top = top + verticalMargin;
                }

                // Additional correction to preset styles
                left = left + this.leftStandardHorizontalMargin;
                top = top + this.standardVerticalMargin;
            } else {
                // Right-side boxes ignore addIndent and addWdHorizontal. Their horizontal base is
                // always the section's page width minus the box width.
                keyPrefix = "R" + combinedKey;
                Style ps = (Style)p.Style;
                bool cached = horizontalCache.TryGetValue(keyPrefix + ps.NameLocal, out left);

                // Adjust position relative to the anchor in Word 2007 Style.
                // NOTE: Respect changes related to the handling of margins in Compatibility Mode in Word 2013. See MSDN topic "Handling of the position of floating objects in certain documents" 2013."
                // NOTE: Do not address 2010 mode for method caller (as before), but use WDXmL on call
                if ((isWordML || AddInBase.OfficeVersion.IsOffice2010OrHigher)
                    && (isWordML || JalneTro.Core.Helper.OfficeVersionHelper.IsOffice2010OrHigher(document.CompatibilityMode))) {
                    // Horizontal position
                    if (!cached) {
                        // Uses the first section of the paragraph's range. For example, a 595 pt
                        // page minus a 35 pt box gives 560, and with a user offset of 0 and the
                        // standard -60 the box ends at 500.
                        left = left + (p.Range.Sections[1].PageSetup.PageWidth + -(float)this.size.Width);
                    }

                    // The vertical rule is the same as on the left side: the paragraph's
                    // page-relative top is added only when addWdVertical is set.
                    if (addWdVertical) {
                        // Vertical position
                        top = top + (float)p.Range.Information(WdInformation.wdVerticalPositionRelativeToPage);
                    }
                }

                // As on the left side, the raw right-edge value is cached before any offsets are
                // added.
                if (!cached) {
                    horizontalCache.Add(keyPrefix + ps.NameLocal, left);
                }

                // Vertical & horizontal margin defined in the settings
                if (addUserSettings) {
                    left = left + rightHorizontalMargin;
                    top = top + verticalMargin;
                }

                // Additional correction to preset styles
                left = left + this.rightStandardHorizontalMargin;
                top = top + this.standardVerticalMargin;
            }
        }

        #endregion

        #region UpdateMargins

        /// <summary>
        /// Updates the page numbers on all shapes with the numbering feature.
        /// Usually this should be called once after every change to the document.
        /// </summary>
        /// <param name="updatePositions">true if the update should check for incorrect margin shape anchor positioning</param>
        public virtual int UpdateMargins(bool updatePositions) {
            // Revision options before
            WdRevisionsMarkup markup = (WdRevisionsMarkup)0;
            WdRevisionsView view = (WdRevisionsView)0;

            // The revisions filter is only read and restored on Office 2013 or higher. Otherwise
            // markup and view stay at 0 and are never written back.
            if (AddInBase.OfficeVersion.IsOffice2013OrHigher) {
                // The markup mode and the view are saved here and written back in the finally
                // block. Office versions before 2013 skip both steps.
                using (RevisionsFilter revOpts = this.document.ActiveWindow.View.RevisionsFilter) {
                    markup = revOpts.Markup;
                    view = revOpts.View;
                }
            }

            // The current revision display and tracking flags are saved. Tracking is then switched
            // off so that the InsertXML rewrites below are not recorded as tracked changes.
            bool wRev = this.document.ShowRevisions;
            bool iRev = this.document.TrackRevisions;

            this.document.ShowRevisions = false;
            this.document.TrackRevisions = false;
            int formattedMarginCount = 0;

            try {
                WaitDialogController.SetMessage(Resource.FormattingDocument, true);

                /* PASS 1: Obtain current anchor positions without change
                 * Can only be used if the paragraph does not have revision markings in its text or next to it.
                 * Deleting the text is basically how one gets margin paragraphs to show up in the correct position.
                 */
                DateTime t1 = DateTime.Now;
                // Stays null when positions are not updated. UpdateWordML reads it only under
                // updatePositions, so the null is never indexed.
                Dictionary<string, Tuple<Point, bool>> correctedPositions = null;
                if (updatePositions) {
                    correctedPositions = ObtainMarginInfo(updatePositions);
                }

                Trace.TraceInformation("Posiition obtaining (seconds):" + (DateTime.Now - t1).TotalSeconds);

                /* PASS 2 - Office 2007: Rewrite every single paragraph marked as being a margin in WordML.
                 * Update counter and positions
                 * Does not reset manually set shape positions because the anchor remains untouched
                 */
                WaitDialogController.SetMessage(Resource.FormattingDocument, true);

                DateTime t2 = DateTime.Now;
                Trace.TraceInformation("WXML obtaining (seconds):" + (DateTime.Now - t2).TotalSeconds);

                // Chunk wordxml get xml
                t2 = DateTime.Now;
                XDocument xDoc;
                bool changed = false;
                // Shared by all chunks, so a duplicate shape name is caught even when the copies
                // fall in different chunks.
                Dictionary<string, int> shapeNameToNumber = new Dictionary<string, int>();

                // The body is cut into chunks of 100000 positions. For an end of 250000, the
                // ranges are 0 to 100000, 100000 to 200000 and 200000 to 250000, three chunks as
                // computed by the ceiling.
                int lastDocPosition = this.document.Range().End;
                const int chunkSize = 100000; // chunk size for XML transaction

                int paragraphCount = (int)Math.Ceiling((double)lastDocPosition / chunkSize);
                {
                    int progressNumber = 0;
                    Trace.WriteLine($"XML Update in {paragraphCount} chunks of {chunkSize / 1000}K");
                    for (int c = 0; c <= lastDocPosition; c += chunkSize) {

                        using (Range lastChunk = this.document.Range(c, Math.Min(c + chunkSize, lastDocPosition))) {
                            // The chunk's contents are serialized as a flat OpenXML package.
                            // UpdateWordML parses it and may edit it.
                            string wordML = lastChunk.WordOpenXML;

                            changed = false;
                            // formattedMarginCount is the running shape number carried by
                            // reference, so numbering continues across chunk boundaries.
                            this.UpdateWordML(correctedPositions, shapeNameToNumber, updatePositions, ref formattedMarginCount, wordML, out xDoc, ref changed);
                            if (changed) {
                                // A chunk is replaced with its edited XML only when something
                                // changed, so chunks whose numbers and positions already match are
                                // left alone.
                                lastChunk.InsertXML(xDoc.ToString());
                            }

                            Trace.WriteLine("Chunk finished");
                        }

                        progressNumber++;
                        // Shows the remaining chunk count: progressNumber of paragraphCount done.
                        this.ReportTiming(Resource.FormattingDocumentWithSimpleProgressRemaining, progressNumber, paragraphCount);
                    }

                    Trace.TraceInformation("XML Pass (our stuff) (seconds):" + (DateTime.Now - t2).TotalSeconds);
                }
            } finally {
                // Reset revision settings
                this.document.ShowRevisions = wRev;
                // Restored in finally, so the user's revision tracking and display come back even
                // if a chunk fails.
                this.document.TrackRevisions = iRev;

                if (AddInBase.OfficeVersion.IsOffice2013OrHigher) {
                    using (RevisionsFilter revOpts = this.document.ActiveWindow.View.RevisionsFilter) {
                        revOpts.Markup = markup;
                        revOpts.View = view;
                    }
                }
            }

            // The final running number, one per prefixed shape visited in the DrawingML or VML
            // pass, whichever found more.
            return formattedMarginCount;
        }

        /// <summary>
        /// Processes one chunk in two passes. The first pass covers DrawingML shapes (wp:docPr),
        /// and the second covers VML shapes (v:shape). Both passes start from the same incoming
        /// number, so the n-th shape of each kind gets the same number. Afterwards the counter
        /// advances by the larger of the two counts.
        /// </summary>
        private void UpdateWordML(Dictionary<string, Tuple<Point, bool>> correctPositions, Dictionary<string, int> shapeNameToNumber, bool updatePositions, ref int currentParagraph, string wordML, out XDocument xDoc, ref bool changed) {
            int backup = currentParagraph;

            xDoc = XDocument.Parse(wordML);
            // The manager supplies the w, wp, a and v prefixes used in the XPath queries below.
            XmlNamespaceManager nsr = XmlHelper.CreateNamespaceManager();

            // Shapes inside tracked deletions (w:del) are excluded, so deleted margins neither
            // receive nor use up a number.
            foreach (XElement wShape
                in xDoc.XPathSelectElements("//wp:docPr[not(ancestor::w:del) and starts-with(@name,'" + this.marginShapeNamePrefix + "')]", nsr)) {
                string name = wShape.Attributes("name").First().Value;
                string alternativeText = wShape.Attributes("descr").First().Value; // descr == AlternativeText

                // Renames a shape when its name was already given a different number, for example
                // a copied box whose original received 5 while this one would receive 6. It also
                // renames a shape whose name no longer equals its description. In this pass an
                // existing key always holds a smaller number, so a repeat is always renamed.
                if ((shapeNameToNumber.ContainsKey(name) && (shapeNameToNumber[name] != currentParagraph)) || name != alternativeText) {
                    // Name collision --> Rename shape
                    string guid;
                    guid = this.marginShapeNamePrefix + this.CompressGUID(Guid.NewGuid());
                    name = guid;
                    alternativeText = name;
                    wShape.Attributes("name").First().SetValue(guid);
                    wShape.Attributes("descr").First().SetValue(guid);
                }

                // Only DrawingML names are registered. The VML pass compares its ids against these
                // entries without adding new ones.
                shapeNameToNumber.Add(name, currentParagraph);

                Tuple<Point, bool> position;
                if (updatePositions) {
                    try {
                        // A name missing from the precomputed positions, such as one just renamed
                        // above, is logged and skipped. It still uses up a number so later shapes
                        // keep their order.
                        position = correctPositions[name];
                    } catch (KeyNotFoundException) {
                        Trace.TraceError("MarginController.UpdateMargins: Could not determine correct position for margin shape \"{0}\". Shape is ignored and may not be positioned correctly. (>=Office 2010 Pass)", name);
                        currentParagraph++;
                        continue;
                    }
                } else {
                    position = null;
                }


                // The first text run inside the text box holds the displayed number, and GetText
                // receives its current value.
                XElement txbx = wShape.XPathSelectElement("./../a:graphic//w:txbxContent//w:t", nsr);

                string currentText = txbx.Value;

                // Use style from existing shape
                string marginStyle = null;
                // If the paragraph style cannot be read, for example because there is no pStyle,
                // marginStyle stays null and the box content is rebuilt below.
                try {
                    marginStyle = wShape.XPathSelectElement("./../a:graphic//w:txbxContent//w:pPr/w:pStyle", nsr)
                                        .Attribute(XName.Get("{http://schemas.openxmlformats.org/wordprocessingml/2006/main}val"))
                                        .Value;
                } catch {
                }

                // Insert bookmark if none is present
                // bookmark with GUID value
                if (wShape.XPathSelectElement("./../a:graphic//w:txbxContent//w:bookmarkStart", nsr) == null || marginStyle == null) {
                    // A missing style is derived from the side computed in ObtainMarginInfo: Item2
                    // true means left. This is possible only when positions were computed.
                    if (marginStyle == null & updatePositions) {
                        marginStyle = position.Item2 ? this.leftMarginStyleName : this.rightMarginStyleName;
                    }

                    // Replaces the whole text box content with one styled paragraph carrying a new
                    // bookmark and the new text, and always marks the chunk as changed.
                    this.InsertMarginBookmark(wShape.XPathSelectElement("./../a:graphic//w:txbxContent", nsr), this.GetUniqueBookmarkName(), this.GetText(currentParagraph, currentText), marginStyle);
                    changed = true;
                } else {
                    // Update text
                    string newText = this.GetText(currentParagraph, currentText);
                    // The chunk counts as changed only if the number text differs, so an unchanged
                    // document causes no InsertXML.
                    changed = changed || (newText != currentText);
                    wShape.XPathSelectElement("./../a:graphic//w:txbxContent//w:t", nsr).Value = newText;
                }

                if (updatePositions) {
                    // Update correct position
                    int origX = int.Parse(wShape.XPathSelectElement("./../wp:positionH/wp:posOffset", nsr).Value);
                    int origY = int.Parse(wShape.XPathSelectElement("./../wp:positionV/wp:posOffset", nsr).Value);

                    XElement wpExtent = wShape.XPathSelectElement("./../wp:extent", nsr);
                    XElement aExt = wShape.XPathSelectElement("./../a:graphic//a:xfrm/a:ext", nsr);

                    int wp_cx = int.Parse(wpExtent.Attribute(XName.Get("cx")).Value);
                    int wp_cy = int.Parse(wpExtent.Attribute(XName.Get("cy")).Value);

                    int a_cx = int.Parse(aExt.Attribute(XName.Get("cx")).Value);
                    int a_cy = int.Parse(aExt.Attribute(XName.Get("cy")).Value);

                    // Both sizes are converted from points to the EMU units that DrawingML uses.
                    int sizeX = EmuUnit.PointToEmu(this.size.Width);
                    int sizeY = EmuUnit.PointToEmu(this.size.Height);

                    // The height is forced to the configured size only when auto-size is off. The
                    // width is always forced.
                    if (this.autoSizeBoxes == MsoTriState.msoFalse) {
                        changed = changed || (sizeY != wp_cy);
                        changed = changed || (sizeY != a_cy);
                        wpExtent.Attribute(XName.Get("cy")).Value = sizeY.ToString();
                        aExt.Attribute(XName.Get("cy")).Value = sizeY.ToString();
                    }

                    // The target point from ObtainMarginInfo is converted to EMUs, truncated to
                    // int and compared with the current offsets.
                    var dest = EmuUnit.PointToEmu(position.Item1);

                    changed = changed || ((int)dest.X != origX);
                    changed = changed || ((int)dest.Y != origY);

                    changed = changed || (sizeX != wp_cx);
                    changed = changed || (sizeX != a_cx);

                    wShape.XPathSelectElement("./../wp:positionH/wp:posOffset", nsr).Value = ((int)dest.X).ToString();
                    wShape.XPathSelectElement("./../wp:positionV/wp:posOffset", nsr).Value = ((int)dest.Y).ToString();

                    wpExtent.Attribute(XName.Get("cx")).Value = sizeX.ToString();
                    aExt.Attribute(XName.Get("cx")).Value = sizeX.ToString();
                }

                currentParagraph++;
            }

            // The DrawingML pass's final number is kept so the counter can end at the larger of
            // the two passes.
            int backup2 = currentParagraph;

            // Resets startTime between the two passes.
            StartTiming();

            // The VML pass restarts at the chunk's first number, so it numbers its shapes in
            // parallel with the DrawingML pass.
            currentParagraph = backup;
            //<v:shape o:spid="_x0000_s1029" style="position:absolute;left:0;text-align:left;margin-left:-40pt;margin-top:585.85pt;width:35pt;height:20pt;z-index:251658240;mso-position-horizontal:absolute;mso-position-horizontal-relative:page;mso-position-vertical:absolute;mso-position-vertical-relative:page" o:allowincell="f" fillcolor="white [3201]" strokecolor="white [3201]" strokeweight=".5pt">

            foreach (XElement office12Shape in xDoc.XPathSelectElements($"//v:shape[not(ancestor::w:del) and (starts-with(@alt,'{this.marginShapeNamePrefix}') or starts-with(@id,'{this.marginShapeNamePrefix}'))]//w:txbxContent",
                                                                        nsr)) {
                // Goes up three levels from the text box content and takes the first v:shape child
                // there, which is the shape that owns the id and alt attributes.
                XElement office2007Shape = office12Shape.XPathSelectElement("./../../../v:shape", nsr);
                string markerName = office2007Shape.Attributes("id").First().Value;
                string alternativeText = office2007Shape.Attributes("alt").First().Value; // descr == AlternativeText

                // A VML id already registered by the DrawingML pass with the same number is
                // accepted as the same box. A different number, or an id that differs from alt,
                // gets a fresh GUID.
                if ((shapeNameToNumber.ContainsKey(markerName) && (shapeNameToNumber[markerName] != currentParagraph)) || markerName != alternativeText) {
                    // Name collision --> Rename shape
                    string guid;

                    guid = this.marginShapeNamePrefix + this.CompressGUID(Guid.NewGuid());
                    markerName = guid;
                    alternativeText = markerName;
                    office2007Shape.Attributes("id").First().SetValue(markerName);
                    office2007Shape.Attributes("alt").First().SetValue(alternativeText);
                }

                Tuple<Point, bool> position;
                if (updatePositions) {
                    try {
                        position = correctPositions[markerName];
                    } catch (KeyNotFoundException) {
                        Trace.TraceError("MarginController.UpdateMargins: Could not determine correct position for margin shape \"{0}\". Shape is ignored and may not be positioned correctly. (Office 2007 Pass)", markerName);
                        currentParagraph++;
                        continue;
                    }
                } else {
                    position = null;
                }

                // Value joins all text inside the content. GetText receives it as the old value.
                string currentText = office12Shape.Value;

                string marginStyle = null;
                try {
                    // Reads the style from the first paragraph directly under the text box
                    // content. Any failure leaves it null.
                    marginStyle = office12Shape.XPathSelectElement("w:p/w:pPr/w:pStyle", nsr)
                                              .Attribute(XName.Get("{http://schemas.openxmlformats.org/wordprocessingml/2006/main}val"))
                                              .Value;
                } catch {
                }

                // Insert bookmark if none is present
                // bookmark with GUID value
                if ((office12Shape.XPathSelectElement("w:p/w:bookmarkStart", nsr) == null || marginStyle == null)) {
                    if (marginStyle == null & updatePositions) {
                        marginStyle = position.Item2 ? this.leftMarginStyleName : this.rightMarginStyleName;
                    }

                    this.InsertMarginBookmark(office12Shape, this.GetUniqueBookmarkName(), this.GetText(currentParagraph, currentText), marginStyle);
                    changed = true;
                } else {
                    // Update text
                    string newCurrentText = this.GetText(currentParagraph, currentText);
                    // Writes the new number into the first text run of the content.
                    office12Shape.XPathSelectElement("w:p//w:t", nsr).Value = newCurrentText;
                    XAttribute attr = office12Shape.XPathSelectElement("w:p/w:bookmarkStart", nsr).Attributes(XName.Get("{http://schemas.openxmlformats.org/wordprocessingml/2006/main}name")).First();
                    changed = changed || (newCurrentText != currentText);
                }

                if (updatePositions) {
                    // Update correct position
                    string[] styleComponents = office2007Shape.Attributes("style").First().Value.Split(new[] {';'});

                    double origPosX = 0, origPosY = 0, origSizeX = 0, origSizeY = 0;

                    bool needCurrentStyleLeft = true;
                    bool needCurrentStyleTop = true;
                    bool needCurrentStyleHeight = this.autoSizeBoxes == MsoTriState.msoFalse;
                    bool needCurrentStyleWidth = true;

                    var point = position.Item1;
                    // Forces a dot as decimal separator so the written style parses the same in
                    // every locale. For example, 32.456 becomes "32.46".
                    var numberInfo = new NumberFormatInfo();
                    numberInfo.NumberDecimalSeparator = ".";

                    // Since | binds tighter than &&, the loop runs while any wanted property is
                    // still missing and components remain. A property that is absent from the
                    // style is not added.
                    for (int i = 0; needCurrentStyleLeft | needCurrentStyleTop | needCurrentStyleWidth | needCurrentStyleHeight && i < styleComponents.Length; i++) {
                        string styleComponent = styleComponents[i];

                        // The prefix is 12 characters long. A trailing "pt" is cut before parsing,
                        // so "margin-left:-40pt" parses as -40, and a value without a unit such as
                        // "0" is parsed whole.
                        if (styleComponent.StartsWith("margin-left:")) {
                            needCurrentStyleLeft = false;
                            int offset = styleComponent.EndsWith("pt") ? 2 : 0;

                            origPosX = double.Parse(styleComponent.Substring(12, styleComponent.Length - 12 - offset),
                                                    CultureInfo.InvariantCulture.NumberFormat);

                            changed = changed || (point.X != origPosX);

                            styleComponents[i] = "margin-left:" + point.X.ToString("0.##", numberInfo) + "pt";
                        } else if (styleComponent.StartsWith("margin-top:")) {
                            needCurrentStyleTop = false;
                            int offset = styleComponent.EndsWith("pt") ? 2 : 0;

                            origPosY = double.Parse(styleComponent.Substring(11, styleComponent.Length - 11 - offset), CultureInfo.InvariantCulture.NumberFormat);

                            changed = changed || (point.Y != origPosY);

                            styleComponents[i] = "margin-top:" + point.Y.ToString("0.##", numberInfo) + "pt";
                        } else if (needCurrentStyleHeight && styleComponent.StartsWith("height:")) {
                            needCurrentStyleHeight = false;
                            int offset = styleComponent.EndsWith("pt") ? 2 : 0;

                            origSizeY = double.Parse(styleComponent.Substring(7, styleComponent.Length - 7 - offset),
                                                     CultureInfo.InvariantCulture.NumberFormat);

                            changed = changed || (this.size.Height != origSizeY);

                            styleComponents[i] = "height:" + this.size.Height.ToString("0.##", numberInfo) + "pt";
                        } else if (styleComponent.StartsWith("width:")) {
                            needCurrentStyleWidth = false;
                            int offset = styleComponent.EndsWith("pt") ? 2 : 0;

                            origSizeX = double.Parse(styleComponent.Substring(6, styleComponent.Length - 6 - offset),
                                                     CultureInfo.InvariantCulture.NumberFormat);

                            changed = changed || (this.size.Width != origSizeX);

                            styleComponents[i] = "width:" + this.size.Width.ToString("0.##", numberInfo) + "pt";
                        }
                    }

                    // Reassembled in the original order, so the pairs that were not touched, such
                    // as z-index and the relative-position settings, are kept.
                    office2007Shape.Attributes("style").First().Value = string.Join(";", styleComponents);
                }

                currentParagraph++;
            }

            // Continues from whichever pass numbered more shapes in this chunk.
            currentParagraph = Math.Max(currentParagraph, backup2);
        }

        /// <summary>
        /// Attention: Use first paragraph of shape only for this bookmark insert approach because it depends on the markup of the shape.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="bookmarkName"></param>
        /// <param name="bookmarkContent"></param>
        /// <param name="styleName"></param>
        protected virtual void InsertMarginBookmark(XElement element, string bookmarkName, string bookmarkContent, string styleName) {
            // Builds one WordprocessingML paragraph with the style, a bookmark around a single run
            // holding the content, and a bookmark id made from a GUID with underscores. Dots are
            // removed from the style name, so "A.B" becomes "AB".
            XElement elementParsed;
            string bookmarkId = Guid.NewGuid().ToString().Replace("-", "_");

            elementParsed = XElement.Parse(
                                           $@"<root xmlns:w=""http://schemas.openxmlformats.org/wordprocessingml/2006/main"">
    <w:p>
        <w:pPr>
            <w:pStyle w:val=""{styleName.Replace(".", "")}"" />
        </w:pPr>
        <w:bookmarkStart w:id=""{bookmarkId}"" w:name=""{bookmarkName}"" />
            <w:r>
                <w:t>{bookmarkContent}</w:t>
            </w:r>
        <w:bookmarkEnd w:id=""{bookmarkId}"" />
    </w:p>
</root>");

            // ReplaceAll removes every existing child of the text box content, so the box ends up
            // holding just this one paragraph.
            element.ReplaceAll(elementParsed.Element("{http://schemas.openxmlformats.org/wordprocessingml/2006/main}p"));
        }

        #endregion

        #region Utility Methods

        public virtual bool HasLinkToMargin(List<string> deletedBookmarkMargins) {
            // If there are no REF fields at all, it returns false without checking any names. An
            // empty bookmark list also always gives false.
            if (this.document.Fields.All(x => x.Type != WdFieldType.wdFieldRef)) {
                return false;
            }

            // A field matches when its code text contains any bookmark name as a substring.
            return this.document.Fields.Any(fld => fld.Type == WdFieldType.wdFieldRef && deletedBookmarkMargins.Any(bookmark => fld.Code.Text.Contains(bookmark)));
        }

        public virtual void RemoveLinkToMargins(List<string> deletedBookmarkMargins) {
            // Each REF field that mentions a removed bookmark gets the literal code "unreferenced
            // link" and is updated. After the first matching bookmark, the remaining bookmarks are
            // not checked for that field.
            foreach (Field fld in this.document.Fields) {
                if (fld.Type == WdFieldType.wdFieldRef) {
                    foreach (string bookmark in deletedBookmarkMargins) {
                        if (fld.Code.Text.Contains(bookmark)) {
                            fld.Code.Text = "unreferenced link";
                            fld.Update();
                            break;
                        }
                    }
                }

                // Every Field wrapper is released, including fields that are not REF fields.
                fld.Dispose();
            }
        }

        protected virtual bool IsParagraphMarginShape(Shape s) {
            bool result = false;
            try {
                // Either prefixed field identifies the box. When neither matches, the text style
                // is checked against the two margin style names.
                result = s.AlternativeText.StartsWith(this.marginShapeNamePrefix) || s.Name.StartsWith(this.marginShapeNamePrefix);

                //  Anchored to previous specification via style name
                if (!result) {
                    string style = (s.TextFrame.TextRange.Style as Style).NameLocal;
                    result = (style == this.leftMarginStyleName || style == this.rightMarginStyleName);
                }
            } catch {
                // Any COM failure, for example a shape without a text frame, makes the shape count
                // as not a margin.
                result = false;
            }

            return result;
        }

        public virtual bool IsParagraphFormattedWithMargin(Paragraph p) {
            // The found shape is handed back through an out value that this method ignores, so
            // only its existence matters.
            return this.TryGetParagraphMarginShape(p, out var dummy);
        }

        public virtual bool TryGetParagraphMarginContent(Paragraph p, out string content) {
            content = null;

            bool found = this.TryGetParagraphMarginShape(p, out Shape shape);
            if (found) {
                // Returns the box's raw text, including any trailing paragraph mark, and then
                // releases the shape.
                content = shape.TextFrame.TextRange.Text;
                shape.Dispose();
            }

            return found;
        }

        public virtual bool TryGetParagraphMarginBookmarkID(Paragraph p, out string bookmarkID) {
            bookmarkID = null;

            bool found = this.TryGetParagraphMarginShape(p, out Shape shape);

            if (found) {
                // Returns the first bookmark in the box whose name starts with the bookmark
                // prefix. A margin box without such a bookmark makes the method return false.
                foreach (Bookmark b in shape.TextFrame.TextRange.Bookmarks) {
                    if (b.Name.StartsWith(this.marginShapeBookmarkPrefix)) {
                        bookmarkID = b.Name;
                        return true;
                    }
                }

                found = false;
            }

            return found;
        }

        /// <summary>
        /// Tries the get paragraph margin.
        /// </summary>
        /// <param name="p">The paragraph.</param>
        /// <param name="shape">The shape found.</param>
        /// <returns>True if prototypical margin shape was found.</returns>
        protected virtual bool TryGetParagraphMarginShape(Paragraph p, out Shape shape) {
            // Only shapes anchored within the paragraph's range are searched. The first match goes
            // to the caller undisposed, and the caller then owns it. Every non-matching shape is
            // released.
            ShapeRange shapes = p.Range.ShapeRange;

            int shapeCount = shapes.Count;
            for (int i = 1; i <= shapeCount; i++) {
                shape = shapes[i];
                if (this.IsParagraphMarginShape(shape)) {
                    return true;
                }

                shape.Dispose();
            }

            shape = null;
            return false;
        }

        /// <summary>
        /// Determines whether all paragraphs in the selection have margins.
        /// </summary>
        /// <returns>
        /// true if all paragraphs in the selection have margins
        /// </returns>
        public virtual bool IsSelectionFormattedWithMargins() {
            // Returns true only if every formattable paragraph in the selection has a margin.
            // Empty and heading-styled paragraphs without a margin keep the previous result, so a
            // selection made only of such paragraphs gives false.
            this.PrepareParagraphMarginStyles();

            bool result = false;
            bool isUnformattable;
            Style marginStyle;

            HashSet<int> deletedRanges = new HashSet<int>();
            bool hasNonmarginRevisions;
            // Only the position set and the flag are needed here, so no revision map is built.
            this.GetDeletedRevisionRanges(out deletedRanges, out hasNonmarginRevisions, null);
            // Releases the Application wrapper when the method ends.
            using (Application app = this.document.Application) {
                foreach (Paragraph p in app.Selection.Paragraphs) {
                    // Empty paragraphs cannot be formatted and are ignored
                    isUnformattable = string.IsNullOrWhiteSpace(p.Range.Text);

                    if (!isUnformattable) {
                        marginStyle = p.Style as Style;
                        isUnformattable = this.styleBlacklist.Contains(marginStyle.NameLocal);
                    }

                    bool previous = result;
                    // For example, [margin, empty, margin] gives true, and [margin, no margin]
                    // breaks with false at the second paragraph.
                    result = IsParagraphFormattedWithMargin(p);
                    if (result) {
                        // A margin whose paragraph start lies in a deleted margin revision counts
                        // as missing. The flag is true whenever any such deletion exists.
                        result = !hasNonmarginRevisions || !deletedRanges.Contains(p.Range.Start);
                    }

                    if (isUnformattable && !result) {
                        result = previous;
                        continue;
                    }

                    if (!result) {
                        break;
                    }


                    p.Dispose();
                }
            }

            return result;
        }

        #endregion

        #region Remove Margins

        /// <summary>
        /// Removes margins from all paragraphs selected.
        /// </summary>
        public virtual void RemoveMarginsFromSelection() {
            // Works in two phases. All shapes and bookmarks are collected first, so a Cancel in
            // the dialog returns before anything is deleted.
            this.PrepareParagraphMarginStyles();

            List<string> deletedMarginBookmarks = new List<string>();
            List<KeyValuePair<Paragraph, Shape>> paragraphsWithMarginShape = new List<KeyValuePair<Paragraph, Shape>>();

            using (Paragraphs ps = this.document.Application.Selection.Paragraphs) {
                foreach (Paragraph p in ps.ToList()) {   // Iterate over copy because selection changes
                    this.GetMarginInfo(p, deletedMarginBookmarks, paragraphsWithMarginShape);
                }

                // Check bookmarks in fields
                bool cancel;
                // If any REF field points at a collected bookmark, the user is asked to confirm,
                // and Cancel ends the method without changes.
                this.CheckLinkToParagraphNumbers(deletedMarginBookmarks, out cancel);
                if (cancel) {
                    return;
                }

                // first delete all shapes
                foreach (var p in paragraphsWithMarginShape) {
                    this.RemoveMarginFromParagraph(p.Key, p.Value);
                }

                // now remove field if necessary
                this.RemoveLinkToMargins(deletedMarginBookmarks);
            }
        }

        /// <summary>
        /// Records the first bookmark of any name in the box, plus the paragraph with its
        /// undisposed shape. The shape is deleted later.
        /// </summary>
        private bool GetMarginInfo(Paragraph p, List<string> marginBookmarks, List<KeyValuePair<Paragraph, Shape>> paragraphsWithMarginShape) {
            Shape s;
            bool found = this.TryGetParagraphMarginShape(p, out s);

            if (found) {
                Bookmark b = s.TextFrame.TextRange.Bookmarks.FirstOrDefault();
                if (b != null) {
                    marginBookmarks.Add(b.Name);
                }

                paragraphsWithMarginShape.Add(new KeyValuePair<Paragraph, Shape>(p, s));
            }

            return found;
        }

        private void CheckLinkToParagraphNumbers(List<string> deletedMarginBookmarks, out bool cancel) {
            cancel = false;
            if (this.HasLinkToMargin(deletedMarginBookmarks)) {
                // The OK or Cancel warning. Only a Cancel result sets cancel.
                Func<MessageBoxResult> funcForDialog = () => MessageBox.Show(Resource.WarningUnlinkMargin, Resource.WarningUnlinkMarginCaption, MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, MessageBoxResult.Yes);
                MessageBoxResult result = MessageBoxResult.Cancel;

                if (WaitDialogController.IsRunning) {
                    // While the wait dialog is running, the message box is shown through
                    // WaitDialogController.Invoke. Otherwise it is shown directly.
                    result = (MessageBoxResult)WaitDialogController.Invoke(funcForDialog, Array.Empty<object>());
                } else {
                    result = funcForDialog();
                }

                cancel = (result == MessageBoxResult.Cancel);
            }
        }

        private void RemoveMarginFromParagraph(Paragraph p, Shape shape = null) {
            // The user's selection is saved first and selected again after the deletion.
            Range sel = this.PreserveRealSelection();

            // unfortunately this is the only way of deleting the margin shape reliably
            // (i.e. even if it is too close to the other shapes)
            if (shape == null) {
                // With no shape given, the paragraph's margin shape is looked up. Nothing is
                // deleted if none is found.
                if (this.TryGetParagraphMarginShape(p, out shape)) {
                    shape.Delete();
                }
            } else {
                shape.Delete();
            }

            sel.Select();
        }

        /// <summary>
        /// Returns the current selection range. If that range lies outside the main text, for
        /// example inside a text box, the first selected shape's anchor is returned instead, so
        /// selecting it again later lands in body text.
        /// </summary>
        private Range PreserveRealSelection() {
            // NOTE: There is no function to obtain the shape's range explicitly.
            // However, we can test whether we have a shape selected to see if the shape is selected instead of the content range.
            Range sel = this.document.ActiveWindow.Selection.Range;

            if (sel.StoryType != WdStoryType.wdMainTextStory) {
                Shape shape = sel.ShapeRange.FirstOrDefault();
                if (shape != null) {
                    sel = shape.Anchor;
                }
            }

            return sel;
        }

        /// <summary>
        /// Attempts to remove a margin from a paragraph.
        /// </summary>
        /// <param name="p">The Paragraph to remove the margin from.</param>
        public void RemoveMarginsFromParagraph(Paragraph p) {
            // Public entry point that looks up the paragraph's margin shape itself. Unlike
            // RemoveMarginsFromSelection, it does not check REF fields first.
            this.RemoveMarginFromParagraph(p, null);
        }

        #endregion

        /// <summary>
        /// Prepares the paragraph styles.
        /// </summary>
        public abstract void PrepareParagraphMarginStyles();

        /// <summary>
        /// Gets the vertical margin of the controller.
        /// </summary>
        /// <returns></returns>
        protected abstract int GetParagraphNumberVerticalMargin();

        /// <summary>
        /// Gets the horizontal margin of the controller.
        /// </summary>
        /// <param name="leftHorizontalMargin">The left horizontal margin.</param>
        /// <param name="rightHorizontalMargin">The right horizontal margin.</param>
        protected abstract void GetParagraphNumberHorizontalMargin(out int leftHorizontalMargin, out int rightHorizontalMargin);

        /// <summary>
        /// Gets the text.
        /// </summary>
        /// <param name="number">The number.</param>
        /// <param name="p">The paragraph.</param>
        /// <returns></returns>
        protected abstract string GetText(int number, Paragraph p);

        /// <summary>
        /// XML-pass variant that receives the number and the box's current text, used where no
        /// Paragraph object is available.
        /// </summary>
        protected abstract string GetText(int currentParagraph, string oldValue);

        /// <summary>
        /// Gets the unique bookmark name.
        /// </summary>
        /// <returns></returns>
        public abstract string GetUniqueBookmarkName();

        #region Properties

        /// <summary>
        /// Gets or sets the margin position.
        /// </summary>
        /// <value>
        /// The margin position.
        /// </value>
        public MarginPosition MarginPosition {
            // Changing the position affects only later side decisions in GetMarginPosition.
            // Existing boxes move only when UpdateMargins runs with updatePositions.
            get => this.marginPosition;
            set => this.marginPosition = value;
        }

        #endregion

        /// <summary>
        /// Returns the GUID as 32 hex digits without hyphens. Appended to the shape prefix, it
        /// gives shape names that contain no hyphen.
        /// </summary>
        protected string CompressGUID(Guid guid) {
            return guid.ToString().Replace("-", "");
        }

        #region Fields

        /// <summary>
        /// The Word document whose shapes, styles, revisions and fields every member reads and
        /// changes.
        /// </summary>
        protected Document document;

        /// <summary>
        /// Kept private, so subclasses read it through LeftMarginStyleName.
        /// </summary>
        private string leftMarginStyleName;

        protected string rightMarginStyleName;

        /// <summary>
        /// Matched against shape names and alternative text, and used inside XPath literals during
        /// the XML pass.
        /// </summary>
        protected string marginShapeNamePrefix;

        /// <summary>
        /// Matched by TryGetParagraphMarginBookmarkID when it looks for a box's bookmark.
        /// </summary>
        protected string marginShapeBookmarkPrefix;

        protected MarginPosition marginPosition;

        /// <summary>
        /// Added to top on both sides in GetMarginPosition after the user settings have been
        /// applied.
        /// </summary>
        protected int standardVerticalMargin = 0;

        /// <summary>
        /// Also decides whether UpdateWordML forces box heights. Heights are forced only while this
        /// is msoFalse.
        /// </summary>
        protected MsoTriState autoSizeBoxes = MsoTriState.msoFalse; // Preconfigured with false because this does not match the MSDN margin box specification. Automatic resizing would not achieve the intended appearance with transparent fill color attributes.

        #endregion
    }
}
