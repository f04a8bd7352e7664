using System;
using NetOffice.OutlookApi;

namespace JalneTro.AddIn.Outlook.Wrapper
{
    /// <summary>
    /// Abstract base explorer wrapper.
    /// </summary>
    internal abstract class ExplorerWrapper
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExplorerWrapper"/> class.
        /// </summary>
        /// <param name="explorer">Outlook explorer</param>
        protected ExplorerWrapper(Explorer explorer)
        {
            // A new id per wrapper lets the Closed handler find which wrapper closed.
            Id = System.Guid.NewGuid();

            Explorer = explorer;
            // Every handler attached here must be detached in ExplorerWrapper_Close so the COM
            // explorer does not keep this wrapper reachable.
            Explorer.CloseEvent += this.ExplorerWrapper_Close;
            Explorer.ActivateEvent += this.Activate;
            Explorer.BeforeFolderSwitchEvent += this.BevorFolderSwitch;
            Explorer.BeforeItemCopyEvent += this.BeforeItemCopy;
            Explorer.BeforeItemCutEvent += this.BeforeItemCut;
            Explorer.BeforeItemPasteEvent += this.BeforeItemPaste;
            Explorer.BeforeMaximizeEvent += this.BeforeMaximize;
            Explorer.BeforeMinimizeEvent += this.BeforeMinimize;
            Explorer.BeforeMoveEvent += this.BeforeMove;
            Explorer.BeforeSizeEvent += this.BeforeSize;
            Explorer.BeforeViewSwitchEvent += this.BeforeViewSwitch;
            Explorer.DeactivateEvent += this.Deactivate;
        }

        /// <summary>
        /// Occurs when the explorer is closed.
        /// </summary>
        public event InspectorWrapperClosedEventHandler Closed;

        /// <summary>
        /// Gets unique id.
        /// </summary>
        public Guid Id { get; private set; }

        /// <summary>
        /// Gets or sets the outlook explorer
        /// </summary>
        public Explorer Explorer { get; set; }

        /// <summary>
        /// NetOffice CloseEvent
        /// </summary>
        private void ExplorerWrapper_Close()
        {
            // Subclasses clean up first, while Explorer is still set.
            this.OnClose();

            Explorer.CloseEvent -= this.ExplorerWrapper_Close;
            Explorer.ActivateEvent -= this.Activate;
            Explorer.BeforeFolderSwitchEvent -= this.BevorFolderSwitch;
            Explorer.BeforeItemCopyEvent -= this.BeforeItemCopy;
            Explorer.BeforeItemCutEvent -= this.BeforeItemCut;
            Explorer.BeforeItemPasteEvent -= this.BeforeItemPaste;
            Explorer.BeforeMaximizeEvent -= this.BeforeMaximize;
            Explorer.BeforeMinimizeEvent -= this.BeforeMinimize;
            Explorer.BeforeMoveEvent -= this.BeforeMove;
            Explorer.BeforeSizeEvent -= this.BeforeSize;
            Explorer.BeforeViewSwitchEvent -= this.BeforeViewSwitch;
            Explorer.DeactivateEvent -= this.Deactivate;
            // Dropping the reference after the handlers are detached lets the COM object be
            // released.
            Explorer = null;

            // Forces collection and finalizers so released COM proxies are freed before Closed is
            // raised.
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();

            // Closed is raised last, with this wrapper's id, once the explorer is already
            // released.
            if (this.Closed != null)
            {
                this.Closed(this.Id);
            }
        }

        /// <summary>
        /// Invoked when an explorer is deactivated.
        /// </summary>
        protected virtual void Deactivate()
        {
        }

        /// <summary>
        /// Invoked before viewswitch.
        /// </summary>
        /// <param name="newview">New view</param>
        /// <param name="cancel">Cancel</param>
        protected virtual void BeforeViewSwitch(object newview, ref bool cancel)
        {
        }

        /// <summary>
        /// Invoked before location size change.
        /// </summary>
        /// <param name="cancel">Cancel</param>
        protected virtual void BeforeSize(ref bool cancel)
        {
        }

        /// <summary>
        /// Invoked before the window is moved.
        /// </summary>
        /// <param name="cancel">Cancel</param>
        protected virtual void BeforeMove(ref bool cancel)
        {
        }

        /// <summary>
        /// Invoked before window minimize.
        /// </summary>
        /// <param name="cancel">Cancel</param>
        protected virtual void BeforeMinimize(ref bool cancel)
        {
        }

        /// <summary>
        /// Invoked before window maximize.
        /// </summary>
        /// <param name="cancel">Cancel</param>
        protected virtual void BeforeMaximize(ref bool cancel)
        {
        }

        /// <summary>
        /// Invoked before paste instertion.
        /// </summary>
        /// <param name="clipboardcontent">Clipboard content</param>
        /// <param name="target">MAPI folder</param>
        /// <param name="cancel">Cancel</param>
        protected virtual void BeforeItemPaste(ref object clipboardcontent, MAPIFolder target, ref bool cancel)
        {
        }

        /// <summary>
        /// Invoked before an item is cut.
        /// </summary>
        /// <param name="cancel">Cancel</param>
        protected virtual void BeforeItemCut(ref bool cancel)
        {
        }

        /// <summary>
        /// Invoked before an item is copied.
        /// </summary>
        /// <param name="cancel">Cancel</param>
        protected virtual void BeforeItemCopy(ref bool cancel)
        {
        }

        /// <summary>
        /// Invoked before the folder is switched.
        /// </summary>
        /// <param name="newfolder">New folder</param>
        /// <param name="cancel">Cancel</param>
        protected virtual void BevorFolderSwitch(object newfolder, ref bool cancel)
        {
        }

        /// <summary>
        /// Invoked when the attachment selection change is invoked.
        /// </summary>
        protected virtual void AttachmentSelectionChange()
        {
        }

        /// <summary>
        /// Invoked when an explorer is closed.
        /// </summary>
        protected virtual void OnClose()
        {
        }

        /// <summary>
        /// Invoked when an explorer is activated.
        /// </summary>
        protected virtual void Activate()
        {
        }

        /// <summary>
        /// Method load correct Browser.
        /// </summary>
        /// <param name="explorer">outlook Browser</param>
        /// <returns>Explorer Wrapper</returns>
        public static ExplorerWrapper GetWrapperFor(Explorer explorer)
        {
            // Always returns an OutlookExplorer, whatever the explorer passed in.
            return new OutlookExplorer(explorer);
        }
    }
}
