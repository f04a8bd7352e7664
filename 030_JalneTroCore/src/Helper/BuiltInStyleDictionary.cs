using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using NetOffice.WordApi;
using NetOffice.WordApi.Enums;

namespace JalneTro.Core.Helper
{
    /// <summary>
    /// The local names of Word's built-in styles in the languages of the program (English, German,
    /// French, Italian), so that a style name finds its built-in style whatever Word's language.
    /// </summary>
    public static class BuiltInStyleDictionary
    {
        private static readonly string[] s_languages = { "en", "de", "fr", "it" };

        private static readonly List<BuiltInStyle> s_styles = new[]
            {
                new BuiltInStyle(WdBuiltinStyle.wdStyleNormal, "Normal", "Standard", "Normal", "Normale"),
                new BuiltInStyle(WdBuiltinStyle.wdStyleListBullet, "List Bullet", "Aufzählungszeichen", "Liste à puces", "Elenco puntato")
            }
            .Concat(Enumerable.Range(1, 9).Select(n => new BuiltInStyle(WdBuiltinStyle.wdStyleHeading1 + 1 - n,
                $"Heading {n}", $"Überschrift {n}", $"Titre {n}", $"Titolo {n}")))
            .Concat(new[] { WdBuiltinStyle.wdStyleListBullet2, WdBuiltinStyle.wdStyleListBullet3, WdBuiltinStyle.wdStyleListBullet4 }
                .Select((style, i) => new BuiltInStyle(style,
                    $"List Bullet {i + 2}", $"Aufzählungszeichen {i + 2}", $"Liste à puces {i + 2}", $"Elenco puntato {i + 2}")))
            .ToList();

        /// <summary>
        /// The built-in style of that local name, or null. With currentLanguageOnly only the names
        /// of the current UI language count.
        /// </summary>
        public static BuiltInStyle GetStyleByNameLocal(string nameLocal, bool currentLanguageOnly = false)
        {
            var language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            return s_styles.FirstOrDefault(style => style.NamesLocal.Any(name =>
                name.Value == nameLocal && (!currentLanguageOnly || name.Key == language)));
        }

        public static bool IsBuiltInStyle(string nameLocal, bool currentLanguageOnly = false)
        {
            return GetStyleByNameLocal(nameLocal, currentLanguageOnly) != null;
        }

        public static int GetWdBuiltinStyleByLocalname(string nameLocal, bool currentLanguageOnly = false)
        {
            return (int)GetStyleByNameLocal(nameLocal, currentLanguageOnly).WdBuiltinStyle;
        }

        /// <summary>
        /// The name in the current UI language, else the English one; a style not listed gives its
        /// WdBuiltinStyle name.
        /// </summary>
        public static string GetDisplayName(int builtInStyle)
        {
            var style = s_styles.FirstOrDefault(x => (int)x.WdBuiltinStyle == builtInStyle);
            if (style == null)
            {
                return ((WdBuiltinStyle)builtInStyle).ToString();
            }

            return style.NamesLocal.TryGetValue(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, out var name) ? name : style.NamesLocal["en"];
        }

        /// <summary>
        /// The built-in style that has this name in the document, i.e. in Word's language; throws
        /// when none has.
        /// </summary>
        public static int GetBuiltInStyleIndexDynamic(string nameLocal, Document document)
        {
            foreach (WdBuiltinStyle builtinStyle in Enum.GetValues(typeof(WdBuiltinStyle)))
            {
                try
                {
                    if (document.Styles[builtinStyle].NameLocal == nameLocal)
                    {
                        return (int)builtinStyle;
                    }
                }
                catch (COMException)
                {
                    // Not every built-in style exists in every document.
                }
            }

            throw new ArgumentException($"'{nameLocal}' is no built-in style of the document", nameof(nameLocal));
        }

        /// <summary>
        /// A built-in style with its local names by two-letter language name.
        /// </summary>
        public class BuiltInStyle
        {
            public BuiltInStyle(WdBuiltinStyle wdBuiltinStyle, params string[] namesLocal)
            {
                WdBuiltinStyle = wdBuiltinStyle;
                NamesLocal = s_languages.Zip(namesLocal, (language, name) => new { language, name }).ToDictionary(x => x.language, x => x.name);
            }

            public WdBuiltinStyle WdBuiltinStyle { get; }

            public IDictionary<string, string> NamesLocal { get; }
        }
    }
}
