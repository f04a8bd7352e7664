namespace JalneTro.Shell
{
    using System.ComponentModel.Composition;

    /// <summary>
    /// The status bar at the bottom of the main window; ShellModule places it in the
    /// "StatusbarRegion".
    /// </summary>
    [Export]
    public class StatusBar : System.Windows.Controls.Primitives.StatusBar
    {
    }
}
