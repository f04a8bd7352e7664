// Stand-in for NetOffice WordApi.dll: Word's Range and Selection. A range keeps its positions, text and what is set;
// its bookmarks, content controls, ... are those of its document that lie within it. What needs Word's engine
// (moving by units, layout information, pasting, inserting XML) does nothing and gives an empty value.
using System.Linq;
using NetOffice.OfficeApi.Enums;
using NetOffice.WordApi.Enums;

namespace NetOffice.WordApi
{
    public class Range : COMObject
    {
        public Range(Document document, int start, int end)
        {
            Document = document;
            Start = start;
            End = end;
        }

        public Document Document { get; }

        public int Start { get; set; }

        public int End { get; set; }

        public string Text { get; set; }

        /// <summary>A <see cref="WordApi.Style"/> or a style name, as set.</summary>
        public object Style { get; set; }

        public WdLanguageID LanguageID { get; set; }

        public WdStoryType StoryType { get; set; } = WdStoryType.wdMainTextStory;

        public ContentControl ParentContentControl { get; set; }

        public ListFormat ListFormat { get; } = new ListFormat();

        public ParagraphFormat ParagraphFormat { get; } = new ParagraphFormat();

        public Font Font { get; } = new Font();

        public TextRetrievalMode TextRetrievalMode { get; } = new TextRetrievalMode();

        public Find Find { get; } = new Find();

        public bool LanguageDetected { get; set; }

        /// <summary>The range as Word XML; Word would write it, here it is what was set.</summary>
        public string XML { get; set; }

        public Cells Cells { get; set; }

        public ShapeRange ShapeRange { get; } = new ShapeRange();

        public string WordOpenXML { get; set; }

        public Range NextStoryRange { get; set; }

        public Range Duplicate => new Range(Document, Start, End) { Text = Text, Style = Style, StoryType = StoryType };

        public Bookmarks Bookmarks => new Bookmarks(Document.Bookmarks, this);

        public ContentControls ContentControls => new ContentControls(Document.ContentControls, this);

        public Hyperlinks Hyperlinks => new Hyperlinks(Document.Hyperlinks, this);

        public InlineShapes InlineShapes => new InlineShapes(Document.InlineShapes, this);

        public Paragraphs Paragraphs => new Paragraphs(Document.Paragraphs, this);

        public Sections Sections => new Sections(Document.Sections, this);

        public Fields Fields => new Fields(Document.Fields, this);

        internal bool Contains(Range range) => range != null && range.Start >= Start && range.End <= End;

        public bool InRange(Range Range) => Range.Contains(this);

        /// <summary>The text goes; the range collapses to its start.</summary>
        public int Delete(object Unit = null, object Count = null)
        {
            Text = string.Empty;
            End = Start;
            return 1;
        }

        public void SetRange(int Start, int End)
        {
            this.Start = Start;
            this.End = End;
        }

        public void Collapse(object Direction = null)
        {
            if (Direction is WdCollapseDirection direction && direction == WdCollapseDirection.wdCollapseEnd)
            {
                Start = End;
            }
            else
            {
                End = Start;
            }
        }

        /// <summary>Makes this range the selection of its application.</summary>
        public void Select()
        {
            Document.Application.Selection.SetRange(Start, End);
        }

        /// <summary>Layout information needs Word: false for the "in/within" questions, page 1, position 0.</summary>
        public object Information(WdInformation Type) => get_Information(Type);

        public object get_Information(WdInformation Type)
        {
            switch (Type)
            {
                case WdInformation.wdActiveEndPageNumber:
                    return 1;
                case WdInformation.wdHorizontalPositionRelativeToPage:
                case WdInformation.wdVerticalPositionRelativeToPage:
                case WdInformation.wdHorizontalPositionRelativeToTextBoundary:
                case WdInformation.wdVerticalPositionRelativeToTextBoundary:
                    return 0f;
                default:
                    return false;
            }
        }

        public Range GoTo(object What = null, object Which = null, object Count = null, object Name = null)
        {
            return Duplicate;
        }

        public Range Next(object Unit = null, object Count = null)
        {
            return null;
        }

        public Range Previous(object Unit = null, object Count = null)
        {
            return null;
        }

        public int MoveStart(object Unit = null, object Count = null)
        {
            return 0;
        }

        public void InsertBreak(object Type = null)
        {
        }

        public void InsertParagraphBefore()
        {
        }

        public void InsertXML(string XML, object Transform = null)
        {
        }

        public void Paste()
        {
        }

