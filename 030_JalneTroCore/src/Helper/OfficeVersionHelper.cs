using System.Globalization;

namespace JalneTro.Core.Helper
{
    /// <summary>
    /// Office versions by their major number: 12 is 2007, 14 is 2010, 15 is 2013, 16 is 2016 and
    /// later.
    /// </summary>
    public static class OfficeVersionHelper
    {
        private const int Office2010 = 14;

        /// <summary>
        /// The major number of an application's Version ("16.0" gives 16); 0 when it has none.
        /// </summary>
        public static int Version(string version)
        {
            var major = (version ?? string.Empty).Split('.')[0];
            return int.TryParse(major, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number) ? number : 0;
        }

        /// <summary>
        /// From an application's Version string.
        /// </summary>
        public static bool IsOffice2010OrHigher(this string version)
        {
            return Version(version) >= Office2010;
        }

        /// <summary>
        /// From a document's CompatibilityMode (wdWord2010 is 14).
        /// </summary>
        public static bool IsOffice2010OrHigher(int compatibilityMode)
        {
            return compatibilityMode >= Office2010;
        }
    }
}
