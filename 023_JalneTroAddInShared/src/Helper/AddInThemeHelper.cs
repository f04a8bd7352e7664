#region

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using NetOffice.OfficeApi.Enums;
using NetOffice.WordApi;
using JalneTro.Shared.NetStandard.Collections.Extensions;

#endregion

namespace JalneTro.AddIn.Shared.Helper
{
    /// <summary>
    /// Helper for theme configuration
    /// </summary>
    public class AddInThemeHelper
    {
        #region prefix for xml ribbon tags

        /// <summary>
        /// A button tag prefix for document theme fonts
        /// </summary>
        public const string CustomStylesMenuPrefixThemeFont = "themeFont";

        /// <summary>
        /// A button tag prefix for custom styles
        /// </summary>
        public const string CustomStylesMenuPrefixCustomStyle = "customStyle";

        #endregion

        #region color handling

        /// <summary>
        ///  Returns the argb representation of an integer representing a wording color format rgb
        /// </summary>
        /// <param name="rgb">Rgb value of an word-like integer</param>
        /// <returns>The argb value</returns>
        public static int WordRGBToARGB(int rgb)
        {
            // Word stores colours with red in the lowest byte and blue in the third, so the
            // channels are split before building an ARGB value.
            var argb = SplitWordRGB(rgb);

            // Alpha is forced to 255 because the Word value carries no alpha byte; for example
            // 0x0000FF (pure red in Word) becomes 0xFFFF0000.
            return Color.FromArgb(255, argb.Item1, argb.Item2, argb.Item3).ToArgb();
        }

        /// <summary>
        /// A tuple of rgb values calculated by the shifted number (should be safer than a byte conversion) 
        /// </summary>
        /// <param name="rgb"></param>
        /// <returns></returns>
        public static (int, int, int) SplitWordRGB(int rgb)
        {
            // Each channel is masked to 8 bits after shifting, so higher bits never leak into a
            // channel; for example 0x336699 gives red 0x99, green 0x66, blue 0x33.
            var red = rgb & 0b0000_1111_1111;
            var green = (rgb >> 8) & 0b0000_1111_1111;
            var blue = (rgb >> 16) & 0b0000_1111_1111;

            return (red, green, blue);
        }

        public static string GetNameOfColor(int rgb)
        {
            using (var colorFormat = new ColorFormat { RGB = rgb })
            {
                return colorFormat.Name;
            }
        }

        #endregion

        #region image generator

        // caching simple images - storing them memory
        private readonly Dictionary<string, Image> _cache =
            new Dictionary<string, Image>();

        /// <summary>
        /// Returns a simple image created of a rgb color
        /// </summary>
        public Image GetColorImage(int argb, int width = 16, int height = 16, int borderSize = 1,
            Color? borderColor = null)
        {
            var cacheKey = GetColorImageCacheKey(argb, width, height, borderSize, borderColor);

            // Cached bitmaps are returned as the same instance on every hit, so callers must not
            // dispose or draw on them.
            if (_cache.TryGetValue(cacheKey, out var imageFromCache)) return imageFromCache;

            // amend simple color image
            var image = new Bitmap(width, height);
            var color = Color.FromArgb(argb);

            using (var graph = Graphics.FromImage(image))
            {
                graph.Clear(color);
                using (var borderPen = new Pen(borderColor ?? Color.LightGray, borderSize))
                {
                    // The rectangle is shrunk by the pen width so that the right and bottom border
                    // lines stay inside the bitmap.
                    graph.DrawRectangle(borderPen, 0, 0, width - borderSize, height - borderSize);
                }
            }

            // add to cache
            _cache.Add(cacheKey, image);

            return image;
        }

        /// <summary>
        /// The key must cover every argument that changes the pixels, or differently drawn images
        /// would share one entry.
        /// </summary>
        private string GetColorImageCacheKey(int argb, int width, int height, int borderSize, Color? borderColor)
        {
            if (borderColor.TryGetValue(out var outBorderColor))
            {
                return $"{argb}_{width}_{height}_{borderSize}_{outBorderColor.ToArgb()}";
            }

            // Without an explicit border colour the key ends in "_0" and leaves out the border
            // size, so calls that differ only in border size share one cached image.
            return $"{argb}_{width}_{height}_0";
        } // GetColorImageCacheKey

