// Stand-in for NetOffice WordApi.dll: Word's documents. A document keeps what is set and holds what was added
// (bookmarks, styles, parts, ...); saving copies the file it was opened from; layout, printing and export do nothing.
using System.IO;
using System.Linq;
using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Enums;
using NetOffice.WordApi.Enums;

namespace NetOffice.WordApi
{
    public delegate void Document_NewEventHandler();

    public delegate void Document_OpenEventHandler();

    public delegate void Document_CloseEventHandler();

    public delegate void Document_SyncEventHandler(MsoSyncEventType SyncEventType);

    public delegate void Document_XMLAfterInsertEventHandler(XMLNode NewXMLNode, bool InUndoRedo);

    public delegate void Document_XMLBeforeDeleteEventHandler(Range DeletedRange, XMLNode OldXMLNode, bool InUndoRedo);

    public delegate void Document_ContentControlAfterAddEventHandler(ContentControl NewContentControl, bool InUndoRedo);

    public delegate void Document_ContentControlBeforeDeleteEventHandler(ContentControl OldContentControl, bool InUndoRedo);

    public delegate void Document_ContentControlOnExitEventHandler(ContentControl ContentControl, ref bool Cancel);

    public delegate void Document_ContentControlOnEnterEventHandler(ContentControl ContentControl);

    public delegate void Document_ContentControlBeforeStoreUpdateEventHandler(ContentControl ContentControl, ref string Content);

    public delegate void Document_ContentControlBeforeContentUpdateEventHandler(ContentControl ContentControl, ref string Content);

    public delegate void Document_BuildingBlockInsertEventHandler(Range Range, string Name, string Category, string BlockType, string Template);

    public class Documents : StandInCollection<Document>
    {
        private readonly Application application;

        public Documents(_Application application)
        {
            this.application = (Application)application;
        }

        public Document Open(object FileName, object ConfirmConversions = null, object ReadOnly = null, object AddToRecentFiles = null,
            object PasswordDocument = null, object PasswordTemplate = null, object Revert = null, object WritePasswordDocument = null,
            object WritePasswordTemplate = null, object Format = null, object Encoding = null, object Visible = null, object OpenAndRepair = null,
            object DocumentDirection = null, object NoEncodingDialog = null, object XMLTransform = null)
        {
            var path = Path.GetFullPath((string)FileName);
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("Word cannot find the file.", path);
            }

            var document = new Document(application) { FullName = path, Saved = true };
            InnerList.Add(document);
            application.ActiveDocument = document;
            application.RaiseEvent("DocumentOpenEvent", document);
            application.RaiseEvent("DocumentChangeEvent");
            return document;
        }

