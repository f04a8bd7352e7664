// Stand-in for Syncfusion PDF (Syncfusion.Pdf.PdfDocument), which no registry serves.
// Plain: the document is one empty A4 page; Save writes it as a minimal valid PDF.

using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Syncfusion.Pdf
{
    public enum PdfConformanceLevel
    {
        None,
        Pdf_A1B
    }

    public class PdfDocument
    {
        public static bool EnableCache { get; set; } = true;

        public void Save(Stream stream)
        {
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] >>"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
            foreach (int offset in offsets)
                pdf.Append($"{offset:D10} 00000 n \n");
            pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            byte[] bytes = Encoding.ASCII.GetBytes(pdf.ToString());
            stream.Write(bytes, 0, bytes.Length);
        }

        public void Close(bool completely)
        {
        }
    }
}
