/*
 * Stamps each evidence attachment with an optional picture and a text built from the stamp
 * pattern, and writes the result over or beside the original file. StampAllAttachements hands off
 * to StampFiles, which decodes the stamp picture once and calls StampFile for each evidence that
 * has a file. StampFile chooses a path by file type: Word and Excel files are exported to PDF
 * through Office automation and then stamped like any PDF by StampPdf, while images go through
 * StampImage and come out as PNG. Because the output path can change, the caller's dictionary is
 * updated with the new name, and an exception marks that evidence as failed without stopping the
 * loop.
 */
namespace JalneTro.AddIn.Word.OfferOfEvidence.Business
{
    using NetOffice.ExcelApi;
    using NetOffice.ExcelApi.Enums;
    using NetOffice.WordApi.Enums;
    using PdfSharp.Drawing;
    using PdfSharp.Pdf;
    using PdfSharp.Pdf.IO;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Font = PdfSharp.Drawing.XFont;
    using XApplication = NetOffice.WordApi.Application;
    using Shared = AddIn.Shared.OfferOfEvidence.Localization.Resources;
    using JalneTro.AddIn.Word.OfferOfEvidence.Data;
    using JalneTro.Core.WaitDialog;
    using JalneTro.AddIn.Word.OfferOfEvidence;
    using NetOffice.WordApi.Enums;

    public static class Stamper
    {

