/*
 * Declares a COM dispatch event interface, identified by its GUID, with one member for Outlook's
 * explorer InlineResponseClose event.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace JalneTro.AddIn.Outlook.Wrapper
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("0006300F-0000-0000-C000-000000000046")]
    [TypeLibType(4096)]
    public interface ExplorerEvents_10
    {
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(64662)]
        void InlineResponseClose();
    }
}
