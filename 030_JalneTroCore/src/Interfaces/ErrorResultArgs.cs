using System;

namespace JalneTro.Core.Interfaces
{
    public delegate void ErrorResultHandler(object sender, ErrorResultArgs args);

    /// <summary>
    /// The message a failed search shows in place of the results.
    /// </summary>
    public class ErrorResultArgs : EventArgs
    {
        public string Text { get; set; }

        public static ErrorResultArgs NewArgs(string text)
        {
            return new ErrorResultArgs { Text = text };
        }
    }
}