        #endregion

        #region theme font

        /// <summary>
        /// Adds all document theme fonts as buttons to the custom stlye ribbon menu
        /// </summary>
        /// <param name="document"></param>
        /// <param name="ribbonXml"></param>
        /// <param name="no"></param>
        /// <returns></returns>
        public static int AddThemeFontsToCustomStyleMenu(Document document, StringBuilder ribbonXml, int no)
        {
            // The theme objects are COM wrappers and are disposed through using blocks to release
            // them.
            using (var fontScheme = document.DocumentTheme.ThemeFontScheme)
            {
                // The counter is post-incremented for every element, so ids stay unique across the
                // whole menu; the returned value is the next free number for the caller to
                // continue from.
                ribbonXml.Append(
                    $@"<menuSeparator id=""CustomStyles-{no++}"" title=""{Resource.ThemeFontRibbonMenuTitle}""/>");

                using (var minorFonts = fontScheme.MinorFont)
                {
                    // Minor fonts are listed first as body fonts and major fonts follow as heading
                    // fonts; entries with blank names are skipped.
                    foreach (var font in minorFonts)
                    {
                        if (!string.IsNullOrWhiteSpace(font.Name))
                        {
                            ribbonXml.Append(
                                $@"<button id=""CustomStyles-{no++}"" label=""{font.Name} {Resource.ThemeFontRibbonMenu_Body}"" onAction=""OnAction"" getImage=""GetControlImage"" screentip=""{font.Name} {Resource.ThemeFontRibbonMenu_Body}"" tag=""{CustomStylesMenuPrefixThemeFont}:{font.Name}""/>");
                        }
                    }
                }

                using (var majorFonts = fontScheme.MajorFont)
                {
                    foreach (var font in majorFonts)
                    {
                        if (!string.IsNullOrWhiteSpace(font.Name))
                        {
                            ribbonXml.Append(
                                $@"<button id=""CustomStyles-{no++}"" label=""{font.Name} {Resource.ThemeFontRibbonMenu_Headings}"" onAction=""OnAction"" getImage=""GetControlImage"" screentip=""{font.Name} {Resource.ThemeFontRibbonMenu_Body}"" tag=""{CustomStylesMenuPrefixThemeFont}:{font.Name}""/>");
                        }
                    }
                }
            }

            return no;
        } // AddThemeFontsToCustomStyleMenu

        #endregion

        /// <summary>
        /// This returns the position of the value in the enum's declared value list, not its
        /// numeric value; Single throws if the value is not defined in the enum.
        /// </summary>
        public static int GetThemeColorSchmeIndex(MsoThemeColorSchemeIndex arg)
        {
            return Enum
                .GetValues(typeof(MsoThemeColorSchemeIndex))
                .Cast<MsoThemeColorSchemeIndex>()
                .WithIndex()
                .Where(e => e.Item1 == arg)
                .Single()
                .Item2;
        }

        public static (string part1, string part2) GetCustomStyleTagParts(string tag)
        {
            // The split is limited to two parts, so a value containing further colons stays whole;
            // a tag without any colon has only one part and throws on indexing.
            var stringParts = tag.Split(new[] {':'}, 2);
            return (stringParts[0], stringParts[1]);
        }

        /// <summary>
        /// Retuns a ms-office-ribbon theme color scheme index of a given argument
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public static MsoThemeColorSchemeIndex GetThemeColorSchmeIndex(RibbonFactory.RibbonFactoryActionArgs arg)
        {
            int arrIndex = arg.Parameter.Index;

            // This is the inverse of the position lookup above: the parameter index selects an
            // enum value by list position and throws if it is out of range.
            return (MsoThemeColorSchemeIndex) Enum.GetValues(typeof(MsoThemeColorSchemeIndex)).GetValue(arrIndex);
        } // GetThemeColorSchmeIndex
    }
}
