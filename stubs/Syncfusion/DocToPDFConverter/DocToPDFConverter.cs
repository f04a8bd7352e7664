// Stand-in for Syncfusion's Word-to-PDF rendering (Syncfusion.DocToPDFConverter), which no
// registry serves. Plain: nothing is rendered; the result is an empty-page PDF document.

using Syncfusion.DocIO.DLS;
using Syncfusion.Pdf;

namespace Syncfusion.DocToPDFConverter
{
    public class DocToPDFConverterSettings
    {
        public PdfConformanceLevel PdfConformanceLevel { get; set; }
    }

    public class DocToPDFConverter
    {
        public DocToPDFConverterSettings Settings { get; } = new DocToPDFConverterSettings();

        public PdfDocument ConvertToPDF(WordDocument document)
        {
            return new PdfDocument();
        }
    }
}
