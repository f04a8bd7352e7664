/*
 * Turns the current Word data of a connect context into a PDF/A-1b document and stores it back as
 * the context's data, with a PDF mime type and a .pdf extension. If binding has not run yet, the
 * bytes first go through WordBinder. A failed bind only adds a warning, and conversion goes on
 * with whatever bytes the bind returned. Senders other than Word are left untouched and get a
 * warning.
 */
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.DocumentEngine.Pipeline.Infrastructure.MimeType;
using JalneTro.Shared.Connect;
using JalneTro.Shared.Document;
using JalneTro.Shared.Document.Pipeline;
using JalneTro.Shared.NetStandard.Infrastructure;

using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocToPDFConverter;
using Syncfusion.Pdf;

using System.Collections.Generic;
using System.IO;

namespace JalneTro.DocumentEngine.Connect
{
    public class ConvertToPdf : IConnectCommand
    {
        public string Name => "ConvertToPdf";
        public IList<SettingValue> Parameters { get; set; }

        public ExecutionResult Execute(ConnectCommandContext context)
        {
            ExecutionResult result = ExecutionResult.OK();
            if (context.Sender == SenderType.Word)
            {
                var data = context.Data.GetCurrentTemplateData<byte[]>();
                if (!context.BindingIsDone)
                {
                    var wordBinder = new WordBinder();
                    var boundResult = wordBinder.BindToBindingMarkup(data);
                    data = boundResult.Value;
                    if (boundResult.GetResultType() != ExecutionResultType.OK)
                        result.AddWarning(Name, $"Binding failed: {boundResult}");
                }
                // This is a static switch, so it turns off the Syncfusion PDF cache for the whole
                // process, not just for this conversion.
                PdfDocument.EnableCache = false;
                WordDocument wordDocument = new WordDocument(new MemoryStream(data));

                DocToPDFConverter converter = new DocToPDFConverter
                {
                    Settings = { PdfConformanceLevel = PdfConformanceLevel.Pdf_A1B }
                };

                var pdfDocument = converter.ConvertToPDF(wordDocument);

                using (var ms = new MemoryStream())
                {
                    // The document is saved into the stream before Close(true) releases it, so the
                    // bytes are taken while it is still open.
                    pdfDocument.Save(ms);
                    pdfDocument.Close(true);

                    context.Data.SetCurrentTemplateData(ms.ToArray(), KnownMimeTypes.PDF.MimeType);
                    context.DocumentExtension = ".pdf";
                }
            }
            else
            {
                result.AddWarning(Name, "Only word documents are supported");
            }
            return result;
        }
    }
}
