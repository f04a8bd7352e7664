using System;
using System.Runtime.InteropServices;

namespace JalneTro.AddIn.Word.OfferOfEvidence.FileSources.Plato
{
    /// <summary>
    /// Serves as a proxy class to talk with the Plato tool.
    /// </summary>
    internal class PlatoComServer : IDisposable
    {
        /// <summary>
        /// The instance of the COM class. Expected to be a Plato COM interface.
        /// </summary>
        public dynamic comServerObj;

        /// <summary>
        /// The type of the COM object.
        /// </summary>
        public const string PlatoProgId = "Plato.JalneTro";

        /// <summary>
        /// Initializes a new instance of the <see cref="PlatoComServer"/> class.
        /// </summary>
        /// <exception cref="NotSupportedException">The COM object was not found</exception>
        public PlatoComServer()
        {
            // Resolves the ProgID through the registry; a null result means the tool is not
            // registered on this machine, not that it failed to start.
            Type comObject = Type.GetTypeFromProgID(PlatoProgId);

            if (comObject == null)
            {
                // Callers create this class inside using blocks, so this exception surfaces before
                // any dialog opens and nothing has to be released.
                throw new NotSupportedException("Plato Com Server is not available");
            }

            // The late-bound instance is held as dynamic, so every member call below is bound at
            // run time, and a missing member fails only when it is called.
            comServerObj = Activator.CreateInstance(comObject);
        }

        /// <summary>
        /// Displays the Plato Document Assistant to browse to a document.
        /// </summary>
        /// <param name="hwnd">The handle of the owner window.</param>
        /// <param name="logDocumentIDParent">The ID of the parent document.</param>
        /// <returns>Returns the ID of the document. If none was selected (user canceled the operation), returns -1. Each document ID is unique.</returns>
        public int SelectDocument(IntPtr hwnd, int logDocumentIDParent)
        {
            // The dynamic result is converted to int on return; -1 signals that the user
            // cancelled.
            return comServerObj.SelectDocument(hwnd, logDocumentIDParent);
        }

        /// <summary>
        /// Displays the Plato Document Assistant to browse to multiple documents and select them.
        /// </summary>
        /// <param name="hwnd">The handle of the owner window.</param>
        /// <param name="logDocumentIDParent">The ID of the parent document.</param>
        /// <returns>Returns IDs of the documents. If none were selected (user canceled the operation), returns -1. Each document ID is unique.</returns>
        public int[] SelectDocuments(IntPtr hwnd, int logDocumentIDParent)
        {
            // The dynamic result must convert to int[]; callers still skip any -1 entries inside
            // the array.
            return comServerObj.SelectDocuments(hwnd, logDocumentIDParent);
        }

        /// <summary>
        /// Gets the info for a document given its ID and returns the full path of this document.
        /// </summary>
        /// <param name="ownerWindow">The handle of the owner window.</param>
        /// <param name="logDocumentID">The ID of the document.</param>
        /// <param name="text">The title of the document.</param>
        /// <param name="date">The document's creation date.</param>
        /// <param name="keywords">The keywords.</param>
        /// <param name="notes">The notes.</param>
        /// <returns>
        /// Returns the full path of the document.
        /// </returns>
        public string GetDocumentInfo(IntPtr ownerWindow, int logDocumentID, out string text, out DateTime date, out string[] keywords, out string notes)
        {
            // The out arguments are passed through the dynamic call, so their types must match
            // what the COM method fills in.
            return comServerObj.GetDocumentInfo(ownerWindow, logDocumentID, out text, out date, out keywords, out notes);
        }

        /// <summary>
        /// Releases the communication with the COM object.
        /// </summary>
        public void Dispose()
        {
            // Release errors are swallowed so that Dispose never throws out of a using block and
            // hides the exception that ended it.
            try
            {
                if (Marshal.IsComObject(comServerObj))
                {
                    // FinalReleaseComObject drops every runtime callable wrapper reference at
                    // once, so comServerObj must not be used after Dispose.
                    Marshal.FinalReleaseComObject(comServerObj);
                }
            }
            catch
            {
                // Hide all exceptions
            }
        }
    }
}
