/*
 * Adds the pages of each listed PDF to the end of a target PDF using PdfSharp, then saves the
 * result over the target's own path. A file that cannot be opened or imported is logged and added
 * to the caller's notIncludedFiles list, and merging goes on with the next file. Pages are
 * appended in the order the files are listed.
 */
using JalneTro.Shared.Helper;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Business
{
    public static class PdfMerger
    {
        public static void AppendDocuments(string targetDocumentPath, List<string> filesToAppend, List<string> notIncludedFiles)
        {
            // This open is outside the try, so a target that cannot be opened throws to the caller
            // before anything is appended.
            PdfDocument outputDocument = PdfReader.Open(targetDocumentPath, PdfDocumentOpenMode.Modify);
            foreach (string file in filesToAppend)
            {
                try
                {
                    // Open the document to import pages from it.
                    PdfDocument inputDocument = PdfReader.Open(file, PdfDocumentOpenMode.Import);

                    // Iterate pages
                    foreach (PdfPage page in inputDocument.Pages)
                    {
                        // Add the page
                        outputDocument.AddPage(page);
                    }
                }
                catch (Exception ex)
                {
                    Trace.TraceError("PdfMerger faild to merge document {0}; Exception: {1}{2}", file, ex.ToMessageStack(), ex.ToFullStackTrace());
                    // Pages from this file that were added before the exception stay in the
                    // output.
                    notIncludedFiles.Add(file);
                }
            }
            // The save runs even when every file failed, and it rewrites the target at the same
            // path.
            outputDocument.Save(targetDocumentPath);
        }
    }
}
