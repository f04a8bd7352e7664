/*
 * Inserts a sub-template, identified by a Guid, as a new section of the active Word document.
 * First the selection is checked to lie in the main text, outside tables, fields, content controls
 * and similar areas. The user then chooses the current page's start, the cursor, or the next page.
 * A section is created there and bookmarked with an id derived from the Guid. The whole document's
 * Open XML goes to a service, and the flat XML it returns is inserted into the document. Screen
 * updating, an undo record and the caller's protection callbacks wrap the work, and cleanup runs
 * either at once or from the insertion's completion callback.
 */
using System;
using System.Diagnostics;
using System.IO;
using NetOffice.OfficeApi;
using NetOffice.WordApi;
using NetOffice.WordApi.Enums;
using JalneTro.AddIn.Shared.Extensions;
using JalneTro.AddIn.Word.Misc;
using JalneTro.Core.Extensions;
using JalneTro.Core.Helper;
using JalneTro.Core.Interfaces;
using JalneTro.Core.IPC;
using JalneTro.UI.Components.Shared.MessageBox;
using FontAwesome.WPF;
using JalneTro.Shared.Helper;
using IOException = System.IO.IOException;
using Paragraph = NetOffice.WordApi.Paragraph;
using Selection = NetOffice.WordApi.Selection;
using Table = NetOffice.WordApi.Table;

namespace JalneTro.AddIn.Word.DocumentActions
{
    public class SubTemplateInserter : BaseDocAction
    {
        public SubTemplateInserter(Document document, IRibbonUI ribbonUI):base(document, ribbonUI) {}
        
        /// <summary>
        /// initDocumentProtectionSettings runs before any edit, while
        /// restoreProtectionAndResumeTracking and onSuccessAction run inside cleanup. The range is
        /// checked twice, once here for the selection and once for the chosen target position.
        /// </summary>
        internal void Insert(nint windowHandle, Guid id, string displayName, Action initDocumentProtectionSettings,
            Action restoreProtectionAndResumeTracking, Action onSuccessAction)
        {
            if (!CheckRange(Application.Selection.Range))
            {
                return;
            }
            JalneTro.UI.Components.Shared.MessageBox
                .GenericMessageBox
                .ShowDialog<int?>(windowHandle, JalneTro.AddIn.Shared.Resource.SubTemplateInsertPosition,
                    JalneTro.AddIn.Shared.Resource.SubTemplateInsertPositionDescription, FontAwesome.WPF.FontAwesomeIcon.None)
                .DefaultResult(null)
                .WithButton(JalneTro.AddIn.Shared.Resource.SubTemplateInsertPositionChooseBefore, -1,false,false,FontAwesomeIcon.ArrowCircleUp,null,JalneTro.AddIn.Shared.Resource.SubTemplateInsertPositionChooseBeforeDescription,true)
                .WithButton(JalneTro.AddIn.Shared.Resource.SubTemplateInsertPositionChooseCurrent, 0,false,false,FontAwesomeIcon.ArrowCircleRight,null,JalneTro.AddIn.Shared.Resource.SubTemplateInsertPositionChooseCurrentDescription,true)
                .WithButton(JalneTro.AddIn.Shared.Resource.SubTemplateInsertPositionChooseAfter, 1,false,false,FontAwesomeIcon.ArrowCircleDown,null,JalneTro.AddIn.Shared.Resource.SubTemplateInsertPositionChooseAfterDescription,true)
                .ArrangeAsChooser().InvokeCallbackOn(JalneTroWordAddIn.Singleton.UiDispatcher).Show(result =>
                {
                    // A closed dialog yields null; then nothing is edited and none of the
                    // callbacks runs.
                    if (!result.HasValue)
                    {
                        return;
                    }
                    initDocumentProtectionSettings();
                    // Becomes true once cleanup is handed to the flat XML insertion; from then on
                    // the finally block must not run it a second time.
                    var isInFlatXml = false;
                    Action cleanup = null;
                    UndoRecord undoRecord = null;
                    try
                    {
                        ScreenUpdating = false;
                        var currentRange = Application.Selection.Range;

                        // Custom undo records are used only on Office 2010 or later, grouping
                        // every edit under displayName as one undo step.
                        if (JalneTro.AddIn.Shared.AddInBase.OfficeVersion.IsOffice2010OrHigher)
                        {
                            undoRecord = Application.UndoRecord;
                            undoRecord.StartCustomRecord(displayName);
                        }

                        // Cleanup restores screen updating and protection, then closes the undo
                        // record and scrolls to the selection; failures in those last two steps
                        // are only traced.
                        cleanup = () =>
                        {
                            onSuccessAction?.Invoke();
                            ScreenUpdating = true;
                            restoreProtectionAndResumeTracking();
                            try
                            {
                                undoRecord?.EndCustomRecord();
                            Application.ActiveWindow.ScrollIntoView(Application.Selection);
                            }
                            catch (Exception e)
                            {
                                Trace.TraceWarning("Could not create EndCustomRecord @ SubTemplateInserter" + e.ToMessageStack());
                            }
                        };
                        //Section generation
                        string sectionId = "OOSub_" + id.ToString().Replace("-", "");
                        var insertionPositionRange = FindRange(result.Value, currentRange);
                        // The target position is checked like the selection was; if it fails, the
                        // error box is shown and only cleanup runs.
                        if (CheckRange(insertionPositionRange))
                        {
                            var sectionRange = InsertNewSection(insertionPositionRange);
                            // The bookmark name is "OOSub_" followed by the Guid's 32 hex digits
                            // without dashes. It is added before CallService reads the document's
                            // XML, so the XML sent to the service already contains it.
                            sectionRange.Bookmarks.Add(sectionId);
                            CallService(ref isInFlatXml, id, cleanup);

                        }
                    }
                    catch (Exception e)
                    {
                        Trace.TraceError("SubTemplate not insertable: " + e.ToMessageStack());
                        System.Windows.Forms.MessageBox.Show(Resource.SubTemplateInsertionFailed,
                            JalneTro.AddIn.Shared.Resource.ErrorTitle, System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Hand);
                    }
                    finally
                    {
                        // isInFlatXml is true only when InsertFlatXml was called without throwing;
                        // in that case its callback runs cleanup.
                        if (!isInFlatXml && cleanup != null)
                            cleanup();
                    }
                });
        }

