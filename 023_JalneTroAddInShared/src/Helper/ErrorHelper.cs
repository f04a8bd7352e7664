#region

using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

#endregion

namespace JalneTro.AddIn.Shared.Helper
{
    public static class ErrorHelper
    {
        /// <summary>
        /// Show a error message e.g. for open xml errors
        /// </summary>
        /// <param name="exc">Exception</param>
        public static void ShowErrorMessageIfFileWasLocked(Exception exc)
        {
            // The COM error is looked for two levels deep; any other nesting shows no message.
            if (exc.InnerException != null && exc.InnerException.InnerException != null)
            {
                // Only this specific HRESULT is treated as a file locked by another user; other
                // errors are left to the caller.
                if (exc.InnerException.InnerException is COMException wordComException && // word throw that exception on commit remotely
                    wordComException.ErrorCode == -2146823133)
                {
                    MessageBox.Show(Resource.ErrorFileLocked, Resource.ErrorTitle);
                }
            }
        } // ShowErrorMessageIfFileWasLocked
    }
}
