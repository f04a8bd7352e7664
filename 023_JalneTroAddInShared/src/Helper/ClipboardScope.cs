using System;
using System.Windows;

namespace JalneTro.AddIn.Shared.Helper
{
    /// <summary>
    /// Keeps the user's clipboard across an insertion that goes through the clipboard: the content
    /// is copied on creation and put back on Dispose.
    /// </summary>
    public sealed class ClipboardScope : IDisposable
    {
        private readonly DataObject _saved = new DataObject();

        public ClipboardScope()
        {
            var current = Clipboard.GetDataObject();
            foreach (var format in current?.GetFormats(false) ?? new string[0])
            {
                // Some formats offered by other programs cannot be read; they are not kept.
                try
                {
                    _saved.SetData(format, current.GetData(format, false));
                }
                catch (Exception)
                {
                }
            }
        }

        public void Dispose()
        {
            Clipboard.SetDataObject(_saved, true);
        }
    }
}
