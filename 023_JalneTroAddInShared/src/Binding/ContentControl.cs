using System;

namespace JalneTro.AddIn.Shared.Binding
{
    /// <summary>
    /// One content control of a Word document, as the document's content control list hands it
    /// out; disposing it releases the Word object.
    /// </summary>
    public class ContentControl : IDisposable
    {
        public ContentControl(NetOffice.WordApi.ContentControl wordContentControl)
        {
            WordContentControl = wordContentControl;
        }

        public NetOffice.WordApi.ContentControl WordContentControl { get; }

        public void Dispose()
        {
            WordContentControl.Dispose();
        }
    }
}
