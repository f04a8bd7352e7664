/*
 * Identifies which host application or component sent a request, with Unkown as the zero value for
 * an unset sender.
 */
namespace JalneTro.Shared.Document
{
    /// <summary>
    /// Contains the possible sender types.
    /// </summary>
    
    public enum SenderType
    {
        Unkown = 0,
        Word = 1,
        Outlook = 2,
        Excel = 3,
        PowerPoint = 4,
        JalneTroDesigner = 5,
        JalneTroDesignerServer = 6,
        PrintComposer = 7,
        Client = 8,
        Server = 9
    }
}
