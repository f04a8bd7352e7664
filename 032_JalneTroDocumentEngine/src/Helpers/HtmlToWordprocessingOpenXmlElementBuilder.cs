/*
 * Static helpers turn values taken from HTML (alignment, style ids, list kinds, lengths and image
 * data) into Open XML WordprocessingML elements. BuildParagraph merges parent and element
 * settings, letting the element value win, and calls BuildParagraphJustification.
 * BuildNumberingAbstract calls BuildNumberingLevel once for each of nine list levels. The unit
 * helpers convert pixels, millimetres, centimetres and percentages into the integer units the
 * markup expects, and BuildDrawing fills an inline picture template. No state is shared, so the
 * methods can be called in any order.
 */
using System;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;

namespace JalneTro.DocumentEngine.Helpers
{
    using System.Globalization;
    using System.Security;

    public static class HtmlToWordprocessingOpenXmlElementBuilder
    {
        public static Break BuildBreak(string type)
        {
            BreakValues rangeValues;
            // The result of TryParse is ignored, so an unknown or empty type leaves the default
            // BreakValues member. Matching ignores case, so "page" gives Page.
            Enum.TryParse(type, true, out rangeValues);

            return new Break { Type = rangeValues };
        }

        /// <summary>
        /// Level indexes start at zero. Bullets use the literal text "o". Ordered levels use a
        /// decimal counter whose text refers to their own level, so level 2 gives "%3.".
        /// </summary>
        public static Level BuildNumberingLevel(int level, bool isUnorderedList)
        {
            NumberingFormat numberFormat = new NumberingFormat { Val = NumberFormatValues.Bullet };
            LevelText levelText = new LevelText { Val = "o" };
            StartNumberingValue startNumberingValue = new StartNumberingValue() { Val = 1 };

            if (!isUnorderedList)
            {
                numberFormat.Val = NumberFormatValues.Decimal;
                levelText.Val = string.Concat("%", (level + 1).ToString(), ".");
            }

            Level oNumberingLevel = new Level(startNumberingValue, numberFormat, levelText) { LevelIndex = level, Tentative = new OnOffValue(true), PreviousParagraphProperties = new PreviousParagraphProperties() };
            oNumberingLevel.PreviousParagraphProperties.Indentation = new Indentation();
            // Each level indents 720 twips further than the one above it, so level 2 gets 2160.
            // The 360 hanging indent pulls the bullet or number back to the left of the text.
            oNumberingLevel.PreviousParagraphProperties.Indentation.Left = (720 * (level + 1)).ToString();
            oNumberingLevel.PreviousParagraphProperties.Indentation.Hanging = "360";

            return oNumberingLevel;
        }

        /// <summary>
        /// Only a decimal point is allowed, so signs, whitespace or group separators throw
        /// FormatException. The factor 50 gives fiftieths of a percent, so "12.5" becomes "625".
        /// </summary>
        public static string CalculateFromPercentage(string input)
        {
            return (50.0 * double.Parse(input, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture)).ToString(CultureInfo.InvariantCulture);
        }

        public static Justification BuildParagraphJustification(string fromParentAlignment)
        {
            // A null argument throws here. Any value other than left, right or center, including
            // "justify", falls back to Both.
            fromParentAlignment = fromParentAlignment.ToLowerInvariant();
            JustificationValues justificationValue = JustificationValues.Both;
            switch (fromParentAlignment)
            {
                case "left":
                    justificationValue = JustificationValues.Left;
                    break;
                case "right":
                    justificationValue = JustificationValues.Right;
                    break;
                case "center":
                    justificationValue = JustificationValues.Center;
                    break;
            }

            return new Justification { Val = new EnumValue<JustificationValues>(justificationValue) };
        }

        /// <summary>
        /// For style and alignment, a non-blank element value takes precedence over the parent
        /// value. The parent value is used only when the element value is blank, and
        /// whitespace-only strings count as absent.
        /// </summary>
        public static Paragraph BuildParagraph(string fromParentAlignment, string fromElementAlignment, string fromParentStyle, string fromElementStyle, string fromElementBackground, NumberingProperties numberingProperties)
        {
            var paragraph = new Paragraph();
            paragraph.ParagraphProperties = new ParagraphProperties();

            if (!string.IsNullOrWhiteSpace(fromParentStyle))
            {
                if (string.IsNullOrWhiteSpace(fromElementStyle))
                {
                    paragraph.ParagraphProperties.ParagraphStyleId = new ParagraphStyleId { Val = fromParentStyle };
                }
                else
                {
                    paragraph.ParagraphProperties.ParagraphStyleId = new ParagraphStyleId { Val = fromElementStyle };
                }
            }
            else if (!string.IsNullOrWhiteSpace(fromElementStyle))
            {
                paragraph.ParagraphProperties.ParagraphStyleId = new ParagraphStyleId { Val = fromElementStyle };
            }

            if (!string.IsNullOrWhiteSpace(fromParentAlignment))
            {
                if (string.IsNullOrWhiteSpace(fromElementAlignment))
                {
                    paragraph.ParagraphProperties.Justification = BuildParagraphJustification(fromParentAlignment);
                }
                else
                {
                    paragraph.ParagraphProperties.Justification = BuildParagraphJustification(fromElementAlignment);
                }
            }
            else if (!string.IsNullOrWhiteSpace(fromElementAlignment))
            {
                paragraph.ParagraphProperties.Justification = BuildParagraphJustification(fromElementAlignment);
            }

            if (numberingProperties != null)
            {
                // A deep clone is attached, so the caller can pass the same NumberingProperties
                // instance for many paragraphs without it gaining this paragraph as a parent.
                paragraph.ParagraphProperties.NumberingProperties = numberingProperties.CloneNode(true) as NumberingProperties;
            }

            if (!string.IsNullOrWhiteSpace(fromElementBackground))
            {
                if (paragraph.ParagraphProperties.Shading == null)
                {
                    paragraph.ParagraphProperties.Shading = new Shading();
                }

                // The background string is written to the fill attribute as given, with no
                // conversion.
                paragraph.ParagraphProperties.Shading.Fill = fromElementBackground;
            }

            return paragraph;
        }