        /// <summary>A new empty document, named as Word numbers them.</summary>
        public Document Add(object Template = null, object NewTemplate = null, object DocumentType = null, object Visible = null)
        {
            var document = new Document(application) { FullName = "Document" + (Count + 1), Saved = true };
            InnerList.Add(document);
            application.ActiveDocument = document;
            application.RaiseEvent("NewDocumentEvent", document);
            application.RaiseEvent("DocumentChangeEvent");
            return document;
        }
    }

    public class _Document : COMObject
    {
        public _Document(Application application)
        {
            Application = application;
            ActiveWindow = new Window((Document)this);
            Windows.InnerList.Add(ActiveWindow);
            Content = new Range((Document)this, 0, 0);
            StoryRanges = new StoryRanges();
            StoryRanges.InnerList.Add(Content);
            Sections.InnerList.Add(new Section(Content));
        }

        public Application Application { get; }

        /// <summary>Path and name; a new document has its name only.</summary>
        public string FullName { get; set; }

        public string Name => System.IO.Path.GetFileName(FullName);

        public string Path => System.IO.Path.GetDirectoryName(FullName) ?? string.Empty;

        public bool Saved { get; set; }

        public Window ActiveWindow { get; }

        public Windows Windows { get; } = new Windows();

        public Range Content { get; }

        public StoryRanges StoryRanges { get; }

        public Bookmarks Bookmarks { get; } = new Bookmarks();

        public ContentControls ContentControls { get; } = new ContentControls();

        public CustomXMLParts CustomXMLParts { get; } = new CustomXMLParts();

        public object BuiltInDocumentProperties { get; } = new DocumentProperties();

        public object CustomDocumentProperties { get; } = new DocumentProperties();

        public Fields Fields { get; } = new Fields();

        public Footnotes Footnotes { get; } = new Footnotes();

        public Hyperlinks Hyperlinks { get; } = new Hyperlinks();

        public InlineShapes InlineShapes { get; } = new InlineShapes();

        public Paragraphs Paragraphs { get; } = new Paragraphs();

        public PageSetup PageSetup { get; } = new PageSetup();

        public Revisions Revisions { get; } = new Revisions();

        public Sections Sections { get; } = new Sections();

        public Shapes Shapes { get; } = new Shapes();

        public Styles Styles { get; } = new Styles();

        public TablesOfContents TablesOfContents { get; } = new TablesOfContents();

        public TablesOfFigures TablesOfFigures { get; } = new TablesOfFigures();

        public OfficeTheme DocumentTheme { get; } = new OfficeTheme();

        public int CompatibilityMode { get; set; }

        public WdProtectionType ProtectionType { get; set; } = WdProtectionType.wdNoProtection;

        public bool EnforceStyle { get; set; }

        public bool TrackRevisions { get; set; }

        public bool ShowRevisions { get; set; }

        public Email Email => new Email(Application);

        /// <summary>The document as flat OPC; Word would write it, here it is what was set.</summary>
        public string WordOpenXML { get; set; }

        public Range Range(object Start = null, object End = null)
        {
            return new Range((Document)this, Start == null ? 0 : (int)Start, End == null ? Content.End : (int)End);
        }

        public void Activate()
        {
            Application.ActiveDocument = (Document)this;
        }

        public void Save()
        {
            var args = Application.RaiseEvent("DocumentBeforeSaveEvent", this, false, false);
            if (!(bool)args[2])
            {
                Saved = true;
            }
        }

        /// <summary>Takes the new name; the file it was opened from is copied there (no conversion).</summary>
        public void SaveAs(object FileName = null, object FileFormat = null, object LockComments = null, object Password = null,
            object AddToRecentFiles = null, object WritePassword = null, object ReadOnlyRecommended = null, object EmbedTrueTypeFonts = null,
            object SaveNativePictureFormat = null, object SaveFormsData = null, object SaveAsAOCELetter = null, object Encoding = null)
        {
            var target = System.IO.Path.GetFullPath((string)FileName);
            if (File.Exists(FullName) && target != FullName)
            {
                File.Copy(FullName, target, true);
            }

            FullName = target;
            Saved = true;
        }

        /// <summary>Leaves the application.</summary>
        public void Close(object SaveChanges = null, object OriginalFormat = null, object RouteDocument = null)
        {
            if ((bool)Application.RaiseEvent("DocumentBeforeCloseEvent", this, false)[1])
            {
                return;
            }

            Application.Documents.InnerList.Remove((Document)this);
            if (Application.ActiveDocument == this)
            {
                Application.ActiveDocument = null;
            }

            Application.RaiseEvent("DocumentChangeEvent");
        }

        public void Protect(WdProtectionType Type, object NoReset = null, object Password = null, object UseIRM = null, object EnforceStyleLock = null)
        {
            ProtectionType = Type;
            if (EnforceStyleLock != null)
            {
                EnforceStyle = (bool)EnforceStyleLock;
            }
        }

        public void Unprotect(object Password = null)
        {
            ProtectionType = WdProtectionType.wdNoProtection;
        }

        public void SetCompatibilityMode(int Mode)
        {
            CompatibilityMode = Mode;
        }

        // What follows needs Word's engine (layout, proofing, themes, printing, export, mail): it does nothing.

        public void ApplyDocumentTheme(string FileName)
        {
        }

        public void ApplyQuickStyleSet(string Name)
        {
        }

        public void SaveAsQuickStyleSet(string FileName)
        {
        }

        public void ApplyQuickStyleSet2(object Style)
        {
        }

        public void CheckGrammar()
        {
        }

        public void CheckSpelling(object CustomDictionary = null, object IgnoreUppercase = null, object AlwaysSuggest = null)
        {
        }

        public void Repaginate()
        {
        }

        /// <summary>No undo history is kept without Word.</summary>
        public void UndoClear()
        {
        }

        public void PrintPreview()
        {
        }

        public void PrintOut(object Background = null, object Append = null, object Range = null, object OutputFileName = null,
            object From = null, object To = null, object Item = null, object Copies = null, object Pages = null)
        {
        }

        public void ExportAsFixedFormat(string OutputFileName, WdExportFormat ExportFormat, bool OpenAfterExport = false,
            WdExportOptimizeFor OptimizeFor = WdExportOptimizeFor.wdExportOptimizeForPrint, WdExportRange Range = WdExportRange.wdExportAllDocument,
            int From = 1, int To = 1, WdExportItem Item = WdExportItem.wdExportDocumentContent, bool IncludeDocProps = false, bool KeepIRM = true,
            WdExportCreateBookmarks CreateBookmarks = WdExportCreateBookmarks.wdExportCreateNoBookmarks, bool DocStructureTags = true,
            bool BitmapMissingFonts = true, bool UseISO19005_1 = false, object FixedFormatExtClassPtr = null)
        {
        }

        public void SendMail()
        {
        }
    }

    public class Document : _Document
    {
        public Document(Application application) : base(application)
        {
        }

        public event Document_NewEventHandler NewEvent;

        public event Document_OpenEventHandler OpenEvent;

        public event Document_CloseEventHandler CloseEvent;

        public event Document_SyncEventHandler SyncEvent;

        public event Document_XMLAfterInsertEventHandler XMLAfterInsertEvent;

        public event Document_XMLBeforeDeleteEventHandler XMLBeforeDeleteEvent;

        public event Document_ContentControlAfterAddEventHandler ContentControlAfterAddEvent;

        public event Document_ContentControlBeforeDeleteEventHandler ContentControlBeforeDeleteEvent;

        public event Document_ContentControlOnExitEventHandler ContentControlOnExitEvent;

        public event Document_ContentControlOnEnterEventHandler ContentControlOnEnterEvent;

        public event Document_ContentControlBeforeStoreUpdateEventHandler ContentControlBeforeStoreUpdateEvent;

        public event Document_ContentControlBeforeContentUpdateEventHandler ContentControlBeforeContentUpdateEvent;

        public event Document_BuildingBlockInsertEventHandler BuildingBlockInsertEvent;
    }

    public class PageSetup : COMObject
    {
        public float TopMargin { get; set; }

        public float BottomMargin { get; set; }

        public float LeftMargin { get; set; }

        public float RightMargin { get; set; }

        public float PageWidth { get; set; }

        public int DifferentFirstPageHeaderFooter { get; set; }

        public WdPaperTray FirstPageTray { get; set; }

        public WdPaperTray OtherPagesTray { get; set; }
    }

    public class Sections : StandInCollection<Section>
    {
        public Sections()
        {
        }

        internal Sections(Sections all, Range scope)
        {
            InnerList.AddRange(all.Where(s => s.Range.Contains(scope) || scope.Contains(s.Range)));
        }

        public Section First => InnerList.FirstOrDefault();
    }

    public class Section : COMObject
    {
        public Section(Range range)
        {
            Range = range;
            Headers = new HeadersFooters(range);
            Footers = new HeadersFooters(range);
        }

        public Range Range { get; }

        public PageSetup PageSetup { get; } = new PageSetup();

        public HeadersFooters Headers { get; }

        public HeadersFooters Footers { get; }
    }

    public class HeadersFooters : StandInCollection<HeaderFooter>
    {
        private readonly Range section;

        public HeadersFooters(Range section)
        {
            this.section = section;
        }

        protected override bool Matches(HeaderFooter item, object key) => key is WdHeaderFooterIndex index && item.Index == index;

        /// <summary>A section always has its headers and footers: one is made when first asked for.</summary>
        protected override HeaderFooter NotFound(object key)
        {
            var headerFooter = new HeaderFooter((WdHeaderFooterIndex)key, new Range(section.Document, 0, 0));
            InnerList.Add(headerFooter);
            return headerFooter;
        }
    }

    public class HeaderFooter : COMObject
    {
        public HeaderFooter(WdHeaderFooterIndex index, Range range)
        {
            Index = index;
            Range = range;
        }

        internal WdHeaderFooterIndex Index { get; }

        public Range Range { get; }

        public bool LinkToPrevious { get; set; } = true;

        public Shapes Shapes { get; } = new Shapes();
    }
}
