/*
 * Starts Outlook and waits until it is input-idle when no OUTLOOK process is running.
 */
using System.Diagnostics;

namespace JalneTro.Core.Classes
{
    public class OutloookHelper
    {
        
        public static void EnsureOutlookProcessIsRunning()
        {
            if (Process.GetProcessesByName("OUTLOOK").Length == 0) Process.Start("OUTLOOK").WaitForInputIdle();
        }
    }
}
