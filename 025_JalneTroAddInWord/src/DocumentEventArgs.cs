using System;

namespace JalneTro.AddIn.Word
{
    /// <summary>
    /// Names the file of the document an event is about.
    /// </summary>
    public class DocumentEventArgs : EventArgs
    {
        public string FileName { get; set; }
    }
}
