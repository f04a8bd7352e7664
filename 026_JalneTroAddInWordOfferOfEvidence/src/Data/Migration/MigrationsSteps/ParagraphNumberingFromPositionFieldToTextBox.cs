/*
 * Converts each margin paragraph number into a floating text box. Transform collects every
 * paragraph styled "OfferOfEvidence.MarginStyle" along with the paragraph that follows it, then
 * deletes the margin paragraphs. It rebuilds that style and numbers the followers in order,
 * starting at 1 or at the stored custom property "OfferOfEvidenceParagraphStartNumber". Each
 * follower then gets a small page-positioned text box holding its number. The style has to be
 * recreated before any boxes are made, because each box's text takes that style.
 */
using NetOffice.OfficeApi.Enums;
using NetOffice.WordApi;
using NetOffice.WordApi.Enums;
using JalneTro.AddIn.Word.OfferOfEvidence.Business;
using static JalneTro.AddIn.Shared.AddInBase;
using JalneTro.Shared.Document;
using JalneTro.Core.Helper;
using System;
using System.Collections.Generic;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Data.Migration.MigrationsSteps
{
    /// <summary>
    /// Migrates a document from 1.1.0.0 to 1.1.0.1
    ///
    /// Paragraph numbering:
    /// Deletes the MarginField with the PARAGRAPH-Numbering
    /// Inserts a MarginTextBox with the Number, at the right position.
    /// </summary>
    public class ParagraphNumberingFromPositionFieldToTextBox : MigrationStep
    {
        /// <summary>
        /// The base class receives the source and target versions this step converts between.
        /// </summary>
        public ParagraphNumberingFromPositionFieldToTextBox()
            : base(Version.Parse("1.1.0.0"), Version.Parse("1.1.0.1"))
        {
        }

        public override void Transform(DataContainer container, object wordDoc)
        {
            if (wordDoc != null)
            {
                LinkedList<Paragraph> fieldsToDelete = new LinkedList<Paragraph>();
                // Holds the paragraph after each margin paragraph; a margin paragraph with no
                // successor adds nothing here.
                LinkedList<Paragraph> paragraphs = new LinkedList<Paragraph>();

                Paragraph nextParagraph;
                Document doc = wordDoc as Document;

                foreach (Paragraph paragraph in doc.Paragraphs)
                {
                    if ((paragraph.Style as Style).NameLocal == "OfferOfEvidence.MarginStyle")
                    {
                        fieldsToDelete.AddLast(paragraph);

                        nextParagraph = paragraph.Next();
                        if (nextParagraph != null)
                        {
                            paragraphs.AddLast(nextParagraph);
                        }
                    }
                }

                // Deleting only after the scan keeps the Paragraphs collection unchanged while it
                // is being enumerated.
                foreach (Paragraph field in fieldsToDelete)
                {
                    field.Range.Delete();
                }
                RecreateMarginStyle(doc);

                int number = 1;

                if (TryGetDocumentProperty(doc, "OfferOfEvidenceParagraphStartNumber", out object storedStartNumber))
                {
                    // The stored property value must be a boxed int for this cast to succeed.
                    number = (int)storedStartNumber;
                }

                foreach (Paragraph p in paragraphs)
                {
                    FormatParagraphWithTextBox(doc, p, number);
                    number++;
                }
            }
        }

        /// <summary>
        /// Builds one borderless 35×20 text box anchored to p.Range, with its text in the margin
        /// style.
        /// </summary>
        private void FormatParagraphWithTextBox(Document doc, Paragraph p, int number)
        {
            var styles = doc.Styles;
            var marginStyle = styles["OfferOfEvidence.MarginStyle"] as Style;
            var normalStyle = styles[WdBuiltinStyle.wdStyleNormal] as Style;
            float pleft = 0;
            float pTop = 0;

            if (OfficeVersion.IsOffice2010OrHigher && OfficeVersionHelper.IsOffice2010OrHigher(doc.CompatibilityMode))
            {
                // Left indent is subtracted from the text's page position to get the paragraph's
                // left edge; e.g. position 120 and indent 36 give 84, so the box spans 44 to 79,
                // leaving a 5-point gap.
                pleft = -p.LeftIndent;
                pleft += (float)p.Range.get_Information(WdInformation.wdHorizontalPositionRelativeToPage);
                pTop = (float)p.Range.get_Information(WdInformation.wdVerticalPositionRelativeToPage);
            }

            // When the version check fails, pleft and pTop stay 0 and the box is placed at -40
            // horizontally.
            var textBox = doc.Shapes.AddTextbox(MsoTextOrientation.msoTextOrientationHorizontal, pleft - 40f, pTop, 35, 20, p.Range);
            textBox.Line.Visible = MsoTriState.msoFalse;
            // -1 is the COM true value.
            textBox.WrapFormat.AllowOverlap = -1;
            // Sets the text to the left of the argument text
            textBox.WrapFormat.Side = WdWrapSideType.wdWrapRight;
            // Positions the text box relative to the page
            textBox.RelativeHorizontalPosition = WdRelativeHorizontalPosition.wdRelativeHorizontalPositionPage;
            if (OfficeVersion.IsOffice2010OrHigher && OfficeVersionHelper.IsOffice2010OrHigher(doc.CompatibilityMode))
            {
                textBox.RelativeVerticalPosition = WdRelativeVerticalPosition.wdRelativeVerticalPositionPage;
                textBox.Top = pTop;
            }

            // The GUID suffix gives every box a distinct name, which is copied into its
            // alternative text.
            textBox.Name = "OOEMarg_" + Utilities.CompressGUID(Guid.NewGuid());
            textBox.AlternativeText = textBox.Name;
            textBox.TextFrame.ContainingRange.Style = marginStyle;
            textBox.TextFrame.TextRange.Text = number.ToString();
        }

        /// <summary>
        /// Any failure, including a missing property, returns false with value left null.
        /// </summary>
        public bool TryGetDocumentProperty(Document doc, string name, out object value)
        {
            value = null;
            NetOffice.OfficeApi.DocumentProperties props = (NetOffice.OfficeApi.DocumentProperties)doc.CustomDocumentProperties;

            try
            {
                value = props[name].Value;
                return true;
            }
            catch
            {
                return false;
            }
        }

        private void RecreateMarginStyle(Document doc)
        {
            Style marginStyle = null;
            try
            {
                // Looking up a missing style throws, and the catch then leaves marginStyle null.
                marginStyle = doc.Styles["OfferOfEvidence.MarginStyle"] as Style;
            }
            catch
            {
            }

            if (marginStyle != null)
            {
                marginStyle.Delete();
            }

            // The old style is deleted first, so this adds it fresh: based on Normal, 8 point and
            // right-aligned.
            Style ooeMarginStyle = doc.Styles.Add("OfferOfEvidence.MarginStyle");
            ooeMarginStyle.BaseStyle = WdBuiltinStyle.wdStyleNormal;
            Font font = ooeMarginStyle.Font as Font;
            ParagraphFormat paragFormat = ooeMarginStyle.ParagraphFormat as ParagraphFormat;
            font.Size = 8;
            paragFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
        }
    }
}