        /// <summary>
        /// Returns true only for a range in the main text story that lies outside content controls,
        /// tables, headers and footers, notes, the comment pane, master documents and Word mail. On
        /// Office 2013 or later, cover pages, field codes and results, citations and bibliographies
        /// are excluded too. An error box is shown for false unless showMessage is false.
        /// </summary>
        private static bool CheckRange(Range currentRange, bool showMessage = true)
        {
            var result = currentRange.ParentContentControl == null && 
                         currentRange.StoryType == WdStoryType.wdMainTextStory && 
                         !(bool)currentRange.Information(WdInformation.wdInClipboard) && 
                         !(bool)currentRange.Information(WdInformation.wdInCommentPane) &&
                         !(bool)currentRange.Information(WdInformation.wdInEndnote) &&
                         !(bool)currentRange.Information(WdInformation.wdInFootnote) &&
                         !(bool)currentRange.Information(WdInformation.wdInFootnoteEndnotePane) &&
                         !(bool)currentRange.Information(WdInformation.wdInHeaderFooter) &&
                         (int)currentRange.Information(WdInformation.wdInWordMail) == 0 &&
                         !(bool)currentRange.Information(WdInformation.wdInMasterDocument) &&
                         !(bool)currentRange.Information(WdInformation.wdWithInTable);

            if (result && JalneTro.AddIn.Shared.AddInBase.OfficeVersion.IsOffice2013OrHigher)
            {
                result = !(bool)currentRange.Information(WdInformation.wdInCoverPage) &&
                         !(bool)currentRange.Information(WdInformation.wdInFieldCode) &&
                         !(bool)currentRange.Information(WdInformation.wdInFieldResult) &&
                         !(bool)currentRange.Information(WdInformation.wdInContentControl) &&
                         !(bool)currentRange.Information(WdInformation.wdInCitation) &&
                         !(bool)currentRange.Information(WdInformation.wdInBibliography);
            }

            // A collapsed cursor is widened one character each way, so a position touching a
            // content control also counts as inside one; for example a cursor at 10 tests 9 to 11.
            // If this check throws, the range stays insertable.
            if (result && currentRange.Start == currentRange.End)
            {
                var isInContentControl = false;
                try
                {
                    var range = currentRange.Duplicate;
                    range.Start--;
                    range.End++;
                    isInContentControl = (bool)range.Information(WdInformation.wdInContentControl);
                }
                catch (Exception e)
                {
                    Trace.TraceError("SubTemplate range not checkable: " + e.ToMessageStack());
                }
                result = !isInContentControl;
            }

            if (!result & showMessage)
            {
                System.Windows.Forms.MessageBox.Show(Resource.SubTemplateNotInsertable, JalneTro.AddIn.Shared.Resource.ErrorTitle, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            }

            return result;
        }

        /// <summary>
        /// Sends the full document Open XML and the sub-template id to the service, then inserts
        /// the returned flat XML. The ref flag is set before InsertFlatXml, so restoreAction runs
        /// from its completion callback. Any exception resets the flag, so the caller's finally
        /// runs cleanup instead.
        /// </summary>
        private void CallService(ref bool inFlatOpenXml, Guid id, Action restoreAction)
        {
            try
            {
                var copyDocXml = Document.WordOpenXMLSafe();

                var subDocXml = new JalneTroClientServiceProxy(new EmptyJalneTroClientServiceCallback()).Service
                    .AddSubTemplate(copyDocXml, id);
                inFlatOpenXml = true;
                Document.InsertFlatXml(subDocXml, () =>
                {               
                    restoreAction();
                    Trace.TraceInformation("ADDIN::SubTemplateAction end");
                });
            }
            catch (Exception e)
            {
                inFlatOpenXml = false;
                Trace.TraceError("SubTemplate not insertable: " + e.ToMessageStack());
                System.Windows.Forms.MessageBox.Show(Resource.SubTemplateNotInsertable, JalneTro.AddIn.Shared.Resource.ErrorTitle, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            }


        }

        /// <param name="target">the duplicate of the range has to be done before!!!!</param>
        private Range InsertNewSection(Range target, bool unlinkHeaderAndFooter = true)
        {
            // Works from the start of the target, so a selected span is ignored and the insertion
            // point is its first position.
            target.Collapse(WdCollapseDirection.wdCollapseStart);
            // At a section start no leading break is inserted and the existing boundary is used;
            // likewise no trailing break is inserted at the document end.
            var wasAtStart = target.Sections[1].Range.Start == target.Start;
            // Minus one leaves out the final paragraph mark, so a cursor on the last empty
            // paragraph counts as being at the end.
            var endOfDoc = Document.Range().End - 1;
            var wasAtEnd = target.End >= endOfDoc;

            var insertionPosition = target.Start;

            if (!wasAtStart)
            {
                target.InsertBreak(WdBreakType.wdSectionBreakNextPage);
            }
            // The placeholder text gives the new section a real range between the breaks. It is
            // cleared once the trailing break is in place, leaving section collapsed inside the
            // new section.
            target.Text = "Placeholder";
            var section = target.Duplicate;

            target.Collapse(WdCollapseDirection.wdCollapseEnd);
            if (!wasAtEnd)
            {
                target.InsertBreak(WdBreakType.wdSectionBreakNextPage);
            }
            section.Text = "";
            // Links to the previous headers and footers are cut for the new section and for the
            // one after it, so edits in either do not flow across.
            if (unlinkHeaderAndFooter)
            {
                UnlinkSectionFooterAndHeader(section);
                if (!wasAtEnd)
                {
                    var nextSection = section.Next(WdUnits.wdSection);
                    // The following section's distinct first-page header and footer is switched
                    // off when a leading break was inserted; when the insertion was at a section
                    // start, that setting is left untouched.
                    UnlinkSectionFooterAndHeader(nextSection, !wasAtStart ? false : (bool?) null);
                }
            }

            return section;
        }

        /// <summary>
        /// Works on a duplicate of currentRange and maps the chooser value to a position. -1 is the
        /// start of the current page, 0 is the cursor itself, and 1 is the start of the next page,
        /// or the document end if there is no next page.
        /// </summary>
        private Range FindRange(int value, Range currentRange)
        {
            if (value > 1 || value < -1)
            {
                throw new ArgumentOutOfRangeException("value", "-1: Page before, 0: at cursor, 1: next page");
            }
            if (currentRange == null)
            {
                throw new ArgumentNullException("currentRange");
            }
            currentRange = currentRange.Duplicate;

            if (value == -1)
            {
                var oldPos = (int)currentRange.Information(WdInformation.wdActiveEndPageNumber);
                currentRange = currentRange.GoTo(WdGoToItem.wdGoToPage, WdGoToDirection.wdGoToAbsolute, oldPos);
            }
            else if (value == 1)
            {
                var oldPage = (int)currentRange.Information(WdInformation.wdActiveEndPageNumber);
                currentRange = currentRange.GoTo(WdGoToItem.wdGoToPage, WdGoToDirection.wdGoToNext);
                var newPage = (int)currentRange.Information(WdInformation.wdActiveEndPageNumber);

                // When GoTo finds no next page, the page number is unchanged, which is how the
                // missing page is detected.
                if (oldPage == newPage)
                {
                    //No next page found
                    currentRange.Start = Document.Range().End;
                    currentRange.End = currentRange.Start;
                }
            }
            return currentRange;
        }

        /// <summary>
        /// Cuts LinkToPrevious for the primary and first-page headers and footers of the range's
        /// first section. When given, the flag sets DifferentFirstPageHeaderFooter to -1 for true
        /// and 0 for false, the COM values for on and off.
        /// </summary>
        private static void UnlinkSectionFooterAndHeader(Range currentRange, bool? differentNextFirstPageHeader = null)
        {
            //section
            var section = currentRange.Sections[1];

            section.Headers[WdHeaderFooterIndex.wdHeaderFooterFirstPage].LinkToPrevious = false;
            section.Headers[WdHeaderFooterIndex.wdHeaderFooterPrimary].LinkToPrevious = false;
            section.Footers[WdHeaderFooterIndex.wdHeaderFooterFirstPage].LinkToPrevious = false;
            section.Footers[WdHeaderFooterIndex.wdHeaderFooterPrimary].LinkToPrevious = false;

            if (differentNextFirstPageHeader.HasValue)
                section.PageSetup.DifferentFirstPageHeaderFooter = differentNextFirstPageHeader.Value
                    ? -1
                    : 0;
        }
    }
}
