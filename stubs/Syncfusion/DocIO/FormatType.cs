// Stand-in for Syncfusion DocIO (Syncfusion.DocIO.FormatType), which no registry serves:
// the save formats the callers name.

namespace Syncfusion.DocIO
{
    public enum FormatType
    {
        Docx,
        Dotx
    }
}
