// Stand-in for NetOffice WordApi.dll: what a Word document holds besides text: bookmarks, content controls, fields,
// hyperlinks, revisions, styles, tables of contents, footnotes. Each collection holds what was added; a collection
// taken from a range holds the document's items that lie within the range, and adds to the document's.
using System.Linq;
using System.Text.RegularExpressions;
using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Enums;
using NetOffice.WordApi.Enums;

namespace NetOffice.WordApi
{
    public class Bookmarks : StandInCollection<Bookmark>
    {
        private readonly Bookmarks all;
        private readonly Range scope;

        public Bookmarks()
        {
        }

        internal Bookmarks(Bookmarks all, Range scope)
        {
            this.all = all;
            this.scope = scope;
            InnerList.AddRange(all.Where(b => scope.Contains(b.Range)));
        }

        public WdBookmarkSortBy DefaultSorting { get; set; }

        public bool ShowHidden { get; set; }

        /// <summary>A bookmark of the same name moves to the new range, as in Word.</summary>
        public Bookmark Add(string Name, object Range = null)
        {
            var bookmark = new Bookmark(this, Name, ((Range)Range ?? scope).Duplicate);
            var target = all ?? this;
            target.InnerList.RemoveAll(b => b.Name == Name);
            target.InnerList.Add(bookmark);
            if (all != null)
            {
                InnerList.Add(bookmark);
            }

            return bookmark;
        }

        public bool Exists(string Name) => InnerList.Any(b => b.Name == Name);

        internal void Remove(Bookmark bookmark)
        {
            InnerList.Remove(bookmark);
            all?.InnerList.Remove(bookmark);
        }

        protected override bool Matches(Bookmark item, object key) => item.Name == key as string;
    }

    public class Bookmark : COMObject
    {
        private readonly Bookmarks bookmarks;

        public Bookmark(Bookmarks bookmarks, string name, Range range)
        {
            this.bookmarks = bookmarks;
            Name = name;
            Range = range;
        }

        public string Name { get; }

        public Range Range { get; }

        public int Start
        {
            get { return Range.Start; }
            set { Range.Start = value; }
        }

        public int End
        {
            get { return Range.End; }
            set { Range.End = value; }
        }

        public void Select()
        {
            Range.Select();
        }

        public void Delete()
        {
            bookmarks.Remove(this);
        }
    }

    public class ContentControls : StandInCollection<ContentControl>
    {
        private readonly ContentControls all;
        private readonly Range scope;

        public ContentControls()
        {
        }

        internal ContentControls(ContentControls all, Range scope)
        {
            this.all = all;
            this.scope = scope;
            InnerList.AddRange(all.Where(c => scope.Contains(c.Range)));
        }

        public ContentControl Add(object Type = null, object Range = null)
        {
            var control = new ContentControl(all ?? this, ((Range)Range ?? scope).Duplicate) { Type = Type is WdContentControlType type ? type : default };
            (all ?? this).InnerList.Add(control);
            if (all != null)
            {
                InnerList.Add(control);
            }

            return control;
        }
    }

    public class ContentControl : COMObject
    {
        private static int lastId;
        private readonly ContentControls contentControls;

        public ContentControl(ContentControls contentControls, Range range)
        {
            this.contentControls = contentControls;
            Range = range;
        }

        public string ID { get; } = (++lastId).ToString();

        public Range Range { get; }

        public WdContentControlType Type { get; set; }

        public string Tag { get; set; }

        public string Title { get; set; }

        public bool LockContentControl { get; set; }

        public bool LockContents { get; set; }

        public bool MultiLine { get; set; }

        public bool Temporary { get; set; }

        public string DateDisplayFormat { get; set; }

        public WdContentControlDateStorageFormat DateStorageFormat { get; set; }

        public XMLMapping XMLMapping { get; } = new XMLMapping();

        public ContentControlListEntries DropdownListEntries { get; } = new ContentControlListEntries();

