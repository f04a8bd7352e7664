// Stand-in for NetOffice.dll (NetOffice core): NetOffice.Settings, the culture NetOffice would use for its COM calls.
using System.Globalization;

namespace NetOffice
{
    public static class Settings
    {
        /// <summary>The culture for calls into Office; kept as set.</summary>
        public static CultureInfo ThreadCulture { get; set; } = new CultureInfo("en-US");
    }
}
