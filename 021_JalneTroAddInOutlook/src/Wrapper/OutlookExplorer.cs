/*
 * Wraps an Outlook explorer window so that a reply being written inline in the reading pane can be
 * treated as a mail item context, with Loaded, Activated, Deactivated and Close events and ribbon
 * callbacks that open the client's main window over IPC. On Office 2013 or later, the constructor
 * subscribes to the explorer's inline-response event and to a custom connection-point sink for the
 * inline-response-close event. InlineResponseCloseEventSink connects to the explorer's event
 * interface the first time a handler is added. Task panes are registered with the add-in singleton
 * on construction and unregistered in OnClose.
 */
using System;

using System.Runtime.InteropServices;
using NetOffice.OutlookApi;
using NetOffice.OutlookApi.Enums;
using JalneTro.AddIn.Outlook.Wrapper;
using NetOffice.OfficeApi;
using NetOffice;
using JalneTro.AddIn.Shared.RibbonFactory;
using RibbonFactoryActionArgs = JalneTro.AddIn.Shared.RibbonFactory.RibbonFactoryActionArgs;
using static JalneTro.AddIn.Shared.AddInBase;
using JalneTro.Core.IPC;
using JalneTro.Core.Helper;

namespace JalneTro.AddIn.Outlook.Wrapper
{
    internal class OutlookExplorer : ExplorerWrapper, IRibbonViewModel, IRegisterRibbonViewModel, IMailItemContext
    {
        ICustomTaskPane taskPane;
        public IRibbonUI RibbonUi { get; set; }

        /// <summary>
        /// Stays null below Office 2013, so no inline-response events are raised there.
        /// </summary>
        InlineResponseCloseEventSink eventSink;
        /// <summary>
        /// Set when an inline response opens and cleared when it closes, so each new inline
        /// response gets a fresh wrapper.
        /// </summary>
        MailItemWrapper mailItemWrapper;

        public OutlookExplorer(Explorer explorer)
            : base(explorer)
        {
            JalneTroOutlookAddIn.Singleton.RegisterCustomTaskPanes(this, explorer);

            // Inline responses exist only from Office 2013. On older versions Activated and
            // Deactivated are never raised either, because their subscriptions are inside this
            // branch.
            if (OfficeVersion.IsOffice2013OrHigher)
            {
                explorer.InlineResponseEvent += explorer_InlineResponseEvent;
                eventSink = new InlineResponseCloseEventSink(explorer);
                eventSink.InlineResponseCloseEvent += eventSink_InlineResponseCloseEvent;

                explorer.ActivateEvent += Explorer_ActivateEvent;
                explorer.DeactivateEvent += Explorer_DeactivateEvent;
            }
        }

        private void Explorer_DeactivateEvent()
        {
            if (Deactivated != null)
            {
                Deactivated(this, EventArgs.Empty);
            }
        }