        public void DetectLanguage()
        {
        }

        public void SetListLevel(short Level)
        {
            ListFormat.ListLevelNumber = Level;
        }
    }

    /// <summary>The application's one selection: positions in the active document.</summary>
    public class Selection : COMObject
    {
        private readonly _Application application;

        public Selection(_Application application)
        {
            this.application = application;
        }

        public Document Document => application.ActiveDocument;

        public int Start { get; set; }

        public int End { get; set; }

        public string Text { get; set; }

        public Range Range => new Range(Document, Start, End);

        public WdStoryType StoryType { get; set; } = WdStoryType.wdMainTextStory;

        public int StoryLength => Document?.Content.End ?? 0;

        public HeaderFooter HeaderFooter { get; set; }

        public ContentControls ContentControls => Range.ContentControls;

        public Fields Fields => Range.Fields;

        public ShapeRange ShapeRange { get; } = new ShapeRange();

        public Paragraphs Paragraphs => Range.Paragraphs;

        /// <summary>Word splits the selection into words; without its engine the selection is one word.</summary>
        public Words Words
        {
            get
            {
                var words = new Words();
                words.InnerList.Add(Range);
                return words;
            }
        }

        public Font Font { get; private set; } = new Font();

        public Find Find { get; } = new Find();

        public WdLanguageID LanguageID { get; set; }

        /// <summary>A <see cref="WordApi.Style"/> or a style name, as set.</summary>
        public object Style { get; set; }

        /// <summary>Breaks need Word's text engine: nothing is inserted.</summary>
        public void InsertBreak(object Type = null)
        {
        }

        /// <summary>Resets the character formatting it keeps: font and language.</summary>
        public void ClearFormatting()
        {
            Font = new Font();
            LanguageID = default;
        }

        public void SetRange(int Start, int End)
        {
            this.Start = Start;
            this.End = End;
        }

        /// <summary>Deleting by units needs Word's engine: nothing is deleted.</summary>
        public int Delete(object Unit = null, object Count = null) => 0;

        /// <summary>Typing needs Word's text engine: nothing is inserted.</summary>
        public void TypeText(string Text)
        {
        }

        public void InsertParagraphAfter()
        {
        }

        public void InsertFile(string FileName, object Range = null, object ConfirmConversions = null, object Link = null, object Attachment = null)
        {
        }

        public void InsertCrossReference(object ReferenceType, WdReferenceKind ReferenceKind, object ReferenceItem, object InsertAsHyperlink = null,
            object IncludePosition = null, object SeparateNumbers = null, object SeparatorString = null)
        {
        }

        /// <summary>Selects the active document's whole text.</summary>
        public void WholeStory()
        {
            SetRange(0, Document?.Content.End ?? 0);
        }

        public void Collapse(object Direction = null)
        {
            if (Direction is WdCollapseDirection direction && direction == WdCollapseDirection.wdCollapseEnd)
            {
                Start = End;
            }
            else
            {
                End = Start;
            }
        }

        public object Information(WdInformation Type) => Range.get_Information(Type);

        // Moving by units needs Word's engine: nothing moves.

        public int Move(object Unit = null, object Count = null) => 0;

        public int MoveUp(object Unit = null, object Count = null, object Extend = null) => 0;

        public int MoveDown(object Unit = null, object Count = null, object Extend = null) => 0;

        public int HomeKey(object Unit = null, object Extend = null) => 0;

        public int EndKey(object Unit = null, object Extend = null) => 0;

        public int MoveLeft(object Unit = null, object Count = null, object Extend = null) => 0;

        public int MoveRight(object Unit = null, object Count = null, object Extend = null) => 0;

        public void InsertParagraph()
        {
        }
    }

    public class StoryRanges : StandInCollection<Range>
    {
        protected override bool Matches(Range item, object key) => key is WdStoryType type && item.StoryType == type;
    }

    public class Paragraphs : StandInCollection<Paragraph>
    {
        public Paragraphs()
        {
        }

        internal Paragraphs(Paragraphs all, Range scope)
        {
            InnerList.AddRange(all.Where(p => scope.Contains(p.Range)));
        }

        public Paragraph First => InnerList.FirstOrDefault();
    }

    public class Paragraph : COMObject
    {
        public Paragraph(Range range)
        {
            Range = range;
        }

        public Range Range { get; }

        public object Style
        {
            get { return Range.Style; }
            set { Range.Style = value; }
        }

        public float LeftIndent { get; set; }

