namespace JalneTro.Shared.NetStandard.Localization
{
    /// <summary>
    ///     Texts shown to the user.
    /// </summary>
    internal static class Resource
    {
        public static string LogMessageTypeInformation => "Information";

        public static string LogMessageTypeWarning => "Warning";

        public static string LogMessageTypeError => "Error";
    }
}
