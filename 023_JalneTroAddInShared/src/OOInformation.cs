using System.Diagnostics;

namespace JalneTro.AddIn.Shared
{
    /// <summary>
    /// Information about the Office host that goes into the add-in's log.
    /// </summary>
    public static class OOInformation
    {
        public static void SetAdditionalInfo(string key, string value)
        {
            Trace.TraceInformation("{0}: {1}", key, value);
        }
    }
}
