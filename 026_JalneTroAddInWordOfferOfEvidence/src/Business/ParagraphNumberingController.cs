/*
 * Numbers paragraphs with text shapes in the margin, placed on alternating right and left sides of
 * the page, by extending MarginController. The numbering start, the next free number and the
 * margin spacing come from Controller. Each formatting entry point first refreshes startNumber and
 * nextNumber, then lets the base class do the work. Afterwards it writes the new next number back
 * to Controller. The two GetText overrides produce the shape text: newly formatted paragraphs
 * count up from nextNumber, and a full update counts up from startNumber.
 */
using NetOffice.WordApi;
using JalneTro.AddIn.Shared.Word;
using System;
using NetOffice.WordApi.Enums;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Business
{
    public class ParagraphNumberingController : MarginController
    {
        Controller controller;
        /// <summary>
        /// Both fields are only correct after UpdateNumbers, which every public formatting entry
        /// point calls before using the base class.
        /// </summary>
        private int startNumber = 1;
        private int nextNumber = 1;

        public ParagraphNumberingController(Controller controller, Document document, string marginStyleName, string marginShapeNamePrefix, string marginShapeBookmarkPrefix)
            : base(document, MarginPosition.RightLeftPageAlternate, marginStyleName, marginStyleName, marginShapeNamePrefix, marginShapeBookmarkPrefix)
        {
            this.controller = controller;
        }

        protected override void PrepareStyleBlacklist()
        {
            base.PrepareStyleBlacklist();
            // Adds the evidence base style to the blacklist the base class keeps.
            styleBlacklist.Add("JalneTroLAW.EvidenceBaseStyle");
        }

        public override void PrepareParagraphMarginStyles()
        {
            using (var styles = document.Styles)
            {
                Style style = null;
                try
                {
                    // The indexer throws when the style does not exist. The empty catch leaves
                    // style null, and the style is then created.
                    style = styles["JalneTroLAW.MarginStyle"];
                }
                catch /* Already catches ALL exceptions */
                {
                }

                if (style == null)
                {
                    // The new style is 8-point and right-aligned, based on Normal.
                    style = styles.Add("JalneTroLAW.MarginStyle");
                    style.BaseStyle = WdBuiltinStyle.wdStyleNormal;
                    style.Font.Size = 8;
                    style.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
                }
            }
        }

        public override int FormatSelectionWithMargins(bool ignoreEmptyParagraphs = true)
        {
            this.UpdateNumbers();
            var paragraphCount = base.FormatSelectionWithMargins(ignoreEmptyParagraphs);
            // For example, with nextNumber at 5 and three paragraphs formatted, the next number
            // stored is 8.
            controller.SetNextParagraphNumber(paragraphCount + nextNumber);
            return paragraphCount;
        }
        public override void FormatParagraphWithMargin(Paragraph p, bool ignoreEmptyParagraphs = true)
        {
            this.UpdateNumbers();
            base.FormatParagraphWithMargin(p, ignoreEmptyParagraphs);
            // A single paragraph moves the next number on by exactly one.
            controller.SetNextParagraphNumber(1 + nextNumber);
        }
        public override int UpdateMargins(bool updatePositions)
        {
            this.UpdateNumbers();
            var paragraphCount = base.UpdateMargins(updatePositions);
            // A full update renumbers from startNumber. For example, a start of 1 and 20
            // paragraphs stores 21 as the next number.
            controller.SetNextParagraphNumber(paragraphCount + startNumber);
            return paragraphCount;
        }

        private void UpdateNumbers()
        {
            startNumber = controller.GetParagraphNumberingStart();
            nextNumber = controller.GetNextParagraphNumber();
        }

        protected override int GetParagraphNumberVerticalMargin()
        {
            return controller.GetParagraphNumberVerticalMargin();
        }

        protected override void GetParagraphNumberHorizontalMargin(out int leftHorizontalMargin, out int rightHorizontalMargin)
        {
            leftHorizontalMargin = rightHorizontalMargin = controller.GetParagraphNumberHorizontalMargin();
        }

        protected override string GetText(int number, Paragraph p)
        {
            return (nextNumber + number).ToString();
        }

        protected override string GetText(int currentParagraph, string oldValue)
        {
            return (startNumber + currentParagraph).ToString();
        }

        public override string GetUniqueBookmarkName()
        {
            // Builds each name from the prefix and a newly compressed GUID, so every call returns
            // a different name.
            return this.marginShapeBookmarkPrefix + CompressGUID(Guid.NewGuid());
        }

        public override void RemoveMarginsFromSelection()
        {
            base.RemoveMarginsFromSelection();
        }
    }
}