        /// <summary>Leaves the document; with DeleteContents its text goes too.</summary>
        public void Delete(bool DeleteContents = false)
        {
            contentControls.InnerList.Remove(this);
            if (DeleteContents)
            {
                Range.Text = string.Empty;
            }
        }
    }

    public class XMLMapping : COMObject
    {
        public string XPath { get; private set; }

        public string PrefixMappings { get; private set; }

        public CustomXMLPart CustomXMLPart { get; private set; }

        public bool SetMapping(string XPath, object PrefixMapping = null, object Source = null)
        {
            this.XPath = XPath;
            PrefixMappings = PrefixMapping as string;
            CustomXMLPart = Source as CustomXMLPart;
            return true;
        }
    }

    public class ContentControlListEntries : StandInCollection<ContentControlListEntry>
    {
        public ContentControlListEntry Add(string Text, string Value = null, int Index = 0)
        {
            var entry = new ContentControlListEntry { Text = Text, Value = Value ?? Text };
            InnerList.Add(entry);
            return entry;
        }
    }

    public class ContentControlListEntry : COMObject
    {
        public string Text { get; set; }

        public string Value { get; set; }
    }

    public class Fields : StandInCollection<Field>
    {
        public Fields()
        {
        }

        internal Fields(Fields all, Range scope)
        {
            InnerList.AddRange(all.Where(f => scope.Contains(f.Code)));
        }

        /// <summary>A field at the range, its code as given; no result is computed.</summary>
        public Field Add(Range Range, object Type = null, object Text = null, object PreserveFormatting = null)
        {
            var field = new Field(this, Range.Duplicate) { Type = Type is WdFieldType type ? type : default };
            field.Code.Text = Text as string;
            InnerList.Add(field);
            return field;
        }

        /// <summary>Field results need Word: nothing is recalculated; 0 means no field failed.</summary>
        public int Update()
        {
            return 0;
        }
    }

    public class Field : COMObject
    {
        private readonly Fields fields;

        public Field(Fields fields, Range code)
        {
            this.fields = fields;
            Code = code;
        }

        public Range Code { get; }

        public WdFieldType Type { get; set; }

        public string Data { get; set; }

        public bool ShowCodes { get; set; }

        public bool Update()
        {
            return true;
        }

        public void Delete()
        {
            fields.InnerList.Remove(this);
        }
    }

    public class Hyperlinks : StandInCollection<Hyperlink>
    {
        private readonly Hyperlinks all;

        public Hyperlinks()
        {
        }

        internal Hyperlinks(Hyperlinks all, Range scope)
        {
            this.all = all;
            InnerList.AddRange(all.Where(h => scope.Contains(h.Range)));
        }

        public Hyperlink Add(object Anchor, object Address = null, object SubAddress = null, object ScreenTip = null,
            object TextToDisplay = null, object Target = null)
        {
            var range = ((Range)Anchor).Duplicate;
            if (TextToDisplay != null)
            {
                range.Text = (string)TextToDisplay;
            }

            var hyperlink = new Hyperlink(this, range) { Address = (string)Address };
            (all ?? this).InnerList.Add(hyperlink);
            if (all != null)
            {
                InnerList.Add(hyperlink);
            }

            return hyperlink;
        }

        internal void Remove(Hyperlink hyperlink)
        {
            InnerList.Remove(hyperlink);
            all?.InnerList.Remove(hyperlink);
        }
    }

    public class Hyperlink : COMObject
    {
        private readonly Hyperlinks hyperlinks;

        public Hyperlink(Hyperlinks hyperlinks, Range range)
        {
            this.hyperlinks = hyperlinks;
            Range = range;
        }

        public Range Range { get; }

        public string Address { get; set; }

        public MsoHyperlinkType Type { get; set; } = MsoHyperlinkType.msoHyperlinkRange;

        public void Delete()
        {
            hyperlinks.Remove(this);
        }
    }

    public class Revisions : StandInCollection<Revision>
    {
    }

    public class Revision : COMObject
    {
        private readonly Revisions revisions;

