namespace JalneTro.Shell
{
    /// <summary>
    /// Names of the regions the main window declares.
    /// </summary>
    public static class RegionNames
    {
        public const string MainContentRegion = "MainContentRegion";
    }
}