        public static long CalcDrawingSizeWithPixels(int px)
        {
            // Uses 9525 EMU per pixel, which is 914400 EMU per inch at 96 pixels per inch, so 100
            // px gives 952500.
            return px * 9525;
        }

        public static long CalcDrawingSizeWithMillimeters(int mm)
        {
            // Uses 36000 EMU per millimetre, so 10 mm gives 360000.
            return mm * 36000;
        }

        /// <summary>
        /// Width and height are placed directly in the extent attributes, so they must already be
        /// EMU strings, such as the results of the CalcDrawingSize helpers. Placeholder {0} is the
        /// image relationship id, {1} and {2} are the sizes, and {3} and {4} are the title and
        /// description.
        /// </summary>
        public static Drawing BuildDrawing(string imageRelId, string absolutWidth, string absolutHeight, string title, string description)
        {
            string drawingText = @"<wp:inline xmlns:wp=""http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing"">
                        <wp:extent cx=""{1}"" cy=""{2}""/>
						<wp:docPr id=""1"" name=""OOParser Image"" title=""{3}"" descr=""{4}""/>
						<a:graphic xmlns:a=""http://schemas.openxmlformats.org/drawingml/2006/main"">
							<a:graphicData uri=""http://schemas.openxmlformats.org/drawingml/2006/picture"">
								<pic:pic xmlns:pic=""http://schemas.openxmlformats.org/drawingml/2006/picture"">
									<pic:nvPicPr>
										<pic:cNvPr id=""0"" name=""OOParser Image""/> 
										<pic:cNvPicPr>
											<a:picLocks noChangeAspect=""1"" noChangeArrowheads=""1""/>
										</pic:cNvPicPr>
									</pic:nvPicPr>
									<pic:blipFill>
										<a:blip r:embed=""{0}"" xmlns:r=""http://schemas.openxmlformats.org/officeDocument/2006/relationships"" />
                                        <a:srcRect/>
										<a:stretch>
											<a:fillRect/>
										</a:stretch>
									</pic:blipFill>
									<pic:spPr bwMode=""auto"">
										<a:xfrm>
											<a:off x=""0"" y=""0""/>
											<a:ext cx=""{1}"" cy=""{2}""/>
										</a:xfrm>
										<a:prstGeom prst=""rect"">
											<a:avLst/>
										</a:prstGeom>
									</pic:spPr>
								</pic:pic>
							</a:graphicData>
						</a:graphic>
					</wp:inline>".Replace(Environment.NewLine, string.Empty);
            // CR, LF and tab characters are removed one by one, so the template loses its line
            // breaks whichever line-ending convention it was saved with.
            drawingText = drawingText.Replace("\r", string.Empty);
            drawingText = drawingText.Replace("\n", string.Empty);
            drawingText = drawingText.Replace("\t", string.Empty);
            // Each value is XML-escaped before formatting, so quotes, ampersands or angle brackets
            // in a title cannot end an attribute early.
            drawingText = string.Format(
                drawingText,
                SecurityElement.Escape(imageRelId),
                SecurityElement.Escape(absolutWidth),
                SecurityElement.Escape(absolutHeight),
                SecurityElement.Escape(title),
                SecurityElement.Escape(description));

            // Setting InnerXml parses the string into child elements of the Drawing.
            return new Drawing { InnerXml = drawingText };
        }

        public static AbstractNum BuildNumberingAbstract(int newAbstractNumber, bool isUnorderedList)
        {
            AbstractNum abstractNum = new AbstractNum() { AbstractNumberId = newAbstractNumber };
            abstractNum.MultiLevelType = new MultiLevelType() { Val = new EnumValue<MultiLevelValues>(MultiLevelValues.HybridMultilevel) };

            // Builds levels 0 through 8, which gives the nine list levels WordprocessingML allows
            // in an abstract numbering definition.
            for (int i = 0; i <= 8; ++i)
            {
                Level oNumberingLevel = BuildNumberingLevel(i, isUnorderedList);
                abstractNum.AppendChild(oNumberingLevel);
            }

            return abstractNum;
        }

        public static string CalculateFromDxaOrLenghtUnit(string dxaOrLengthUnit)
        {
            var lenghtUnit = dxaOrLengthUnit.ToLowerInvariant();
            // Only centimetre values are converted. Any other input is assumed to be in dxa and is
            // returned unchanged with its original casing.
            if (lenghtUnit.Contains("cm"))
            {
                double centimeter;

                // The text before "cm" must be a plain decimal number. A leading space or a sign
                // makes the parse fail, and the input is then returned unchanged.
                if (double.TryParse(lenghtUnit.Split(new[] { "cm" }, StringSplitOptions.RemoveEmptyEntries)[0], NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out centimeter))
                {
                    // 567 twips per centimetre is about 1440 divided by 2.54, and the result is
                    // rounded down, so "2.5cm" gives 1417.5 and then "1417".
                    return Math.Floor(centimeter * 567).ToString(CultureInfo.InvariantCulture);
                }
            }

            return dxaOrLengthUnit;
        }
    }
}
