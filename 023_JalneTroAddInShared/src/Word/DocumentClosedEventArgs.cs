/*
 * Carries the Word document that was closed to event handlers; the property stays settable after
 * construction.
 */
using NetOffice.WordApi;

using System;

namespace JalneTro.AddIn.Shared.Word
{
    public class DocumentClosedEventArgs : EventArgs
    {
        public DocumentClosedEventArgs(Document document)
        {
            this.Document = document;
        }

        public Document Document { get; set; }
    }
}
