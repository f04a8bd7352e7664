using System;
using System.Windows.Forms;

namespace JalneTro.Core.Helper
{
    /// <summary>
    /// A native window handle as owner of WinForms dialogs and message boxes.
    /// </summary>
    public class WindowWrapper : IWin32Window
    {
        public WindowWrapper(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; }
    }
}
