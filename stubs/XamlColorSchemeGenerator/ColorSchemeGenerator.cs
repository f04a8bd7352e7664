// Stand-in for XamlColorSchemeGenerator, which no registry serves: its namespace; JalneTro uses no member of it.
namespace XamlColorSchemeGenerator
{
    internal class ColorSchemeGenerator
    {
    }
}