        public Revision(Revisions revisions, Range range)
        {
            this.revisions = revisions;
            Range = range;
        }

        public Range Range { get; }

        public WdRevisionType Type { get; set; }

        public System.DateTime Date { get; set; }

        /// <summary>The revision is gone afterwards (its text change is Word's to undo).</summary>
        public void Reject()
        {
            revisions.InnerList.Remove(this);
        }
    }

    public class Styles : StandInCollection<Style>
    {
        public Style Add(string Name, object Type = null)
        {
            var style = new Style(this) { NameLocal = Name, Type = Type is WdStyleType type ? type : WdStyleType.wdStyleTypeParagraph };
            InnerList.Add(style);
            return style;
        }

        protected override bool Matches(Style item, object key) => item.NameLocal == (key is WdBuiltinStyle builtin ? NameOf(builtin) : key as string);

        /// <summary>Word always has its built-in styles: one is made when first asked for.</summary>
        protected override Style NotFound(object key)
        {
            if (key is WdBuiltinStyle builtin)
            {
                var style = Add(NameOf(builtin));
                style.BuiltIn = true;
                return style;
            }

            return base.NotFound(key);
        }

        /// <summary>wdStyleListBullet2 is "List Bullet 2", as Word names it.</summary>
        private static string NameOf(WdBuiltinStyle builtin)
        {
            return Regex.Replace(builtin.ToString().Substring("wdStyle".Length), "(?<=[a-z])(?=[A-Z0-9])", " ");
        }
    }

    public class Style : COMObject
    {
        private readonly Styles styles;

        public Style(Styles styles)
        {
            this.styles = styles;
        }

        public string NameLocal { get; set; }

        public bool BuiltIn { get; set; }

        public WdStyleType Type { get; set; }

        /// <summary>A style, a style name or a built-in style, as set.</summary>
        public object BaseStyle { get; set; }

        public object NextParagraphStyle { get; set; }

        public bool NoSpaceBetweenParagraphsOfSameStyle { get; set; }

        public Font Font { get; } = new Font();

        public ParagraphFormat ParagraphFormat { get; } = new ParagraphFormat();

        public ListTemplate ListTemplate { get; set; }

        public void Delete()
        {
            styles.InnerList.Remove(this);
        }
    }

    public class ListTemplate : COMObject
    {
    }

    public class TablesOfContents : StandInCollection<TableOfContents>
    {
    }

    public class TableOfContents : COMObject
    {
        /// <summary>Needs Word's layout: nothing is rebuilt.</summary>
        public void Update()
        {
        }
    }

    public class TablesOfFigures : StandInCollection<TableOfFigures>
    {
    }

    public class TableOfFigures : COMObject
    {
        public void Update()
        {
        }
    }

    public class Footnotes : StandInCollection<Footnote>
    {
        public Footnote Add(Range Range, object Reference = null, object Text = null)
        {
            var footnote = new Footnote(Range.Duplicate);
            InnerList.Add(footnote);
            return footnote;
        }
    }

    public class Footnote : COMObject
    {
        public Footnote(Range range)
        {
            Range = range;
        }

        public Range Range { get; }
    }

    /// <summary>A table of a document (named by the Word add-in).</summary>
    public class Table : COMObject
    {
    }

    /// <summary>An XML element of a document (Word's XML events).</summary>
    public class XMLNode : COMObject
    {
    }

    /// <summary>Word's undo stack: nothing is recorded here.</summary>
    public class UndoRecord : COMObject
    {
        public bool IsRecordingCustomRecord { get; private set; }

        public void StartCustomRecord(string Name = null)
        {
            IsRecordingCustomRecord = true;
        }

        public void EndCustomRecord()
        {
            IsRecordingCustomRecord = false;
        }
    }

    public class ColorFormat : COMObject
    {
        public int RGB { get; set; }

        public WdThemeColorIndex ObjectThemeColor { get; set; } = WdThemeColorIndex.wdNotThemeColor;

        public string Name { get; set; }
    }
}