        private void Explorer_ActivateEvent()
        {
            if (Activated != null)
            {
                Activated(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Listeners receive Close before the wrapper reference is dropped.
        /// </summary>
        private void eventSink_InlineResponseCloseEvent()
        {
            if (Close != null)
            {
                Close(this, EventArgs.Empty);
            }

            mailItemWrapper = null;
        }

        /// <summary>
        /// MailType is updated only when the item is a MailItem; otherwise it keeps its previous
        /// value. Loaded is raised before Activated, and then the add-in's mail tab is selected, so
        /// RibbonUi must already be assigned when this fires.
        /// </summary>
        private void explorer_InlineResponseEvent(COMObject Item)
        {
            var mailItem = Item as MailItem;
            if (mailItem != null)
            {
                MailType = KnownMailTypeEvaluater.FromMailItem(mailItem);
            }

            var mailItemWrapper = new MailItemWrapper(this);
            this.mailItemWrapper = mailItemWrapper;
            if (Loaded != null)
            {
                Loaded(this, EventArgs.Empty);
            }

            if (Activated != null)
            {
                Activated(this, EventArgs.Empty);
            }

            RibbonUi.ActivateTab("tabJalneTroMail");
        }

        /// <summary>
        /// Binds the "OpenJalneTro" control: OnAction opens the client window, and GetEnabled
        /// enables the button only while the client is installed. Invalidating the control makes
        /// the ribbon query GetEnabled again.
        /// </summary>
        public void RegisterCallback(JalneTro.AddIn.Shared.RibbonFactory.Invoker invoker)
        {
            invoker.Invoke().AddCallback("OpenJalneTro", "OnAction", OpenJalneTroAction);
            invoker.Invoke().AddCallback("OpenJalneTro", "GetEnabled",
                (RibbonFactoryActionArgs args) =>
                {
                    return ClientHostLauncher.IsJalneTroClientInstalled();
                }
                );

            JalneTroOutlookAddIn.Singleton.Ribbon.InvalidateControl("OpenJalneTro");
        }

        /// <summary>
        /// Opens a new proxy for each click, asks the client to show its main window, and closes
        /// the proxy. The trace lines mark each step, so a failure can be located in the log. The
        /// return value of null is the action's result.
        /// </summary>
        private object OpenJalneTroAction(RibbonFactoryActionArgs arg)
        {
            System.Diagnostics.Trace.TraceInformation("OpenJalneTroAction Start");

            using (var proxy = new JalneTroClientServiceProxy(new EmptyJalneTroClientServiceCallback()))
            {
                System.Diagnostics.Trace.TraceInformation("OpenJalneTroAction Proxy Open");
                proxy.OpenMainWindow();
                System.Diagnostics.Trace.TraceInformation("OpenJalneTroAction OpenMainWindow");
                proxy.Close();
                System.Diagnostics.Trace.TraceInformation("OpenJalneTroAction Proxy Close");
            }

            System.Diagnostics.Trace.TraceInformation("OpenJalneTroAction End");
            return null;
        }

        /// <summary>
        /// Detaches the inline-response handler and this window's task panes before the base close
        /// runs.
        /// </summary>
        protected override void OnClose()
        {
            Explorer.InlineResponseEvent -= explorer_InlineResponseEvent;
            JalneTroOutlookAddIn.Singleton.UnregisterCustomTaskPanes(this);
            base.OnClose();
        }

        /// <summary>
        /// Sets the thread's UI language as a side effect of the read and returns null as the
        /// culture.
        /// </summary>
        public System.Globalization.CultureInfo UICulture
        {
            get
            {
                SetThreadUILanguage();
                return null;
            }
        }

        public void RegisterTaskPanes(Register register)
        {
        }

        public MailItem MailItem { get { return (MailItem)Explorer.ActiveInlineResponse; } }
        public event EventHandler Loaded;
        public event EventHandler Activated;
        public event EventHandler Close;
        public event EventHandler Deactivated;

        public void ActivateView()
        {
            Explorer.Activate();
        }

        public void DisposeView()
        {
        }

        public COMObject View { get { return Explorer; } }

        public object WordEditor { get { return Explorer.ActiveInlineResponseWordEditor; } }

        public KnownMailTypes MailType { get; set; }
    }

    /// <summary>
    /// A COM-visible sink that receives the explorer's inline-response-close notification and
    /// exposes it as a .NET event.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    public class InlineResponseCloseEventSink : SinkHelper, ExplorerEvents_10
    {
        /// <summary>
        /// Interface ID passed to GetConnectionPoint to find the explorer's event connection point.
        /// </summary>
        public static readonly string Id = "0006300F-0000-0000-C000-000000000046";

        Explorer explorer = null;
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint connectionPoint = null;
        private string activeSinkId = null;

        public InlineResponseCloseEventSink(Explorer explorer):base(explorer)
        {
            this.explorer = explorer;
        }

        private event Explorer_InlineResponseCloseEventHandler _inlineResponseCloseEvent;

        public event Explorer_InlineResponseCloseEventHandler InlineResponseCloseEvent
        {
            // Connects to COM lazily, on the first subscription.
            add
            {
                InitializeEventSink();
                _inlineResponseCloseEvent += value;
            }
            remove
            {
                _inlineResponseCloseEvent -= value;
            }
        }

        private void InitializeEventSink()
        {
            // Both fields are null only before the first connection, so repeated subscriptions
            // bind the sink just once.
            if (null == connectionPoint && null == activeSinkId)
            {
                activeSinkId = GetConnectionPoint(explorer, ref connectionPoint, new string[] { Id });
                SetupEventBinding(connectionPoint);
            }
        }

        /// <summary>
        /// Member of ExplorerEvents_10 that is reached when the inline response closes. It forwards
        /// the notification to any subscribed handlers.
        /// </summary>
        public void InlineResponseClose()
        {
            if (null != _inlineResponseCloseEvent)
                _inlineResponseCloseEvent();
        }
    }
}
