namespace JalneTro.AddIn.Shared.Binding
{
	/// <summary>
	/// Wraps one Excel workbook and its custom XML parts.
	/// </summary>
	public class Workbook : OfficeBase
	{
		private readonly NetOffice.ExcelApi.Workbook excelWorkbook;

		public Workbook(NetOffice.ExcelApi.Workbook excelWorkbook)
		{
			this.excelWorkbook = excelWorkbook;
			this.xmlParts = new CustomXmlPartCollection(this, this.excelWorkbook.CustomXMLParts);
		}

		public NetOffice.ExcelApi.Workbook ExcelWorkbook
		{
			get { return this.excelWorkbook; }
		}

		/// <summary>
		/// Binds the active cell to the node: the document engine replaces JalneTroData("id") with
		/// the node's value.
		/// </summary>
		public void InsertUserDefinedFunction(string id)
		{
			this.excelWorkbook.Application.ActiveCell.Formula = string.Format("=JalneTroData(\"{0}\")", id);
		}
	}
}
