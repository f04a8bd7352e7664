namespace JalneTro.AddIn.Shared.Word
{
    using NetOffice.WordApi;
using JalneTro.AddIn.Shared.Helper;

    /// <summary>
    /// Hosts the save, close, print and mail-merge hooks of one document. Cancel and saveAsUi are
    /// ref flags handed back to the host, so setting cancel to true stops the pending action.
    /// DocumentAfterSave can ask for a second save through requiresSecondSave, which runs through
    /// DocumentBeforeSecondSave and DocumentAfterSecondSave. SupportJalneTroSave is documented as
    /// true only for Word.
    /// </summary>
    public interface IDocumentWrapper
    {
        /// <summary>
        /// Only supports Word because Excel and Powerpoint do not need the save consultation.
        /// </summary>
        /// <returns></returns>
        bool SupportJalneTroSave();

        /// <summary>
        /// Gets the hotkey bindings.
        /// </summary>
        /// <value>The hotkey bindings.</value>
        HotkeyBindings HotkeyBindings { get; }

        /// <summary>
        /// Called when [document before print].
        /// </summary>
        /// <param name="cancel">if set to <c>true</c> [cancel].</param>
        void DocumentBeforePrint(ref bool cancel);

        /// <summary>
        /// Called when [document before close].
        /// </summary>
        /// <param name="cancel">if set to <c>true</c> [cancel].</param>
        void DocumentBeforeClose(ref bool cancel);

        /// <summary>
        /// Called when [document before save].
        /// </summary>
        /// <param name="saveAsUi">if set to <c>true</c> [save as UI].</param>
        /// <param name="cancel">if set to <c>true</c> [cancel].</param>
        void DocumentBeforeSave(ref bool saveAsUi, ref bool cancel);

        /// <summary>
        /// Called when [document before automatic save].
        /// </summary>
        /// <param name="saveAsUi">if set to <c>true</c> [save as UI].</param>
        /// <param name="cancel">if set to <c>true</c> [cancel].</param>
        void DocumentBeforeAutoSave(ref bool saveAsUi, ref bool cancel);

        /// <summary>
        /// Called when [document before second save].
        /// </summary>
        /// <param name="cancel">if set to <c>true</c> [cancel].</param>
        void DocumentBeforeSecondSave(ref bool cancel);

        /// <summary>
        /// Opens the document.
        /// </summary>
        void OpenDocument();

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        void Dispose();

        /// <summary>
        /// Marges the before merge event.
        /// </summary>
        /// <param name="startRecord">The start record.</param>
        /// <param name="endRecord">The end record.</param>
        /// <param name="cancel">if set to <c>true</c> [cancel].</param>
        void MailMergeBeforeMergeEvent(int startRecord, int endRecord, ref bool cancel);
        /// <summary>
        /// Marges the after merge event.s
        /// </summary>
        /// <param name="result">The result.</param>
        void MailMergeAfterMergeEvent(Document result);

        /// <summary>
        /// Called when [document after save].
        /// </summary>
        /// <param name="requiresSecondSave">if set to <c>true</c> [requires second save].</param>
        void DocumentAfterSave(ref bool requiresSecondSave);

        /// <summary>
        /// Called when [document after second save].
        /// </summary>
        void DocumentAfterSecondSave();
    }
}
