// Stand-in for MahApps.Metro.IconPacks, which no registry serves: PackIconFontAwesome, a plain control that draws no icon.
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/iconpacks", "MahApps.Metro.IconPacks")]

namespace MahApps.Metro.IconPacks
{
    public class PackIconFontAwesome : Control
    {
    }
}
