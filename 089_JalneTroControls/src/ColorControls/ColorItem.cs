using System.Windows.Media;

namespace JalneTro.Controls.ColorControls
{
    /// <summary>
    /// A colour offered by the colour picker, with the name shown for it.
    /// </summary>
    public class ColorItem
    {
        public ColorItem(Color? color, string name)
        {
            this.Color = color;
            this.Name = name;
        }

        public Color? Color { get; }

        public string Name { get; }
    }
}
