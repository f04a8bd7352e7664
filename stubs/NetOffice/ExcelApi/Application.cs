// Stand-in for NetOffice ExcelApi.dll: Excel's Application, workbooks and the active cell. The application holds the workbooks
// opened through it and keeps what is set; no Excel runs, export does nothing.
using System.IO;
using NetOffice.OfficeApi;
using NetOffice.ExcelApi.Enums;

namespace NetOffice.ExcelApi
{
    public delegate void AppEvents_NewWorkbookEventHandler(Workbook Wb);

    public delegate void AppEvents_WorkbookActivateEventHandler(Workbook Wb);

    public delegate void AppEvents_WorkbookBeforeSaveEventHandler(Workbook Wb, bool SaveAsUI, ref bool Cancel);

    public class _Application : COMObject
    {
        public _Application()
        {
            UnderlyingComponentName = "Microsoft Excel";
            Workbooks = new Workbooks(this);
        }

        public _Application(COMObject parentObject, object comProxy) : base(parentObject, comProxy)
        {
            UnderlyingComponentName = "Microsoft Excel";
            Workbooks = new Workbooks(this);
        }

        public string Version { get; set; } = "16.0";

        public bool DisplayAlerts { get; set; } = true;

        public bool ScreenUpdating { get; set; } = true;

        public Workbooks Workbooks { get; }

        public Workbook ActiveWorkbook { get; set; }

        public Range ActiveCell { get; set; } = new Range();

        public FileDialog FileDialog(NetOffice.OfficeApi.Enums.MsoFileDialogType fileDialogType)
        {
            return new FileDialog();
        }

        /// <summary>Closes every workbook it holds.</summary>
        public void Quit()
        {
            Workbooks.InnerList.Clear();
            ActiveWorkbook = null;
        }
    }

    public class Application : _Application
    {
        public Application()
        {
        }

        public Application(COMObject parentObject, object comProxy) : base(parentObject, comProxy)
        {
        }

        public event AppEvents_NewWorkbookEventHandler NewWorkbookEvent;

        public event AppEvents_WorkbookActivateEventHandler WorkbookActivateEvent;

        public event AppEvents_WorkbookBeforeSaveEventHandler WorkbookBeforeSaveEvent;
    }

    public class Workbooks : StandInCollection<Workbook>
    {
        private readonly _Application application;

        public Workbooks(_Application application)
        {
            this.application = application;
        }

        public Workbook Open(string Filename, object UpdateLinks = null, object ReadOnly = null, object Format = null, object Password = null,
            object WriteResPassword = null, object IgnoreReadOnlyRecommended = null, object Origin = null, object Delimiter = null,
            object Editable = null, object Notify = null, object Converter = null, object AddToMru = null, object Local = null, object CorruptLoad = null)
        {
            var path = Path.GetFullPath(Filename);
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("Excel cannot find the file.", path);
            }

            var workbook = new Workbook(application);
            InnerList.Add(workbook);
            application.ActiveWorkbook = workbook;
            application.RaiseEvent("WorkbookActivateEvent", workbook);
            return workbook;
        }
    }

    public class _Workbook : COMObject
    {
        public _Workbook(_Application application)
        {
            Application = (Application)application;
            Windows.InnerList.Add(new Window(this, null));
        }

        public Application Application { get; }

        public Windows Windows { get; } = new Windows();

        public CustomXMLParts CustomXMLParts { get; } = new CustomXMLParts();

        /// <summary>Leaves the application.</summary>
        public void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null)
        {
            Application.Workbooks.InnerList.Remove((Workbook)this);
            if (Application.ActiveWorkbook == this)
            {
                Application.ActiveWorkbook = null;
            }
        }

        /// <summary>Needs Excel's engine: nothing is written.</summary>
        public void ExportAsFixedFormat(XlFixedFormatType Type, object Filename = null, object Quality = null, object IncludeDocProperties = null,
            object IgnorePrintAreas = null, object From = null, object To = null, object OpenAfterPublish = null, object FixedFormatExtClassPtr = null)
        {
        }
    }

    public class Workbook : _Workbook
    {
        public Workbook(_Application application) : base(application)
        {
        }
    }

    /// <summary>A cell; keeps the formula set.</summary>
    public class Range : COMObject
    {
        public object Formula { get; set; }
    }

    public class Windows : StandInCollection<Window>
    {
    }

    public class Window : COMObject
    {
        public Window(COMObject parentObject, object comProxy) : base(parentObject, comProxy)
        {
        }
    }
}
