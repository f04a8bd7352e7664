using System.Windows;
using System.Windows.Media;
using JalneTro.Core.Settings;

namespace JalneTro.UI.Components.Infrastructure
{
    /// <summary>
    /// Puts the active skin into the resources of a window or control: its color as "AccentColor"
    /// and a brush of it as "AccentColorBrush", replacing what the XAML defined under those keys.
    /// </summary>
    public class JalneTroThemeHelper
    {
        private readonly ResourceDictionary resources;

        public JalneTroThemeHelper(ResourceDictionary resources)
        {
            this.resources = resources;
        }

        public void ApplyActiveTheme()
        {
            var color = SkinColorDefintions.GetColorForActiveSkin();
            resources["AccentColor"] = color;
            resources["AccentColorBrush"] = new SolidColorBrush(color);
        }
    }
}
