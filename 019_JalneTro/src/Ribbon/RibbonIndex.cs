namespace JalneTro.Ribbon
{
    /// <summary>
    /// Explicit values fix each tab's position, so reordering members must keep the numbers.
    /// </summary>
    public enum RibbonIndex
    {
        Documents = 0,
        Organization = 1,
        Settings = 2
    }
}
