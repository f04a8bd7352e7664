using System;
using System.Diagnostics;

namespace JalneTro.Shared.Help
{
    /// <summary>
    /// Opens the online help of the client and the add-ins: the help site of the product and the
    /// user interface language, set at startup.
    /// </summary>
    public static class HelpProvider
    {
        /// <summary>
        /// Language of the user interface (LCID).
        /// </summary>
        public static int LanguageId { get; set; }

        /// <summary>
        /// Address of the help site, e.g. https://help.jalnetro.example/suite/en/.
        /// </summary>
        public static string HelpNamespace { get; set; }

        public static bool ShowHelp { get; set; }

        /// <summary>
        /// Opens the help site in the browser; failures are only traced.
        /// </summary>
        public static void Execute(object sender)
        {
            if (!ShowHelp || string.IsNullOrWhiteSpace(HelpNamespace))
            {
                return;
            }

            try
            {
                Process.Start(HelpNamespace);
            }
            catch (Exception e)
            {
                Trace.TraceError("Help '{0}' couldn't be opened: {1}", HelpNamespace, e.Message);
            }
        }
    }
}
