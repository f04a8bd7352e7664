using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using NetOffice.WordApi;
using JalneTro.Core.Helper;

namespace JalneTro.AddIn.Shared.Word
{
    /// <summary>
    /// Keeps one document wrapper per open Word document and hands Word's document events to it.
    /// Documents are wrapped while the add-in is enabled; documents whose wrappers were dropped
    /// because the client host was not available stay unwrapped until the list is reset.
    /// </summary>
    public class WordViewProvider
    {
        private readonly Application wordApplication;
        private readonly AddInBase addIn;
        private readonly Func<Document, Window, IDocumentWrapper> wrapFunction;
        private readonly Func<bool> isEnabled;
        private readonly List<KeyValuePair<Document, IDocumentWrapper>> wrappers = new List<KeyValuePair<Document, IDocumentWrapper>>();
        private readonly List<Document> disabledDocuments = new List<Document>();
        private bool isSecondSave;

        public WordViewProvider(Application wordApplication, AddInBase addIn, Func<Document, Window, IDocumentWrapper> wrapFunction, Func<bool> isEnabled)
        {
            this.wordApplication = wordApplication;
            this.addIn = addIn;
            this.wrapFunction = wrapFunction;
            this.isEnabled = isEnabled;
        }

        public void Initialize()
        {
            wordApplication.DocumentOpenEvent += OnDocumentOpenOrNew;
            wordApplication.NewDocumentEvent += OnDocumentOpenOrNew;
            wordApplication.DocumentChangeEvent += ObserveDocuments;
            wordApplication.DocumentBeforeSaveEvent += OnDocumentBeforeSave;
            wordApplication.DocumentBeforeCloseEvent += OnDocumentBeforeClose;
            wordApplication.DocumentBeforePrintEvent += OnDocumentBeforePrint;
            wordApplication.MailMergeBeforeMergeEvent += OnMailMergeBeforeMerge;
            wordApplication.MailMergeAfterMergeEvent += OnMailMergeAfterMerge;
        }

        /// <summary>
        /// Wraps the open documents that have no wrapper yet and drops the wrappers of closed
        /// documents; when the add-in is disabled every wrapper is dropped.
        /// </summary>
        public void ObserveDocuments()
        {
            var openDocuments = isEnabled() ? wordApplication.Documents.ToList() : new List<Document>();

            foreach (var entry in wrappers.Where(w => !openDocuments.Any(d => ComObjectHelper.AreEqual(d, w.Key))).ToList())
            {
                wrappers.Remove(entry);
                entry.Value.Dispose();
            }

            foreach (var document in openDocuments)
            {
                if (FindWrapper(document) != null || disabledDocuments.Any(d => ComObjectHelper.AreEqual(d, document)))
                {
                    continue;
                }

                try
                {
                    wrappers.Add(new KeyValuePair<Document, IDocumentWrapper>(document, wrapFunction(document, document.ActiveWindow)));
                }
                catch (Exception ex)
                {
                    Trace.TraceError("Wrapping document '{0}' failed: {1}", document.FullName, ex);
                    disabledDocuments.Add(document);
                }
            }

            addIn.Invalidate();
        }

        /// <summary>
        /// Without the client host the documents can't be served: their wrappers are dropped and
        /// they are not wrapped again until <see cref="ResetDisabledWrappersList"/>.
        /// </summary>
        public void OnHostNotAvailable()
        {
            foreach (var entry in wrappers.ToList())
            {
                wrappers.Remove(entry);
                disabledDocuments.Add(entry.Key);
                entry.Value.Dispose();
            }

            addIn.Invalidate();
        }

        /// <summary>
        /// Lets the disabled documents be wrapped again; true when there were any.
        /// </summary>
        public bool ResetDisabledWrappersList()
        {
            var hadDisabled = disabledDocuments.Count > 0;
            disabledDocuments.Clear();
            return hadDisabled;
        }

        /// <summary>
        /// Puts the wrapper that took over a document in the place of the one it replaces.
        /// </summary>
        public void ReplaceWrapper(Document document, IDocumentWrapper wrapper)
        {
            var index = wrappers.FindIndex(w => ComObjectHelper.AreEqual(w.Key, document));
            if (index >= 0)
            {
                wrappers[index] = new KeyValuePair<Document, IDocumentWrapper>(document, wrapper);
            }
        }

        public void Dispose()
        {
            wordApplication.DocumentOpenEvent -= OnDocumentOpenOrNew;
            wordApplication.NewDocumentEvent -= OnDocumentOpenOrNew;
            wordApplication.DocumentChangeEvent -= ObserveDocuments;
            wordApplication.DocumentBeforeSaveEvent -= OnDocumentBeforeSave;
            wordApplication.DocumentBeforeCloseEvent -= OnDocumentBeforeClose;
            wordApplication.DocumentBeforePrintEvent -= OnDocumentBeforePrint;
            wordApplication.MailMergeBeforeMergeEvent -= OnMailMergeBeforeMerge;
            wordApplication.MailMergeAfterMergeEvent -= OnMailMergeAfterMerge;
        }

        private IDocumentWrapper FindWrapper(Document document)
        {
            return wrappers.FirstOrDefault(w => ComObjectHelper.AreEqual(w.Key, document)).Value;
        }

        private void OnDocumentOpenOrNew(Document document)
        {
            ObserveDocuments();
        }

        /// <summary>
        /// Word saves once this event has passed uncancelled; the wrapper's after-save steps run
        /// then, and a second save when the wrapper asks for one.
        /// </summary>
        private void OnDocumentBeforeSave(Document document, ref bool saveAsUi, ref bool cancel)
        {
            var wrapper = FindWrapper(document);
            if (wrapper == null || isSecondSave)
            {
                return;
            }

            wrapper.DocumentBeforeSave(ref saveAsUi, ref cancel);
            if (!cancel)
            {
                addIn.UiDispatcher.BeginInvoke(new Action(() => AfterSave(document, wrapper)));
            }
        }

        private void AfterSave(Document document, IDocumentWrapper wrapper)
        {
            var requiresSecondSave = false;
            wrapper.DocumentAfterSave(ref requiresSecondSave);
            if (!requiresSecondSave)
            {
                return;
            }

            var cancel = false;
            wrapper.DocumentBeforeSecondSave(ref cancel);
            if (cancel)
            {
                return;
            }

            isSecondSave = true;
            try
            {
                document.Save();
            }
            finally
            {
                isSecondSave = false;
            }

            wrapper.DocumentAfterSecondSave();
        }

        private void OnDocumentBeforeClose(Document document, ref bool cancel)
        {
            FindWrapper(document)?.DocumentBeforeClose(ref cancel);
        }

        private void OnDocumentBeforePrint(Document document, ref bool cancel)
        {
            FindWrapper(document)?.DocumentBeforePrint(ref cancel);
        }

        private void OnMailMergeBeforeMerge(Document document, int startRecord, int endRecord, ref bool cancel)
        {
            FindWrapper(document)?.MailMergeBeforeMergeEvent(startRecord, endRecord, ref cancel);
        }

        private void OnMailMergeAfterMerge(Document document, Document documentResult)
        {
            FindWrapper(document)?.MailMergeAfterMergeEvent(documentResult);
        }
    }
}