        /// <summary>
        /// Returns true when the file can be opened for reading and, for PDFs and images, parsed by
        /// the same loaders that stamping later uses. Any exception is logged and yields false;
        /// other file types pass after the read check alone.
        /// </summary>
        internal static bool TestFileCompability(string file)
        {
            bool success = false;
            XApplication WordApp = null;
            NetOffice.ExcelApi.Application ExcelApp = null;
            string tmpFilename = null;
            try
            {
                var type = StampingUtilities.GetFileType(file);

                // Opening and at once closing the file makes a missing or locked file throw before
                // any type-specific parsing runs.
                using (var inputStream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                }

                tmpFilename = Path.GetTempFileName();
                switch (type)
                {
                    case StampFileType.Pdf:
                        using (var inputStream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            // The document is parsed only to prove it loads and is then discarded;
                            // a malformed PDF surfaces as an exception caught below.
                            PdfReader.Open(inputStream);
                        }
                        break;
                    case StampFileType.Image:
                        StampingUtilities.LoadImage(file);
                        break;
                }
                success = true;
            }
            catch (Exception ex)
            {
                global::JalneTro.AddIn.Word.OfferOfEvidence.SingletonProvider.Logger.Error(@"StampingCompability: " + ex);
            }
            finally
            {
                try
                {
                    // A failed delete is swallowed so cleanup can never replace the method's
                    // result with an exception.
                    File.Delete(tmpFilename);
                }
                catch { }
                if (WordApp != null)
                {
                    WordApp.Quit(false);
                    WordApp = null;
                }
                if (ExcelApp != null)
                {
                    ExcelApp.Quit();
                    ExcelApp = null;
                }
                // Two collect and finalize passes are the usual way to release Office COM
                // wrappers: objects freed by finalizers in the first pass are collected in the
                // second.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            return success;
        }

        /// <summary>
        /// Stamps a PDF
        /// </summary>
        /// <param name="file">file path</param>
        /// <param name="e">evidence</param>
        private static void StampPdf(string file, Evidence e, BitmapImage image, OfferOfEvidenceDataRoot root, out string newFileName)
        {
            // The PDF is rewritten in place, so the reported output name is always the input name.
            newFileName = file;

            var info = root.StampInfo;

            // The source is opened as a form so each page can be drawn as a scaled graphic into a
            // new document, rather than being edited directly.
            XPdfForm form = XPdfForm.FromFile(file);
            PdfDocument toStamp = new PdfDocument();
            toStamp.Options.ColorMode = PdfColorMode.Rgb;
            toStamp.Options.CompressContentStreams = true;

            var pageCount = form.PageCount;

            // FontStyle is cast directly to the PdfSharp style enum, so the stored value must use
            // the XFontStyleEx numbering.
            Font font = new Font(info.FontFamily, info.FontSize, (XFontStyleEx)info.FontStyle);
            XBrush fontColor = new XSolidBrush(XColor.FromArgb(info.FontColor));
            XImage imageAsXImage = null;
            if (image != null)
            {
                imageAsXImage = StampingUtilities.ToXImage(image);
            }

            // The stamp text depends only on the evidence and settings, so it is built once and
            // reused on every page.
            String innerText = Utilities.GetString(e, info.TextPattern, root, false);

            for (int i = 0; i < pageCount; i++)
            {
                // Setting PageIndex selects which source page the next DrawImage of the form
                // renders and which page PointWidth and PointHeight describe.
                form.PageIndex = i;

                PdfPage page = toStamp.Pages.Add();
                // Each new page gets the source page's size in points, so stamp positions computed
                // from size refer to the original page dimensions.
                page.Width = new XUnit(form.PointWidth);
                page.Height = new XUnit(form.PointHeight);

                XGraphics graphics = XGraphics.FromPdfPage(page);
                Rect size = new Rect(0, 0, page.Width, page.Height);


                //put File into page
                graphics.Save();

                // The page content is shifted by the configured margins, converted from WPF units
                // to points, then scaled by factors derived from the settings and page size; Save
                // and Restore confine this transform to the content so the stamp is drawn in plain
                // page coordinates.
                graphics.TranslateTransform(StampingUtilities.FromWPFToPoint(info.LeftSideSpacing),
                    StampingUtilities.FromWPFToPoint(info.TopSideSpacing));
                graphics.ScaleTransform(StampingUtilities.GetXScale(info, page.Width), StampingUtilities.GetYScale(info, page.Height));

                graphics.DrawImage(form, new XPoint(0, 0));

                graphics.Restore();

                // With StampFirstPageOnly set, only page index 0 receives the picture and text;
                // otherwise every page does.
                if (!info.StampFirstPageOnly || i == 0)
                {
                    if (imageAsXImage != null)
                    {
                        // GetRect places the configured rectangle relative to PositionOrigin
                        // inside the full page rectangle.
                        var imageRect = StampingUtilities.GetRect(info.PositionOrigin, info.ImageRectangle, size);
                        graphics.DrawImage(imageAsXImage, new XRect(imageRect.X, imageRect.Y, imageRect.Width, imageRect.Height));
                    }

                    if (!string.IsNullOrWhiteSpace(innerText))
                    {
                        var textRect = StampingUtilities.GetRect(info.PositionOrigin, info.TextRectangle, size);
                        XSize lineHeight;
                        var format = new XStringFormat { Alignment = XStringAlignment.Near, LineAlignment = XLineAlignment.Near };

                        // DrawString does not wrap, so the text is split into lines and each is
                        // drawn below the previous by its measured height; if the first line
                        // measures 14 points high, the second starts at textRect.Y + 14.
                        foreach (var text in StampingUtilities.GetLines(innerText))
                        {
                            lineHeight = graphics.MeasureString(text, font, format);
                            graphics.DrawString(text, font, fontColor, textRect.X, textRect.Y, format);
                            textRect.Y += lineHeight.Height;
                        }
                    }
                }
            }

            // Saving to a temporary file first and only then copying over the source leaves the
            // source untouched if saving throws.
            var tempName = Path.GetTempFileName();
            try
            {
                toStamp.Save(tempName);
                File.Copy(tempName, file, true);
            }
            finally
            {
                try
                {
                    // A failed delete of the temporary file is ignored so it cannot mask the
                    // outcome of the save and copy.
                    File.Delete(tempName);
                }
                catch { }
            }
        }

        /// <summary>
        /// Stamps an Image
        /// </summary>
        /// <param name="file">file path</param>
        /// <param name="e">evidence</param>
        private static void StampImage(string file, Evidence e, BitmapImage image, OfferOfEvidenceDataRoot root, out string newFileName)
        {
            // When LoadImage yields null, the file is left as it is and its name is returned
            // unchanged.
            var fileAsImage = StampingUtilities.LoadImage(file);

            StampInfo info = root.StampInfo;

            String innerText = Utilities.GetString(e, info.TextPattern, root, false);


            if (fileAsImage != null)
            {
                // The original image, the stamp picture and the text are composed in one
                // DrawingVisual and then rendered into a bitmap of the original pixel size and
                // DPI.
                DrawingVisual visual = new DrawingVisual();
                DrawingContext context = visual.RenderOpen();
                Rect size = new Rect(0, 0, fileAsImage.Width, fileAsImage.Height);

                // The GetMatrix transform is popped right after drawing the original, so the stamp
                // picture and text are placed in untransformed image coordinates.
                context.PushTransform(new MatrixTransform(StampingUtilities.GetMatrix(info, fileAsImage.Width, fileAsImage.Height)));
                context.DrawImage(fileAsImage, size);
                context.Pop();

                if (image != null)
                    context.DrawImage(image, StampingUtilities.GetRect(info.PositionOrigin, info.ImageRectangle, size));

                if (!string.IsNullOrWhiteSpace(innerText))
                {
                    var typeface = StampingUtilities.GetFont(info);
                    Brush brush = new SolidColorBrush(StampingUtilities.GetFontColor(info));

                    // Unlike the PDF path, the whole text goes into a single FormattedText, which
                    // handles its own line breaks; the evidence text's Language is passed as the
                    // culture.
                    FormattedText formattedText = new FormattedText(
                        innerText,
                        e.Text.Language,
                        System.Windows.FlowDirection.LeftToRight,
                        typeface, info.FontSize, brush);

                    context.DrawText(formattedText, StampingUtilities.GetRect(info.PositionOrigin, info.TextRectangle, size).Location);
                }

                context.Close();

                // Pbgra32 keeps an alpha channel, so transparent parts of the stamp picture
                // survive rendering.
                RenderTargetBitmap bitmap = new RenderTargetBitmap(fileAsImage.PixelWidth, fileAsImage.PixelHeight,
                    fileAsImage.DpiX, fileAsImage.DpiY, System.Windows.Media.PixelFormats.Pbgra32);
                bitmap.Render(visual);

                PngBitmapEncoder pngImage = new PngBitmapEncoder();
                pngImage.Frames.Add(BitmapFrame.Create(bitmap));

                // The output is always PNG: scan.jpg becomes scan.png and the JPEG is then
                // deleted, whereas a .png input is overwritten in place.
                newFileName = Path.ChangeExtension(file, ".png");
                using (Stream fileStream = File.Create(newFileName))
                {
                    pngImage.Save(fileStream);
                }

                // The comparison ignores case because Windows paths do, so a .PNG input is not
                // deleted right after being rewritten.
                if (!string.Equals(newFileName, file, StringComparison.OrdinalIgnoreCase))
                    File.Delete(file);
            }
            else
            {
                newFileName = file;
            }
        }

        /// <summary>
        /// Stamps a file
        /// </summary>
        /// <param name="file">file path</param>
        /// <param name="e">evidence</param>
        /// <param name="image">image</param>
        /// <param name="root">root</param>
        /// <param name="newFileName">name of the output file</param>
        /// <exception cref="FileNotFoundException">file was not found</exception>
        private static void StampFile(string file, Evidence e, BitmapImage image, OfferOfEvidenceDataRoot root, out string newFileName)
        {
            // A missing file throws FileNotFoundException, which StampFiles counts as a failure
            // for that evidence.
            if (File.Exists(file))
            {
                newFileName = file;
                var type = StampingUtilities.GetFileType(file);

                switch (type)
                {
                    case StampFileType.None:
                        break;
                    case StampFileType.Pdf:
                        // TestPdfFile returns 0 when PdfSharp does not recognise the file as PDF;
                        // such a file is left unstamped with its name unchanged rather than
                        // reported as failed.
                        if (PdfReader.TestPdfFile(file) > 0)
                            StampPdf(file, e, image, root, out newFileName);
                        break;
                    case StampFileType.Word:
                        // A Word document is exported to a PDF next to it with the same base name,
                        // and that PDF is stamped and takes its place: report.docx becomes
                        // report.pdf and report.docx is deleted.
                        XApplication app = new XApplication();
                        var pdfName = Path.ChangeExtension(file, ".pdf");
                        try
                        {
                            // Suppressing alerts keeps Word from opening dialogs that would block
                            // the automated open and export.
                            app.DisplayAlerts = WdAlertLevel.wdAlertsNone;
                            var doc = app.Documents.Open(file);
                            doc.ExportAsFixedFormat(pdfName, WdExportFormat.wdExportFormatPDF, false);
                            doc.Close(false);
                        }
                        finally
                        {
                            // Word is quit even when opening or exporting throws, so no Word
                            // process is left running in the background.
                            app.Quit(false);
                        }
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        GC.Collect();
                        GC.WaitForPendingFinalizers();

                        StampPdf(pdfName, e, image, root, out newFileName);
                        // The source is deleted only after the PDF has been stamped, so an
                        // exception during stamping keeps the original file.
                        File.Delete(file);
                        break;
                    case StampFileType.Excel:
                        NetOffice.ExcelApi.Application excelApp = new NetOffice.ExcelApi.Application();
                        var excelPdfName = Path.ChangeExtension(file, ".pdf");
                        try
                        {
                            excelApp.DisplayAlerts = false;
                            var excelDoc = excelApp.Workbooks.Open(file);
                            // The null arguments leave quality, properties, print areas and page
                            // range at Excel's defaults; the final false keeps Excel from opening
                            // the PDF it has just written.
                            excelDoc.ExportAsFixedFormat(XlFixedFormatType.xlTypePDF, excelPdfName, null, null, null, null, null, false);
                            excelDoc.Close(false);
                        }
                        finally
                        {
                            excelApp.Quit();
                        }
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        GC.Collect();
                        GC.WaitForPendingFinalizers();

                        StampPdf(excelPdfName, e, image, root, out newFileName);
                        File.Delete(file);
                        break;
                    case StampFileType.Image:
                        StampImage(file, e, image, root, out newFileName);
                        break;
                }
            }
            else
                throw new FileNotFoundException();
        }

        private static void StampFiles(OfferOfEvidenceDataRoot root, Dictionary<Evidence, string> files, List<Evidence> failedFiles)
        {
            // The stamp picture is decoded once here and shared by every file.
            BitmapImage stampImage = null;
            if (root.StampInfo.StampImageBytes != null)
            {
                stampImage = StampingUtilities.LoadImage(root.StampInfo.StampImageBytes);
            }
            // When there is neither a picture nor a non-blank text pattern, nothing is stamped and
            // the files map stays untouched.
            if (stampImage != null || !string.IsNullOrWhiteSpace(root.StampInfo.TextPattern))
            {
                // The counter advances for every evidence but a message appears only for those
                // that have a file; with 5 evidence where the third has none, the messages read
                // 1/5, 2/5, 4/5, 5/5.
                var max = root.AllEvidence.Count;
                int current = 1;
                foreach (var e in root.AllEvidence)
                {
                    if (files.ContainsKey(e))
                    {
                        try
                        {
                            string newFileName;
                            StampFile(files[e], e, stampImage, root, out newFileName);
                            files[e] = newFileName; //image format of file can change, so update the filename
                        }
                        catch
                        {
                            // On any exception the evidence is recorded as failed and its
                            // dictionary entry keeps the previous path.
                            failedFiles.Add(e);
                        }
                        WaitDialogController.SetMessage(string.Format(Shared.Stamping, current, max));
                    }
                    current++;
                }
            }
        }

        /// <summary>
        /// Stamps the file of each evidence contained in the given files.
        /// Evidence whose file could not be stamped is added to the failed files.
        /// </summary>
        /// <param name="root"></param>
        /// <param name="files"></param>
        /// <param name="failedFiles"></param>
        public static void StampAllAttachements(OfferOfEvidenceDataRoot root, Dictionary<Evidence, string> files, List<Evidence> failedFiles)
        {
            StampFiles(root, files, failedFiles);
        }

    }
}
