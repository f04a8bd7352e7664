/*
 * Carries editor auto-completion data: a query holds the typed text and a cancellation token, and
 * whoever answers it appends candidate entries. Each entry pairs display content and a description
 * with the text to insert and an identifier.
 */
namespace JalneTro.CoreDocumentFunctions.Forms.Editor
{
    using System.Collections.Generic;
    using System.Threading;

    public class AutoCompletionEntry
    {
        public object Content
        {
            get;
            set;
        }

        public object Description
        {
            get;
            set;
        }

        public string TextToInsert
        {
            get;
            set;
        }

        public object Id
        {
            get;
            set;
        }
    }

    public class AutoCompletionQueryArgs
    {
        public AutoCompletionQueryArgs(string text, CancellationToken cancellationToken)
        {
            this.Text = text;
            this.CancellationToken = cancellationToken;
        }

        public string Text
        {
            get;
        }

        public CancellationToken CancellationToken
        {
            get;
        }

        public List<AutoCompletionEntry> AutoCompletionEntries
        {
            get;
            set;
        }

        /// <summary>
        /// The list is created on the first Add, so AutoCompletionEntries stays null when no entry
        /// was added and readers must handle that case.
        /// </summary>
        public void Add(AutoCompletionEntry entry)
        {
            this.AutoCompletionEntries = this.AutoCompletionEntries ?? new List<AutoCompletionEntry>();

            this.AutoCompletionEntries.Add(entry);
        }
    }
}
