/*
 * Returns the workbook's first custom XML part whose root element is in the given namespace,
 * loading each part's stream in turn, or null if none.
 */
using System.Linq;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;

namespace JalneTro.DocumentEngine.Documents.Excel
{
	public static class ExcelDocumentExtensions
    {
        public static CustomXmlPart FindCustomXmlPartByNamespace(this WorkbookPart workbookPart, string ns)
        {
            return workbookPart.CustomXmlParts
                .FirstOrDefault(t => XDocument.Load(t.GetStream()).Root?.Name.NamespaceName == ns);
        }
    }
}
