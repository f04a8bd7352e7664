/*
 * Holds the main window's position, size and state, loaded from the application settings and
 * fitted to the screens on construction. The constructor order matters: SizeToFit shrinks the size
 * first, so MoveIntoView computes positions from the clamped size. Save writes the values back and
 * persists only when the window was restored and not minimized.
 */
using System.Windows;
using JalneTro.Core.Settings;

namespace JalneTro.Shell.ViewModels
{
    public class UserPreferences
    {
        public UserPreferences()
        {   
            Load();
            SizeToFit();
            MoveIntoView();
        }

        public double WindowTop { get; set; }
        public double WindowLeft { get; set; }
        public double WindowHeight { get; set; }
        public double WindowWidth { get; set; }
        public WindowState WindowState { get; set; }

        void Load()
        {
            WindowHeight = JalneTroSettingsProvider<JalneTroSettings>.Settings.WindowHeight;
            WindowWidth = JalneTroSettingsProvider<JalneTroSettings>.Settings.WindowWidth;
            WindowLeft = JalneTroSettingsProvider<JalneTroSettings>.Settings.WindowLeft;
            WindowTop = JalneTroSettingsProvider<JalneTroSettings>.Settings.WindowTop;
            WindowState = JalneTroSettingsProvider<JalneTroSettings>.Settings.WindowState;
        }

        public void Save(bool windowRestored)
        {
            // Nothing is written unless the caller passes true and the state isn't Minimized, so
            // the previously stored bounds remain.
            if (this.WindowState != WindowState.Minimized && windowRestored) //ignore minimized window state
            {
                JalneTroSettingsProvider<JalneTroSettings>.Settings.WindowTop = WindowTop;
                JalneTroSettingsProvider<JalneTroSettings>.Settings.WindowLeft = WindowLeft;
                JalneTroSettingsProvider<JalneTroSettings>.Settings.WindowHeight = WindowHeight;
                JalneTroSettingsProvider<JalneTroSettings>.Settings.WindowWidth = WindowWidth;
                JalneTroSettingsProvider<JalneTroSettings>.Settings.WindowState = WindowState;
                JalneTroSettingsProvider<JalneTroSettings>.SaveSettings();
            }
        }

        /// <summary>
        /// Caps each dimension at the virtual screen extent spanning all monitors; e.g. a stored
        /// width of 5000 on a 3840-wide virtual screen becomes 3840.
        /// </summary>
        public void SizeToFit()
        {
            if(this.WindowHeight > SystemParameters.VirtualScreenHeight)
            {
                this.WindowHeight = SystemParameters.VirtualScreenHeight;
            }

            if (this.WindowWidth > SystemParameters.VirtualScreenWidth)
            {
                this.WindowWidth = SystemParameters.VirtualScreenWidth;
            }
        }

        public void MoveIntoView()
        {
            // A window whose centre lies past the bottom edge is pulled back so its bottom touches
            // it; e.g. height 800, virtual height 1080, top 900: 900+400=1300>1080, so top becomes
            // 280.
            if (this.WindowTop + this.WindowHeight / 2 > SystemParameters.VirtualScreenHeight)
            {
                this.WindowTop = SystemParameters.VirtualScreenHeight - this.WindowHeight;
            }

            // Same rule horizontally, using the window's centre against the virtual screen width.
            if (this.WindowLeft + this.WindowWidth / 2 > SystemParameters.VirtualScreenWidth)
            {
                this.WindowLeft = SystemParameters.VirtualScreenWidth - this.WindowWidth ;
            }

            //fix out of bound settings
            if (this.WindowTop < 0)
            {
                // A negative top or left is replaced by centring on the primary screen; e.g.
                // height 600 on a 1080-high primary gives top 240.
                this.WindowTop = (SystemParameters.PrimaryScreenHeight - WindowHeight) / 2;
            }

            if (this.WindowLeft < 0)
            {
                this.WindowLeft = (SystemParameters.PrimaryScreenWidth - WindowWidth) / 2;
            }
        }
    }
}
