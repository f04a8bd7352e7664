namespace JalneTro.Core.Helper
{
    /// <summary>
    /// State of an Office add-in as AddInHelper works it out from the registry, Office's
    /// resiliency list and the settings.
    /// </summary>
    public enum AddInState
    {
        Unknown,
        NotRegistered,
        HardDeactivated,
        SoftDeactivated,
        SettingsDeactivated,
        Activated,
        SecurityException
    }

    /// <summary>
    /// The Office application an add-in belongs to; the names are the registry key names.
    /// </summary>
    public enum AddInType
    {
        Word,
        Excel,
        PowerPoint,
        Outlook
    }
}
