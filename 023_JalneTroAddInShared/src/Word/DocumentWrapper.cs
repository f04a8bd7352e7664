/*
 * Serves as the base for per-document logic in the Word add-in. The constructor attaches protected
 * virtual handlers, all empty here, to the NetOffice document's events and to the application's
 * selection-change event, and derived classes override the ones they need. Content updates are
 * debounced through a DispatcherTimer, so a burst of edits ends in a single ContentControlsUpdated
 * call. The save, close, print and mail-merge hooks are public and are invoked by the caller
 * rather than subscribed here. Dispose calls Destruct, clears the hotkey bindings, detaches every
 * handler and drops the Document binding.
 */
using NetOffice.OfficeApi.Enums;
using NetOffice.WordApi;
using NetOffice.WordApi.Enums;
using JalneTro.AddIn.Shared.Helper;
using JalneTro.Shared.Document;
using System;
using System.Diagnostics;
using System.Windows.Threading;

namespace JalneTro.AddIn.Shared.Word
{
    public abstract class DocumentWrapper : AppConnector, IDocumentWrapper
	{
		/// <summary>
		/// Because it is created with the default constructor, the timer uses the dispatcher of the
		/// thread that constructs the wrapper, so Tick and ContentControlsUpdated run on that
		/// thread.
		/// </summary>
		private DispatcherTimer contentControlUpdateEventTimer = new DispatcherTimer();

		private NetOffice.WordApi.Application selectionChangeApplication;

		public abstract bool SupportJalneTroSave();

		public DocumentWrapper(Document document, Dispatcher uiThread)
        {
			document.BuildingBlockInsertEvent += BuildingBlockInsert;
			document.ContentControlAfterAddEvent += ContentControlAfterAdd;
			document.ContentControlBeforeContentUpdateEvent += ContentControlBeforeContentUpdateInternal;
			document.ContentControlBeforeDeleteEvent += ContentControlBeforeDelete;
			document.ContentControlBeforeStoreUpdateEvent += ContentControlBeforeStoreUpdate;
			document.ContentControlOnEnterEvent += ContentControlOnEnter;
			document.ContentControlOnExitEvent += ContentControlOnExit;
			document.CloseEvent += Close;
			document.NewEvent += New;
			document.OpenEvent += Open;
			document.SyncEvent += SyncDoc;
			document.XMLAfterInsertEvent += XMLAfterInsert;
			document.XMLBeforeDeleteEvent += XMLBeforeDelete;
			// This application-level handler is removed in Dispose through the same application
			// reference.
			selectionChangeApplication = document.Application;
			selectionChangeApplication.WindowSelectionChangeEvent += ApplicationOnWindowSelectionChange;

			contentControlUpdateEventTimer.Interval = TimeSpan.FromMilliseconds(250);
			contentControlUpdateEventTimer.Tick += ContentControlsAfterUpdateInternal;

			this.HotkeyBindings = new HotkeyBindings(uiThread, "OpusApp");
			// The binding created here is what IsJalneTroDocument queries and what Dispose uses to
			// reach the Word document again.
			this.Document = JalneTro.AddIn.Shared.Binding.Document.CreateDocument(document);
		}

		protected virtual void ApplicationOnWindowSelectionChange(Selection sel)
        {
        }

		protected virtual void XMLBeforeDelete(Range deletedrange, XMLNode oldxmlnode, bool inundoredo)
        {
        }

		protected virtual void XMLAfterInsert(XMLNode newxmlnode, bool inundoredo)
        {
        }

		protected virtual void SyncDoc(MsoSyncEventType synceventtype)
        {

        }

		protected virtual void Open()
        {

        }

		protected virtual void New()
        {

        }

		public virtual void Close()
        {

        }

		protected virtual void ContentControlOnExit(ContentControl contentcontrol, ref bool cancel)
        {

        }

		protected virtual void ContentControlOnEnter(ContentControl contentcontrol)
        {

        }

		/// <summary>
		/// Stopping first makes each burst of updates produce one call instead of a call every 250
		/// ms.
		/// </summary>
		protected virtual void ContentControlsAfterUpdateInternal(object sender, EventArgs eventArgs)
		{
			contentControlUpdateEventTimer.Stop();
			ContentControlsUpdated();
		}

		protected virtual void ContentControlsUpdated()
		{
		}

		protected virtual void ContentControlBeforeStoreUpdate(ContentControl contentcontrol, ref string content)
        {

        }

		protected virtual void ContentControlBeforeDelete(ContentControl oldcontentcontrol, bool inundoredo)
        {

        }

