using NetOffice.WordApi.Enums;

namespace JalneTro.AddIn.Shared.Binding
{
    /// <summary>
    /// The control types of the data binding pane, and the one proposed for each data model element.
    /// </summary>
    public static class ControlTypes
    {
        public static readonly ValueControl Text = new TextControl();
        public static readonly ValueControl Combobox = new ComboBoxControl();
        public static readonly ValueControl DatePicker = new DatePickerControl();
        public static readonly ValueControl Picture = new PictureControl();
        public static readonly ValueControl Bookmark = new BookmarkControl();
        public static readonly ValueControl Toolbox = new ToolboxControl();
        public static readonly ValueControl None = new NoControl();

        /// <summary>
        /// Null for elements that only group others (sections, node groups, collections, entries).
        /// </summary>
        public static ControlType ForElement(string elementName)
        {
            switch (elementName)
            {
                case "Text":
                case "RawText":
                case "XPath":
                case "CheckBox":
                    return Text;
                case "ComboBox":
                    return Combobox;
                case "DateTime":
                    return DatePicker;
                case "Image":
                    return Picture;
                case "Bookmark":
                    return Bookmark;
                case "Tool":
                    return Toolbox;
                case "String":
                case "RichString":
                case "Picture":
                    return None;
                default:
                    return null;
            }
        }
    }

    public class TextControl : ValueControl
    {
        public TextControl() : base("Text", "Plain text content control") { }

        public override WdContentControlType WordType => WdContentControlType.wdContentControlText;
    }

    public class ComboBoxControl : ValueControl
    {
        public ComboBoxControl() : base("Combobox", "Combo box content control") { }

        public override WdContentControlType WordType => WdContentControlType.wdContentControlComboBox;
    }

    public class DropDownListControl : ValueControl
    {
        public DropDownListControl() : base("Dropdownlist", "Drop-down list content control") { }

        public override WdContentControlType WordType => WdContentControlType.wdContentControlDropdownList;
    }

    public class DatePickerControl : ValueControl
    {
        public DatePickerControl() : base("Datepicker", "Date picker content control") { }

        public override WdContentControlType WordType => WdContentControlType.wdContentControlDate;
    }

    public class PictureControl : ValueControl
    {
        public PictureControl() : base("Picture", "Picture from the data model") { }

        public override WdContentControlType WordType => WdContentControlType.wdContentControlPicture;
    }

    public class BookmarkControl : ValueControl
    {
        public BookmarkControl() : base("Bookmark", "Bookmark holding a text snippet") { }

        public override WdContentControlType WordType => WdContentControlType.wdContentControlText;
    }

    public class ToolboxControl : ValueControl
    {
        public ToolboxControl() : base("Toolbox", "Text box for a toolbox") { }

        public override WdContentControlType WordType => WdContentControlType.wdContentControlText;
    }

    /// <summary>
    /// Inserts the value itself (text, rich text or picture) without a control.
    /// </summary>
    public class NoControl : ValueControl
    {
        public NoControl() : base("None", "Inserts the value without a control") { }

        public override WdContentControlType WordType => WdContentControlType.wdContentControlRichText;
    }
}
