// Stand-in for Syncfusion DocIO (Syncfusion.DocIO.DLS.WordDocument), which no registry serves.
// Plain: the document keeps the bytes it was loaded from and saves them back unchanged;
// updating fields and the table of contents does nothing (Word does it when the file is opened).

using System.IO;

namespace Syncfusion.DocIO.DLS
{
    public class WordDocument
    {
        public WordDocument(Stream stream)
        {
            using (var ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                data = ms.ToArray();
            }
        }

        private readonly byte[] data;

        public void UpdateDocumentFields()
        {
        }

        public void UpdateTableOfContents()
        {
        }

        public void Save(Stream stream, FormatType formatType)
        {
            stream.Write(data, 0, data.Length);
        }
    }
}