		/// <summary>
		/// The overridable hook runs before the timer is reset, and Stop then Start restarts the
		/// 250 ms wait, so updates at 0, 100 and 200 ms lead to a single tick at about 450 ms.
		/// </summary>
		private void ContentControlBeforeContentUpdateInternal(ContentControl contentcontrol, ref string content)
		{
			ContentControlBeforeContentUpdate(contentcontrol, ref content);
			contentControlUpdateEventTimer.Stop();
			contentControlUpdateEventTimer.Start();
		}

		protected virtual void ContentControlBeforeContentUpdate(ContentControl contentcontrol, ref string content)
        {

        }

		protected virtual void ContentControlAfterAdd(ContentControl newcontentcontrol, bool inundoredo)
        {

        }

		protected virtual void BuildingBlockInsert(Range range, string name, string category, string blocktype, string template)
        {

        }

		/// <summary>
		/// The merge hook runs only for JalneTro documents; others are passed through without it.
		/// </summary>
		public void MailMergeBeforeMergeEvent(int startRecord, int endRecord, ref bool cancel)
		{
			if (IsJalneTroDocument)
			{
				MailMergeBeforeMerge(startRecord, endRecord, ref cancel);
			}
		}

		protected virtual void MailMergeBeforeMerge(int startRecord, int endRecord, ref bool cancel)
		{

		}

		/// <summary>
		/// Unlike MailMergeBeforeMergeEvent, this hook runs for every document, whether or not
		/// IsJalneTroDocument holds.
		/// </summary>
		public void MailMergeAfterMergeEvent(Document result)
		{
			MailMergeAfterMerge(result);
		}

		protected virtual void MailMergeAfterMerge(Document result)
		{

		}

		public virtual void Destruct()
		{

		}

		public virtual void DocumentBeforeSave(ref bool saveAsUi, ref bool cancel)
		{

		}

        /// <summary>
        /// Overrides that do not call the base implementation drop this trace line.
        /// </summary>
        public virtual void DocumentAfterSave(ref bool requiresSecondSave)
        {
            Trace.TraceInformation("ADD IN SYNCHRONIZATION: Document after save");
        }

		public virtual void DocumentBeforeAutoSave(ref bool saveAsUi, ref bool cancel)
		{

		}

		public virtual void DocumentBeforeSecondSave(ref bool cancel)
		{
		}

        public virtual void DocumentAfterSecondSave()
        {
            Trace.TraceInformation("ADD IN SYNCHRONIZATION: Document after second save");
        }

		public virtual void DocumentBeforeClose(ref bool cancel)
		{

		}

		public virtual void DocumentBeforePrint(ref bool cancel)
		{

		}

		public virtual void JalneTroDocumentOpen(JalneTroDocumentModeEnum mode)
        {

        }

		public abstract void OpenDocument();

		public HotkeyBindings HotkeyBindings
		{
			get;
			private set;
		}

		public JalneTro.AddIn.Shared.Binding.Document Document
		{
			get;
			private set;
		}

		/// <summary>
		/// This is false whenever no binding exists, which includes every point after Dispose has
		/// set Document to null.
		/// </summary>
		public bool IsJalneTroDocument
		{
			get
			{
				return Document != null && Document.IsJalneTroDocument();
			}
		}

		/// <summary>
		/// Document must still be set here, because the document handlers are removed through
		/// Document.WordDocument; Destruct runs first, while all handlers and bindings are still
		/// attached.
		/// </summary>
		public void Dispose()
		{
			Destruct();

			HotkeyBindings.Clear();

			var cleanUpDocument = Document.WordDocument;
			cleanUpDocument.CloseEvent -= Close;
			cleanUpDocument.BuildingBlockInsertEvent -= BuildingBlockInsert;
			cleanUpDocument.ContentControlAfterAddEvent -= ContentControlAfterAdd;
			cleanUpDocument.ContentControlBeforeContentUpdateEvent -= ContentControlBeforeContentUpdateInternal;
			cleanUpDocument.ContentControlBeforeDeleteEvent -= ContentControlBeforeDelete;
			cleanUpDocument.ContentControlBeforeStoreUpdateEvent -= ContentControlBeforeStoreUpdate;
			cleanUpDocument.ContentControlOnEnterEvent -= ContentControlOnEnter;
			cleanUpDocument.ContentControlOnExitEvent -= ContentControlOnExit;
			cleanUpDocument.NewEvent -= New;
			cleanUpDocument.OpenEvent -= Open;
			cleanUpDocument.SyncEvent -= SyncDoc;
			cleanUpDocument.XMLAfterInsertEvent -= XMLAfterInsert;
			cleanUpDocument.XMLBeforeDeleteEvent -= XMLBeforeDelete;
			selectionChangeApplication.WindowSelectionChangeEvent -= ApplicationOnWindowSelectionChange;

			// After this, IsJalneTroDocument returns false and MailMergeBeforeMergeEvent skips
			// MailMergeBeforeMerge.
			Document = null;
		}
	}
}
