/*
 * Writes every piece of evidence in the data root as semicolon-separated CSV, and turns a Word or
 * Excel file into a PDF through Office automation. ExportCSV asks ExportImportMap for the field
 * list of Evidence once. It then uses that same ordered list for the header row and for every data
 * row, so the columns always line up. MakePdf hands back the path the caller should use from then
 * on: the new PDF when conversion succeeds, and otherwise the path it was given.
 */
using NetOffice.ExcelApi;
using NetOffice.WordApi.Enums;
using JalneTro.AddIn.Word.OfferOfEvidence.Data;
using System.IO;
using System.Text;
using File = System.IO.File;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Business
{
    public static class Exporter
    {
        /// <summary>
        /// This separator is placed before every field except the first, both in the header and in
        /// the rows.
        /// </summary>
        public const string CSVDelimeter = ";";

        internal static void ExportCSV(OfferOfEvidenceDataRoot data, Stream stream)
        {
            // The writer is flushed but never disposed, so the caller's stream is still open when
            // the method returns.
            StreamWriter writer = new StreamWriter(stream, Encoding.UTF8);
            var map = Data.ExportImport.ExportImportMap.GetExportImportMap(typeof(Evidence));
            writer.Write(QuoteAndEscapeQuotationMarks(map.ExportImportFields[0].Name));
            for (int i = 1; i < map.ExportImportFields.Count; i++)
            {
                writer.Write(CSVDelimeter + QuoteAndEscapeQuotationMarks(map.ExportImportFields[i].Name));
            }
            writer.WriteLine();
            foreach (Evidence ev in data.AllEvidence)
            {
                // The first field is written without a leading separator. The rest get one, so a
                // row with N fields holds exactly N-1 separators.
                WriteField(writer, ev, map.ExportImportFields[0], false);
                for (int i = 1; i < map.ExportImportFields.Count; i++)
                {
                    WriteField(writer, ev, map.ExportImportFields[i], true);
                }
                writer.WriteLine();
            }
            writer.Flush();
        }

        private static string QuoteAndEscapeQuotationMarks(string value)
        {
            // Wraps the value in double quotes and doubles any quote inside it. For example, the
            // text say "hi" becomes "say ""hi""".
            return '"' + value.Replace("\"", "\"\"") + '"';
        }

        private static void WriteField(StreamWriter writer, Evidence instance, Data.ExportImport.ExportImportField exportImportField, bool delimeterOnBeginning)
        {
            var delimeter = delimeterOnBeginning ? CSVDelimeter : "";
            var value = exportImportField.GetValue(instance);
            // A null value writes only the separator, which leaves an empty, unquoted cell. Every
            // other value is quoted through its ToString text.
            if (value == null)
            {
                writer.Write(delimeter);
            }
            else
            {
                writer.Write(delimeter + QuoteAndEscapeQuotationMarks(value.ToString()));
            }
        }


        /// <summary>
        /// Any failure while converting is swallowed and the original path is returned. A missing
        /// file, or one that is neither Word nor Excel, also comes back unchanged.
        /// </summary>
        internal static string MakePdf(string file)
        {
            if (File.Exists(file))
            {
                //check background document type
                var type = StampingUtilities.GetFileType(file);
                if (type == StampFileType.Word)
                {
                    try
                    {
                        string pdfFile;
                        using (var app = new NetOffice.WordApi.Application())
                        {
                            app.DisplayAlerts = WdAlertLevel.wdAlertsNone;
                            var document = app.Documents.Open(file);
                            // The PDF goes next to the source with the same base name. For
                            // example, C:\x\a.docx becomes C:\x\a.pdf.
                            pdfFile = Path.ChangeExtension(file, ".pdf");
                            document.ExportAsFixedFormat(pdfFile, WdExportFormat.wdExportFormatPDF);
                            document.Close(false);
                            app.Quit(false);
                        }
                        // Collecting twice, with a wait for finalizers in between, lets the COM
                        // wrappers left behind by the automation be released before the source
                        // file is deleted.
                        System.GC.Collect();
                        System.GC.WaitForPendingFinalizers();
                        System.GC.Collect();
                        System.GC.WaitForPendingFinalizers();
                        // The source is deleted only after the export. If the delete throws, file
                        // is never reassigned, so the original path is returned.
                        File.Delete(file);
                        file = pdfFile;
                    }
                    catch { }
                }
                else if (type == StampFileType.Excel)
                {
                    try
                    {
                        string pdfFile;
                        using (var app = new Application())
                        {
                            app.DisplayAlerts = false;
                            var workbook = app.Workbooks.Open(file);
                            pdfFile = Path.ChangeExtension(file, ".pdf");
                            workbook.ExportAsFixedFormat(NetOffice.ExcelApi.Enums.XlFixedFormatType.xlTypePDF, pdfFile);
                            workbook.Close(false);
                            app.Quit();
                        }
                        System.GC.Collect();
                        System.GC.WaitForPendingFinalizers();
                        System.GC.Collect();
                        System.GC.WaitForPendingFinalizers();
                        File.Delete(file);
                        file = pdfFile;
                    }
                    catch { }
                }
            }
            return file;
        }
    }
}
