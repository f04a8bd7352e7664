using System;
using NetOffice.ExcelApi;

namespace JalneTro.AddIn.Excel
{
    /// <summary>
    /// Event data for a closed workbook.
    /// </summary>
    public class WorkbookClosedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new instance of the <see cref="WorkbookClosedEventArgs"/> class.
        /// </summary>
        /// <param name="workbook">closed workbook</param>
        public WorkbookClosedEventArgs(Workbook workbook)
        {
            // The workbook is stored as given and null is not rejected, so handlers of Closed must
            // allow for a null workbook.
            Workbook = workbook;
        }

        /// <summary>
        /// Gets or sets the closed workbook.
        /// </summary>
        public Workbook Workbook { get; set; }
    }
}
