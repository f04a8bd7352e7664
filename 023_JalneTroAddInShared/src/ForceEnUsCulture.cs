/*
 * Switches the current thread's culture, UI culture and NetOffice's thread culture to en-US for
 * one using scope, then restores the saved culture on Dispose. The switch happens only when
 * isExcel is true and the thread is not already en-US; otherwise nothing is saved and Dispose does
 * nothing.
 */
namespace JalneTro.AddIn.Shared
{
    using System;
    using System.Globalization;
    using System.Threading;

    public class ForceEnUsCulture : IDisposable
    {
        private static readonly CultureInfo EN_US = new CultureInfo("en-US");
        private const int EN_US_LCID = 1033;
        private readonly CultureInfo origCI;

        public ForceEnUsCulture(bool isExcel)
        {
            if (isExcel && Thread.CurrentThread.CurrentCulture.LCID != EN_US_LCID)
            {
                // Only CurrentCulture is saved, so Dispose resets the UI culture to this value
                // too.
                this.origCI = Thread.CurrentThread.CurrentCulture;

                Thread.CurrentThread.CurrentCulture = EN_US;
                Thread.CurrentThread.CurrentUICulture = EN_US;
                NetOffice.Settings.ThreadCulture = EN_US;
            }
        }

        public void Dispose()
        {
            if (this.origCI != null)
            {
                Thread.CurrentThread.CurrentCulture = this.origCI;
                Thread.CurrentThread.CurrentUICulture = this.origCI;
                NetOffice.Settings.ThreadCulture = this.origCI;
            }
        }
    }
}
