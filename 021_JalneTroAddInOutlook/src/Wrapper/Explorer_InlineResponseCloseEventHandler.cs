/*
 * Parameterless delegate type for the explorer's InlineResponseClose event.
 */
namespace JalneTro.AddIn.Outlook.Wrapper
{
    public delegate void Explorer_InlineResponseCloseEventHandler();
}
