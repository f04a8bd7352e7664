// Stand-in for NetOffice WordApi.dll: Word's Application. It holds the documents opened or made through it
// and keeps what is set; no Word runs.
using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Enums;
using NetOffice.WordApi.Enums;

namespace NetOffice.WordApi
{
    public delegate void Application_WindowSelectionChangeEventHandler(Selection Sel);

    public delegate void Application_DocumentOpenEventHandler(Document Doc);

    public delegate void Application_NewDocumentEventHandler(Document Doc);

    public delegate void Application_DocumentChangeEventHandler();

    public delegate void Application_DocumentBeforeSaveEventHandler(Document Doc, ref bool SaveAsUI, ref bool Cancel);

    public delegate void Application_DocumentBeforeCloseEventHandler(Document Doc, ref bool Cancel);

    public delegate void Application_DocumentBeforePrintEventHandler(Document Doc, ref bool Cancel);

    public delegate void Application_MailMergeBeforeMergeEventHandler(Document Doc, int StartRecord, int EndRecord, ref bool Cancel);

    public delegate void Application_MailMergeAfterMergeEventHandler(Document Doc, Document DocResult);

    public class _Application : COMObject
    {
        public _Application()
        {
            UnderlyingComponentName = "Microsoft Word";
            Documents = new Documents(this);
            Selection = new Selection(this);
        }

        public _Application(COMObject parentObject, object comProxy) : base(parentObject, comProxy)
        {
            UnderlyingComponentName = "Microsoft Word";
            Documents = new Documents(this);
            Selection = new Selection(this);
        }

        public string Name => "Microsoft Word";

        public string Version { get; set; } = "16.0";

        public bool Visible { get; set; }

        public bool ScreenUpdating { get; set; } = true;

        public WdAlertLevel DisplayAlerts { get; set; }

        public bool DisplayDocumentInformationPanel { get; set; }

        public string ActivePrinter { get; set; }

        public string StatusBar { get; set; }

        public Options Options { get; } = new Options();

        public Documents Documents { get; }

        public Document ActiveDocument { get; set; }

        public Window ActiveWindow => ActiveDocument?.ActiveWindow;

        public Selection Selection { get; }

        public Dialogs Dialogs { get; } = new Dialogs();

        public UndoRecord UndoRecord { get; } = new UndoRecord();

        public EmailOptions EmailOptions { get; } = new EmailOptions();

        public FileDialog FileDialog(MsoFileDialogType FileDialogType)
        {
            return new FileDialog();
        }

        /// <summary>Key bindings of Word's commands: none without Word.</summary>
        public KeysBoundTo KeysBoundTo(WdKeyCategory KeyCategory, string Command, object CommandParameter = null)
        {
            return new KeysBoundTo();
        }

        public int BuildKeyCode(WdKey Arg1, object Arg2 = null, object Arg3 = null, object Arg4 = null)
        {
            return (int)Arg1;
        }

        public KeyBinding FindKey(int KeyCode, object KeyCode2 = null)
        {
            return new KeyBinding { KeyCode = KeyCode };
        }

        public void ScreenRefresh()
        {
        }

        /// <summary>Closes every document it holds.</summary>
        public void Quit(object SaveChanges = null, object OriginalFormat = null, object RouteDocument = null)
        {
            Documents.InnerList.Clear();
            ActiveDocument = null;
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

        public event Application_WindowSelectionChangeEventHandler WindowSelectionChangeEvent;

        /// <summary>Raised by Documents.Open.</summary>
        public event Application_DocumentOpenEventHandler DocumentOpenEvent;

        /// <summary>Raised by Documents.Add.</summary>
        public event Application_NewDocumentEventHandler NewDocumentEvent;

        /// <summary>Raised when a document is opened, made or closed.</summary>
        public event Application_DocumentChangeEventHandler DocumentChangeEvent;

        /// <summary>Raised by Save; a handler that cancels keeps the document unsaved.</summary>
        public event Application_DocumentBeforeSaveEventHandler DocumentBeforeSaveEvent;

        /// <summary>Raised by Close; a handler that cancels keeps the document open.</summary>
        public event Application_DocumentBeforeCloseEventHandler DocumentBeforeCloseEvent;

        public event Application_DocumentBeforePrintEventHandler DocumentBeforePrintEvent;

        public event Application_MailMergeBeforeMergeEventHandler MailMergeBeforeMergeEvent;

        public event Application_MailMergeAfterMergeEventHandler MailMergeAfterMergeEvent;
    }