        public Paragraph Next(object Count = null)
        {
            var all = Range.Document.Paragraphs.InnerList;
            var index = all.IndexOf(this);
            return index >= 0 && index + 1 < all.Count ? all[index + 1] : null;
        }

        public Paragraph Previous(object Count = null)
        {
            var all = Range.Document.Paragraphs.InnerList;
            var index = all.IndexOf(this);
            return index > 0 ? all[index - 1] : null;
        }

        public void ResetAdvanceTo()
        {
        }

        public void SelectNumber()
        {
            Range.Select();
        }

        /// <summary>List numbering needs Word: nothing changes.</summary>
        public void ListAdvanceTo(short Level1 = 0, short Level2 = 0, short Level3 = 0, short Level4 = 0, short Level5 = 0,
            short Level6 = 0, short Level7 = 0, short Level8 = 0, short Level9 = 0)
        {
        }
    }

    public class ParagraphFormat : COMObject
    {
        public WdParagraphAlignment Alignment { get; set; }

        public float LeftIndent { get; set; }

        public float RightIndent { get; set; }

        public float FirstLineIndent { get; set; }

        public TabStops TabStops { get; } = new TabStops();
    }

    public class TabStops : StandInCollection<TabStop>
    {
        public TabStop Add(float Position, object Alignment = null, object Leader = null)
        {
            var tabStop = new TabStop { Position = Position, Alignment = Alignment is WdTabAlignment alignment ? alignment : default };
            InnerList.Add(tabStop);
            return tabStop;
        }
    }

    public class TabStop : COMObject
    {
        public float Position { get; set; }

        public WdTabAlignment Alignment { get; set; }
    }

    /// <summary>A range's list formatting: the template applied is kept; numbering itself needs Word.</summary>
    public class ListFormat : COMObject
    {
        public int ListLevelNumber { get; set; } = 1;

        public int ListValue { get; set; }

        public ListTemplate ListTemplate { get; private set; }

        public List List => ListTemplate == null ? null : new List(ListTemplate);

        public void ApplyListTemplate(ListTemplate ListTemplate, object ContinuePreviousList = null, object ApplyTo = null, object DefaultListBehavior = null)
        {
            this.ListTemplate = ListTemplate;
        }

        public void ApplyListTemplateWithLevel(ListTemplate ListTemplate, object ContinuePreviousList = null, object ApplyTo = null,
            object DefaultListBehavior = null, object ApplyLevel = null)
        {
            this.ListTemplate = ListTemplate;
        }

        public void RemoveNumbers(object NumberType = null)
        {
            ListTemplate = null;
        }

        public WdContinue CanContinuePreviousList(ListTemplate ListTemplate)
        {
            return WdContinue.wdContinueDisabled;
        }

        public void ListIndent()
        {
            ListLevelNumber++;
        }

        public void ListOutdent()
        {
            ListLevelNumber = System.Math.Max(1, ListLevelNumber - 1);
        }
    }

    /// <summary>A list in a document, made from a list template.</summary>
    public class List : COMObject
    {
        public List(ListTemplate template)
        {
            ListTemplate = template;
        }

        public ListTemplate ListTemplate { get; }
    }

    public class TextRetrievalMode : COMObject
    {
        public bool IncludeFieldCodes { get; set; }

        public bool IncludeHiddenText { get; set; }
    }

    public class Words : StandInCollection<Range>
    {
    }

    public class Font : COMObject
    {
        public string Name { get; set; }

        public float Size { get; set; }

        public int Bold { get; set; }

        public int Hidden { get; set; }

        public int Italic { get; set; }

        public WdUnderline Underline { get; set; }

        public ColorFormat TextColor { get; } = new ColorFormat();
    }

    /// <summary>Search in the document: needs Word's engine, so nothing is found and nothing is highlighted.</summary>
    public class Find : COMObject
    {
        public bool Execute(object FindText = null, object MatchCase = null, object MatchWholeWord = null, object MatchWildcards = null,
            object MatchSoundsLike = null, object MatchAllWordForms = null, object Forward = null, object Wrap = null, object Format = null,
            object ReplaceWith = null, object Replace = null)
        {
            return false;
        }

        public bool HitHighlight(object FindText, object HighlightColor = null, object TextColor = null, object MatchCase = null)
        {
            return false;
        }

        public bool ClearHitHighlight()
        {
            return true;
        }
    }

    /// <summary>Table cells of a range (a range outside a table has none).</summary>
    public class Cells : COMObject
    {
    }
}
