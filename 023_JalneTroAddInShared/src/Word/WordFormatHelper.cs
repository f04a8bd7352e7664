/*
 * Applies built-in Word styles and list levels to the current selection of a document's
 * application. GetLevelStyle and GetHeadlineStyle map levels 1 to 4 to bullet-list and heading
 * styles, SetStyle assigns the chosen style to the selection range, and IsStyleOf compares the
 * selection's style with a built-in one.
 */
using NetOffice.WordApi;
using NetOffice.WordApi.Enums;

using JalneTro.Shared.Enum;


namespace JalneTro.AddIn.Shared.Word
{
    public class WordFormatHelper
    {
        public static void SetLevel(Document document, int level)
        {
            SetStyle(document, GetLevelStyle(level));

            // The list level is applied after the style and is passed on unchanged, even when it
            // falls outside 1 to 4 and the style fell back to Normal.
            document.Application.Selection.Range.SetListLevel((short)level);
        }

        public static WdBuiltinStyle GetLevelStyle(int level)
        {
            // Any value other than 1 to 4, including 0 and negatives, keeps the Normal style.
            WdBuiltinStyle style = WdBuiltinStyle.wdStyleNormal;

            switch (level)
            {
                case 1:
                    style = WdBuiltinStyle.wdStyleListBullet; 
                    break;
                case 2:
                    style = WdBuiltinStyle.wdStyleListBullet2;
                    break;
                case 3:
                    style = WdBuiltinStyle.wdStyleListBullet3;
                    break;
                case 4:
                    style = WdBuiltinStyle.wdStyleListBullet4;
                    break;
            }

            return style;
        }

        public static void SetHeadline(Document document, int headline)
        {
            WdBuiltinStyle style = GetHeadlineStyle(headline);
            SetStyle(document, style);
        }

        public static WdBuiltinStyle GetHeadlineStyle(int headline)
        {
            WdBuiltinStyle style = WdBuiltinStyle.wdStyleNormal;

            switch (headline)
            {
                case 1:
                    style = WdBuiltinStyle.wdStyleHeading1;
                    break;

                case 2:
                    style = WdBuiltinStyle.wdStyleHeading2;
                    break;

                case 3:
                    style = WdBuiltinStyle.wdStyleHeading3;
                    break;

                case 4:
                    style = WdBuiltinStyle.wdStyleHeading4;
                    break;
            }

            return style;
        }

        public static void SetStandardStyle(Document document)
        {
            SetStyle(document, WdBuiltinStyle.wdStyleNormal);
        }

        public static void SetStyle(Document document, WdBuiltinStyle wdBuiltinStyle)
        {
            var style = document.Styles[wdBuiltinStyle];
            // Application.Selection is the selection in the active window, so the style goes to
            // whatever is selected there.
            var range = document.Application.Selection.Range;

            if (style != null)
            {
                range.Style = style;
            }
        }

        public static bool IsStyleOf(Document document, WdBuiltinStyle wdBuiltinStyle)
        {
            var style = document.Styles[wdBuiltinStyle];
            // The as cast yields null when the selection's style is not a Style object, and the
            // match compares localized names, so a missing style on either side gives false.
            var selectionStyle = document.Application.Selection.Range.Style as Style;

            return style != null && selectionStyle != null && style.NameLocal == selectionStyle.NameLocal;
        }
    }
}
