/*
 * Action recorded in a log entry, with Unknown 0 as the default value.
 */
namespace JalneTro.Shared.Enum
{
    public enum LogActionType
    {
        Unknown = 0,
        Open = 1,
        Delete = 2,
        Create = 3,
        Update = 4,
        Purchase = 5
    }
}
