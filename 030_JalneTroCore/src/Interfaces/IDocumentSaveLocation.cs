namespace JalneTro.Core.Interfaces
{
    /// <summary>
    /// A save target waiting to be used by the next newly created document. Empty when none waits.
    /// </summary>
    public interface IDocumentSaveLocation
    {
        string Uri { get; set; }

        /// <summary>
        /// Clears the waiting target once it was used.
        /// </summary>
        void Reset();
    }
}
