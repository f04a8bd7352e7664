// Stand-in for the WPF Toolkit (WPFToolkit), which no registry serves: CalendarMode.
namespace Microsoft.Windows.Controls
{
    public enum CalendarMode
    {
        Month
    }
}
