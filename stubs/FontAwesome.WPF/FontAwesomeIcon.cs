// Stand-in for FontAwesome.WPF, which no registry serves: FontAwesomeIcon, each icon's value its Font Awesome 4.7 code point.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.fontawesome.io/icons/", "FontAwesome.WPF")]

namespace FontAwesome.WPF
{
    public enum FontAwesomeIcon
    {
        None = 0x0,
        User = 0xf007,
        Check = 0xf00c,
        Remove = 0xf00d,
        Times = 0xf00d,
        Cog = 0xf013,
        Refresh = 0xf021,
        Font = 0xf031,
        PencilSquareOutline = 0xf044,
        QuestionCircle = 0xf059,
        CheckCircleOutline = 0xf05d,
        Ban = 0xf05e,
        ArrowRight = 0xf061,
        ExclamationCircle = 0xf06a,
        ExclamationTriangle = 0xf071,
        Calendar = 0xf073,
        FolderOpen = 0xf07c,
        ExternalLink = 0xf08e,
        ArrowCircleRight = 0xf0a9,
        ArrowCircleUp = 0xf0aa,
        ArrowCircleDown = 0xf0ab,
        Globe = 0xf0ac,
        FloppyOutline = 0xf0c7,
        Clipboard = 0xf0ea,
        Language = 0xf1ab,
        CircleOutlineNotch = 0xf1ce,
        Trash = 0xf1f8,
        MousePointer = 0xf245,
        Clone = 0xf24d
    }
}
