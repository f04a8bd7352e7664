using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using JalneTro.Controls.Helper;

namespace JalneTro.Core.Settings
{
    /// <summary>
    /// The skins the user can choose from; JalneTroSettings.ActiveSkin holds the name of the chosen
    /// one. The skin color is the accent color of the windows, and the colors also serve as tag
    /// colors.
    /// </summary>
    public static class SkinColorDefintions
    {
        private static readonly List<SkinColorDefinition> s_skinColors = new List<SkinColorDefinition>
        {
            BuiltIn("Blue", Color.FromRgb(0x2B, 0x57, 0x9A)),
            BuiltIn("Green", Color.FromRgb(0x21, 0x73, 0x46)),
            BuiltIn("Red", Color.FromRgb(0xA4, 0x37, 0x3A)),
            BuiltIn("Orange", Color.FromRgb(0xD2, 0x47, 0x26)),
            BuiltIn("Purple", Color.FromRgb(0x77, 0x19, 0xAA)),
            BuiltIn("Gray", Color.FromRgb(0x5D, 0x5D, 0x5D))
        };

        /// <summary>
        /// The first entry is the default skin.
        /// </summary>
        public static List<SkinColorDefinition> SkinColors => s_skinColors;

        /// <summary>
        /// Adds a skin, or replaces the one of the same name. The color is a WPF color string
        /// such as "#0078D7", as the server sends it.
        /// </summary>
        public static void RegisterSkinColor(string name, string localizedName, string color)
        {
            s_skinColors.RemoveAll(x => x.Name == name);
            s_skinColors.Add(new SkinColorDefinition { Name = name, LocalizedName = localizedName, Color = (Color)ColorConverter.ConvertFromString(color) });
        }

        /// <summary>
        /// The color of the active skin; a name that is not (or not yet) registered gives the
        /// default skin.
        /// </summary>
        public static Color GetColorForActiveSkin()
        {
            var activeSkin = JalneTroSettingsProvider<JalneTroSettings>.Settings.ActiveSkin;
            return (s_skinColors.FirstOrDefault(x => x.Name == activeSkin) ?? s_skinColors.First()).Color;
        }

        private static SkinColorDefinition BuiltIn(string name, Color color)
        {
            return new SkinColorDefinition { Name = name, LocalizedName = Resources.ResourceManager.GetString("ResourceDictionary" + name, Resources.Culture), Color = color };
        }
    }
}
