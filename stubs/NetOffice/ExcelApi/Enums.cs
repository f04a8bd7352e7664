// Stand-in for NetOffice ExcelApi.dll: the Excel enums the tree uses (values as in Excel's type library).
namespace NetOffice.ExcelApi.Enums
{
    public enum XlFixedFormatType
    {
        xlTypePDF = 0,
        xlTypeXPS = 1
    }
}
