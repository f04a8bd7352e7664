// Stand-in for NetOffice OfficeApi.dll: a document's Office theme and its color scheme; colors keep what is set.
using System.Collections.Generic;
using NetOffice.OfficeApi.Enums;

namespace NetOffice.OfficeApi
{
    public class OfficeTheme : COMObject
    {
        public ThemeColorScheme ThemeColorScheme { get; } = new ThemeColorScheme();

        public ThemeFontScheme ThemeFontScheme { get; } = new ThemeFontScheme();
    }

    /// <summary>The theme's body (minor) and heading (major) fonts, as filled by whoever drives the stand-in.</summary>
    public class ThemeFontScheme : COMObject
    {
        public ThemeFonts MinorFont { get; } = new ThemeFonts();

        public ThemeFonts MajorFont { get; } = new ThemeFonts();
    }

    public class ThemeFonts : StandInCollection<ThemeFont>
    {
    }

    public class ThemeFont : COMObject
    {
        public string Name { get; set; }
    }

    public class ThemeColorScheme : COMObject
    {
        private readonly Dictionary<MsoThemeColorSchemeIndex, ThemeColor> colors = new Dictionary<MsoThemeColorSchemeIndex, ThemeColor>();

        public ThemeColor Colors(MsoThemeColorSchemeIndex Index)
        {
            if (!colors.TryGetValue(Index, out var color))
            {
                colors[Index] = color = new ThemeColor();
            }

            return color;
        }
    }

    public class ThemeColor : COMObject
    {
        public int RGB { get; set; }
    }
}
