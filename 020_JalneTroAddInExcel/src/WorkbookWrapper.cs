using System;
using JalneTro.AddIn.Shared.Binding;
using JalneTro.AddIn.Shared.Helper;

namespace JalneTro.AddIn.Excel
{
    /// <summary>
    /// Two way wrapper between excel/office objects and jalnetro document model 
    /// </summary>
    public class WorkbookWrapper : AppConnector
    {
        /// <summary>
        /// Creates a new instance of the <see cref="WorkbookWrapper"/> class.
        /// </summary>
        /// <param name="workbook"></param>
        public WorkbookWrapper(NetOffice.ExcelApi.Workbook workbook)
        {
            // The NetOffice workbook is wrapped in the shared binding Workbook type that
            // subclasses work with.
            Workbook = new Workbook(workbook);
        }

        public Workbook Workbook { get; private set; }

        /// <summary>
        /// Destruct wrapper.
        /// </summary>
        public virtual void Destruct()
        {
        }

        /// <summary>
        /// Dispose connection.
        /// </summary>
        public void Dispose()
        {
            // Dispose only forwards to Destruct, so subclasses do their cleanup there.
            Destruct();
        }

        /// <summary>
        /// Occurs when the connected workbook was closed.
        /// </summary>
        public event EventHandler<WorkbookClosedEventArgs> Closed;

        /// <summary>
        /// Invokes <see cref="Closed"/> event.
        /// </summary>
        /// <param name="args"></param>
        protected void OnClosed(WorkbookClosedEventArgs args)
        {
            Closed?.Invoke(this, args);
        }

        /// <summary>
        /// WorkbookOpen event
        /// </summary>
        public virtual void WorkbookOpen()
        {
        }

        /// <summary>
        ///  WorkbookBeforeSave event
        /// </summary>
        public virtual void WorkbookBeforeSave(bool saveAsUI, ref bool cancel)
        {
        }
    }
}
