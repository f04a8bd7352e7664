using System.Windows.Media;

namespace JalneTro.Controls.Helper
{
    /// <summary>
    /// A skin of the client: its name as stored in the settings, the name shown, and its accent
    /// colour.
    /// </summary>
    public class SkinColorDefinition
    {
        public string Name { get; set; }

        public string LocalizedName { get; set; }

        public Color Color { get; set; }
    }
}
