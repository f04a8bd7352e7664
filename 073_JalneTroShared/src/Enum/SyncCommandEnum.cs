/*
 * Sync operation codes, with None 0 meaning no command.
 */
namespace JalneTro.Shared.Enum
{
    
    public enum SyncCommandEnum
    {
        None = 0,
        List = 1,
        Get = 2,
        Save = 3,
        Delete = 4,
    }
}