    /// <summary>The e-mail side of a document (Outlook's Word editor).</summary>
    public class Email : COMObject
    {
        public Email(Application application)
        {
            Application = application;
        }

        public Application Application { get; }
    }

    public class EmailOptions : COMObject
    {
        public EmailSignature EmailSignature { get; } = new EmailSignature();
    }

    /// <summary>Outlook's signatures as Word keeps them: names as set.</summary>
    public class EmailSignature : COMObject
    {
        public string NewMessageSignature { get; set; }

        public string ReplyMessageSignature { get; set; }

        public EmailSignatureEntries EmailSignatureEntries { get; } = new EmailSignatureEntries();
    }

    public class EmailSignatureEntries : StandInCollection<EmailSignatureEntry>
    {
    }

    public class EmailSignatureEntry : COMObject
    {
        public string Name { get; set; }
    }

    public class Options : COMObject
    {
        public bool UpdateLinksAtOpen { get; set; }

        public int SaveInterval { get; set; } = 10;

        public bool UpdateLinksAtPrint { get; set; }

        public bool UpdateFieldsAtPrint { get; set; }

        public bool UpdateFieldsWithTrackedChangesAtPrint { get; set; }
    }

    public class KeysBoundTo : StandInCollection<KeyBinding>
    {
    }

    public class KeyBinding : COMObject
    {
        public int KeyCode { get; set; }

        public int KeyCode2 { get; set; }

        /// <summary>Would run the bound command in Word: nothing here.</summary>
        public void Execute()
        {
        }
    }

    public class Dialogs : StandInCollection<Dialog>
    {
        /// <summary>Word has every built-in dialog; the stand-in makes one when first asked.</summary>
        protected override bool Matches(Dialog item, object key) => key is WdWordDialog type && item.Type == type;

        protected override Dialog NotFound(object key)
        {
            var dialog = new Dialog { Type = (WdWordDialog)key };
            InnerList.Add(dialog);
            return dialog;
        }
    }

    public class Dialog : COMObject
    {
        internal WdWordDialog Type { get; set; }

        /// <summary>No dialog can be shown: 0 (cancelled).</summary>
        public int Show(object TimeOut = null)
        {
            return 0;
        }
    }

    public class Windows : StandInCollection<Window>
    {
    }

    public class Window : COMObject
    {
        public Window(Document document)
        {
            Document = document;
        }

        public Document Document { get; }

        public View View { get; } = new View();

        public Pane ActivePane { get; } = new Pane();

        public int UsableWidth { get; set; }

        public int UsableHeight { get; set; }

        public Selection Selection => Document.Application.Selection;

        public void Activate()
        {
            Document.Activate();
        }

        /// <summary>Scrolling needs Word's layout: nothing moves.</summary>
        public void ScrollIntoView(object Obj, object Start = null)
        {
        }
    }

    /// <summary>Pages need Word's layout: a pane shows none.</summary>
    public class Pane : COMObject
    {
        public Pages Pages { get; } = new Pages();
    }

    public class Pages : StandInCollection<Page>
    {
    }

    public class Page : COMObject
    {
    }

    public class View : COMObject
    {
        public WdViewType Type { get; set; } = WdViewType.wdPrintView;

        public WdRevisionsView RevisionsView { get; set; }

        public RevisionsFilter RevisionsFilter { get; } = new RevisionsFilter();
    }

    public class RevisionsFilter : COMObject
    {
        public WdRevisionsMarkup Markup { get; set; }

        public WdRevisionsView View { get; set; }
    }
}
