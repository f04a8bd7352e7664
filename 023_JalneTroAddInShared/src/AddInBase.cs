/*
 * Hosts an Office add-in: it answers ribbon callbacks, manages custom task panes and handles the
 * add-in connection lifecycle. Subclasses supply the ribbon XML and startup, shutdown and
 * host-available hooks. Most ribbon callbacks go through GetRibbonInvoker. It maps the control's
 * window context, by COM pointer, to the invoker that a task pane registered, and that invoker
 * answers the call. Calls that no invoker handles fall back to DispatchUnhandledRibbonEvents.
 * Labels, tips and images are looked up by control ID plus a suffix, first in the add-in's
 * resources and then in shared ones. Initialize runs only after both the ribbon and the task pane
 * factory are available, whichever Office delivers second.
 */
using Microsoft.Win32;
using NetOffice;
using NetOffice.OfficeApi;
using JalneTro.AddIn.Shared.Helper;
using JalneTro.AddIn.Shared.RibbonFactory;
using JalneTro.Core;
using JalneTro.Core.Classes;
using JalneTro.Core.Diagnostics;
using JalneTro.Core.Diagnostics.Reporting;
using JalneTro.Core.Helper;
using JalneTro.Core.IPC;
using JalneTro.Core.Interfaces;
using JalneTro.Core.Settings;
using JalneTro.Shared.Helper;
using JalneTro.Shared.Help;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Drawing;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using System.Xml;
using NLog;
using NLog.Config;
using NLog.Targets;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxResult = System.Windows.MessageBoxResult;
using Path = System.IO.Path;

namespace JalneTro.AddIn.Shared
{
    /// <summary>
    /// Ribbon extensibility.
    /// </summary>
    [ComVisible(true)]
    public abstract class AddInBase : IRibbonExtensibility, ICustomTaskPaneConsumer, IDTExtensibility2
    {
        /// <summary>
        /// My suffixx <see langword="string"/> for label.
        /// </summary>
        private const string LabelSuffixx = "Label";
        /// <summary>
        /// My suffixx <see langword="string"/> for image.
        /// </summary>
        private const string ImageSuffixx = "Image";
        /// <summary>
        /// My suffixx <see langword="string"/> for screentip.
        /// </summary>
        private const string ScreentipSuffixx = "Screentip";
        /// <summary>
        /// My suffixx <see langword="string"/> for supertip.
        /// </summary>
        private const string SupertipSuffixx = "Supertip";

        /// <summary>
        /// The ribbon UI.
        /// </summary>
        private IRibbonUI ribbonUi;

        /// <summary>
        /// The visibility blacklist.
        /// </summary>
        private readonly HiddenRibbonElements _visibilityBlacklist;
        /// <summary>
        /// Resource lookup for default UI items
        /// </summary>
        private readonly ResourceByStringLookupBase _resourceLookup;
        /// <summary>
        /// Fallback resource lookup. GetLabel, GetScreentip, GetSupertip, GetSpecialLabel and
        /// GetImage consult it when the add-in's own lookup is null or has no entry for the key.
        /// </summary>
        private readonly ResourceByStringLookupBase _sharedResourceLookup = new ResourceByStringLookup();

        public static string RibbonPositionPlaceholder = "{{POSITION}}";
        
        /// <summary>
        /// Maps the COM pointer of a view to the invoker of the task pane shown in it. A later
        /// registration for the same pointer replaces the earlier one, so each view resolves to at
        /// most one invoker.
        /// </summary>
        private readonly Dictionary<IntPtr, IRibbonInvoker> taskPaneInvokers = new Dictionary<IntPtr, IRibbonInvoker>();
        /// <summary>
        /// Reverse index of taskPaneInvokers. It lists every view pointer an invoker was registered
        /// under, so unregistering one invoker can remove all of its entries.
        /// </summary>
        private readonly Dictionary<IRibbonInvoker, List<IntPtr>> taskPaneInvokersByInvoker = new Dictionary<IRibbonInvoker, List<IntPtr>>();
        /// <summary>
        /// Raises RegisterInvoker and UnregisterInvoker, which InitializeCTP handles to keep both
        /// invoker maps in step.
        /// </summary>
        private readonly CustomTaskPaneRegister taskPaneRegister = new CustomTaskPaneRegister();
        /// <summary>
        /// View models with registered task panes, kept without duplicates. RibbonLoad hands the
        /// ribbon UI to each of them when it arrives after their registration.
        /// </summary>
        private readonly List<IRibbonViewModel> viewModels = new List<IRibbonViewModel>();


        /// <summary>
        /// Two OnAction calls for the same control ID less than this many milliseconds apart count
        /// as one, and the second call is dropped.
        /// </summary>
        private const int DoubleClickTimout = 500; // 0.5 second
        /// <summary>
        /// Last accepted click time, in ticks, per control ID. It is locked while IsDoubleClick
        /// reads and updates it.
        /// </summary>
        private readonly Dictionary<string, long> clickedControls = new Dictionary<string, long>();

        /// <summary>
        /// Gateway for dealing with the registry
        /// </summary>
        private readonly IRegistryHelper _registryHelper = new RegistryHelper();

        /// <summary>
        /// Host application wrapper. While it is null, GetCustomUI and CTPFactoryAvailable pass the
        /// raw host object to OnApplicationAvailable first. OnDisconnection disposes it unless the
        /// host is Excel.
        /// </summary>
        protected NetOffice.COMObject OfficeApplication;

        /// <summary>
        /// Stores the add-in's resource lookup, which may be null, in which case only the shared
        /// lookup is used. It builds the hidden-element list from the given registry key name,
        /// which GetEnabled and GetVisible then check.
        /// </summary>
        protected AddInBase(ResourceByStringLookupBase resource, string hiddenRibbonElementsRegistryKey)
        {
            _resourceLookup = resource;
            // The list built here overrides invoker answers: any control ID it reports as not
            // visible is neither visible nor enabled.
            _visibilityBlacklist = new HiddenRibbonElements(hiddenRibbonElementsRegistryKey, null);
        }

        #region ### events and abstract methods ###

        /// <summary>
        /// Occures when OfficeApplication is available
        /// </summary>
        protected abstract void OnApplicationAvailable(object application);

        /// <summary>
        /// Retieves a ribbon definition
        /// </summary>
        /// <param name="ribbonId">The ID of the ribbon.</param>
        protected abstract string GetRibbonXml(string ribbonId);

        /// <summary>
        /// Occurs when addin intialization is complete.
        /// </summary>
        protected abstract void OnInitializationComplete();

        /// <summary>
        /// Notifies when the plugin disconnects.
        /// </summary>
        protected abstract void OnShuttingDown();

        /// <summary>
        /// The name of the add-in.
        /// </summary>
        public abstract string Name { get; }

        #endregion

        /// <summary>
        /// Aligns the thread culture with the stored language setting and syncs NetOffice to it.
        /// When the setting is 0, nothing on the thread changes. Instead the thread's current UI
        /// culture is saved as the setting, so an English UI with LCID 1033 stores 1033. Any other
        /// value is applied to both the thread's formatting culture and its UI culture.
        /// </summary>
        public static void SetThreadUILanguage()
        {
            try
            {
                int currentUiLanguageId = Core.Settings.JalneTroSettingsProvider<JalneTroSettings>.Settings.CurrentUiLanguageId;
                // CurrentUiLanguageId and Thread.CurrentThread.CurrentUICulture are not the same
                // because UI has always the system language and settings has JalneTro language
                if (currentUiLanguageId == 0)
                {
                    // Only records the system UI language. This run keeps the thread cultures
                    // unchanged, and later calls take the else branch.
                    Core.Settings.JalneTroSettingsProvider<JalneTroSettings>.Settings.CurrentUiLanguageId = Thread.CurrentThread.CurrentUICulture.LCID;
                }
                else
                {
                    // A stored LCID that CultureInfo cannot resolve throws here. The catch below
                    // then logs the error and leaves the thread culture as it was.
                    var culture = new CultureInfo(currentUiLanguageId);
                    Thread.CurrentThread.CurrentCulture = culture;
                    Thread.CurrentThread.CurrentUICulture = culture;
                }
                // NetOffice is given the formatting culture, not the UI culture, in both the
                // success and the failure path.
                NetOffice.Settings.ThreadCulture = Thread.CurrentThread.CurrentCulture;
            }
            catch (Exception ex)
            {
                Trace.TraceError("Could not retrieve language settings from settings provider. Exception: {0}", ex.ToMessageStack());
                NetOffice.Settings.ThreadCulture = Thread.CurrentThread.CurrentCulture;
            }            
        }

        /// <summary>
        /// Opens the JalneTro main window
        /// </summary>
        protected virtual void OpenJalneTroAction()
        {
            try
            {
                // Calls the subclass enable hook first, so the hosting form is enabled before the
                // main window is requested.
                SetEnabled(true);

                // Makes sure the client host is running before the proxy below tries to talk to
                // it.
                EnsureRunningClient();

                // The proxy is disposed right after the one call. Any failure, such as the host
                // not starting, is swallowed, so the ribbon action simply does nothing.
                using (var client = new JalneTroClientServiceProxy(new JalneTro.Core.Helper.EmptyJalneTroClientServiceCallback()))
                {
                    client.OpenMainWindow();
                }
            }
            catch { }
        }

        /// <summary>
        /// Starts the client host only when it is not already up. When it must start, the call
        /// returns only after StartAndWaitForRunningHost comes back, so callers can use the service
        /// right after.
        /// </summary>
        protected void EnsureRunningClient()
        {
            if (!ClientHostLauncher.IsHostUpAndRunning())
            {
                ClientHostLauncher.Continuous();
                ClientHostLauncher.StartAndWaitForRunningHost();
            }
        }

        /// <summary>
        /// customizable in subclass - the *TaskPane.View.SetEnabled mehtod references to visibility of parent form whereis hosting control is hidden
        /// </summary>
        /// <param name="flag"></param>
        protected internal virtual void SetEnabled(bool flag) { }

        #region ### ICustomTaskPaneConsumer ###

        /// <summary>
        /// Executes on CustomTaskPanes Factory.
        /// </summary>
        /// <param name="ctpFactoryInst">The CTP factory.</param>
        public void CTPFactoryAvailable(object ctpFactoryInst)
        {
            // Office can deliver the task pane factory before GetCustomUI. The host object from
            // OnConnection is then handed to the subclass here, so OfficeApplication can be used
            // to build the task pane collection.
            if (OfficeApplication == null)
            {
                OnApplicationAvailable(directOfficeApplication); //Initializes Ribbon control
            }

            // CustomTaskPanes is static, so one collection is shared by all instances of this
            // class in the process. RibbonLoad checks it to decide whether to initialize.
            CustomTaskPanes = new CustomTaskPaneCollection(OfficeApplication, ctpFactoryInst);
            InitializeCTP(CustomTaskPanes);
            // Runs Initialize only when the ribbon has already loaded. Otherwise RibbonLoad calls
            // it once the ribbon arrives.
            if (Ribbon != null) Initialize();
        }

        /// <summary>
        /// Initializes the custom task pane. Provides access on custom task pane for the reference panel. Needs to call method on active doucment for initializing references.
        /// </summary>
        /// <param name="customTaskPaneCollection">The custom task pane collection.</param>
        public void InitializeCTP(CustomTaskPaneCollection customTaskPaneCollection)
        {
            // Sets the rendering mode first, then wires the register's events to the two invoker
            // maps. Any failure is logged, and the maps then stay empty, so every ribbon callback
            // falls back to DispatchUnhandledRibbonEvents.
            try
            {
                WindowsEnvironment.EnforceConfiguredRenderingMode();

                taskPaneRegister.Initialize(customTaskPaneCollection);
                taskPaneRegister.RegisterInvoker += (sender, args) =>
                {
                    // The view's COM pointer is the key. GetRibbonInvoker later computes the same
                    // key from IRibbonControl.Context, which is how a ribbon click finds the right
                    // task pane.
                    IntPtr viewKey = GetViewContext(args.Invoker.View);
                    if (taskPaneInvokers.ContainsKey(viewKey))
                    {
                        // Replaces any older invoker for this view, so the most recent
                        // registration wins.
                        taskPaneInvokers.Remove(viewKey);
                    }
                    taskPaneInvokers.Add(viewKey, args.Invoker);

                    if (!taskPaneInvokersByInvoker.ContainsKey(args.Invoker))
                    {
                        taskPaneInvokersByInvoker.Add(args.Invoker, new List<IntPtr>());
                    }
                    // The reverse list can gain the same pointer more than once if an invoker
                    // registers twice for one view. The removal loop below tolerates that.
                    taskPaneInvokersByInvoker[args.Invoker].Add(viewKey);
                };
                taskPaneRegister.UnregisterInvoker += (sender, args) =>
                {
                    // Getting the view pointer can fail once the view is gone. The failure is
                    // ignored, and the loop below still removes the invoker's keys from the
                    // reverse list.
                    try
                    {
                        IntPtr ownKey = GetViewContext(args.Invoker.View);
                        IRibbonInvoker mapped;
                        // Removes the entry only if it still points to this invoker, so a newer
                        // invoker that replaced it for the same view keeps its mapping.
                        if (taskPaneInvokers.TryGetValue(ownKey, out mapped) && mapped == args.Invoker)
                        {
                            taskPaneInvokers.Remove(ownKey);
                        }
                    }
                    catch { }

                    // Removes every remaining key that still belongs to this invoker, then drops
                    // the invoker's reverse entry.
                    foreach (IntPtr key in taskPaneInvokersByInvoker[args.Invoker])
                    {
                        IRibbonInvoker current;
                        if (taskPaneInvokers.TryGetValue(key, out current) && current == args.Invoker)
                        {
                            taskPaneInvokers.Remove(key);
                        }
                    }
                    taskPaneInvokersByInvoker.Remove(args.Invoker);
                };

            }
            catch (Exception ex)
            {
                Trace.TraceError("Could not get view context. Exception: {0}", ex.ToMessageStack());
            }
        }

        /// <summary>
        /// Registers the custom task panes of the specified ribbon view model. 
        /// </summary>
        /// <param name="ribbonViewModel">The ribbon view model.</param>
        /// <param name="view">The view.</param>
        public void RegisterCustomTaskPanes(IRibbonViewModel ribbonViewModel, COMObject view)
        {
            // manage view models (automaticly registered on CT panes)
            if (!viewModels.Contains(ribbonViewModel))
            {
                // Each view model is added once, however often its panes are registered.
                viewModels.Add(ribbonViewModel);
            }
            if (this.ribbonUi != null)
            {
                // If the ribbon has loaded, the view model gets it now. If not, RibbonLoad
                // supplies it later from viewModels.
                ribbonViewModel.RibbonUi = this.ribbonUi;
            }

            // register for ribbon UI updates
            taskPaneRegister.RegisterCustomTaskPanes(ribbonViewModel, view);

        }

        /// <summary>
        /// Returns the key used for both invoker maps. Subclasses can override it when a host's
        /// view objects need a different identity.
        /// </summary>
        protected virtual IntPtr GetViewContext(object view)
        {
            return ComObjectHelper.GetComObjectPointer(view);
        }

        public void UnregisterCustomTaskPanes(IRibbonViewModel ribbonViewModel)
        {
            // Unregistering through the register raises UnregisterInvoker, which clears this
            // model's invokers from both maps before the model is dropped here.
            taskPaneRegister.UnregisterCustomTaskPanes(ribbonViewModel);

            // manage view models (automaticly registered on CT panes)
            if (viewModels.Contains(ribbonViewModel))
            {
                viewModels.Remove(ribbonViewModel);
            }

            // Forces Office to re-query every callback, so controls that depended on the removed
            // panes get their fallback values. It uses Ribbon, which is only set by RibbonLoad.
            Ribbon.Invalidate();
        }


        #endregion

        #region ### IRibbonExtensibility Members ###

        /// <summary>
        /// Load's the ribbon into context.
        /// </summary>
        /// <param name="ribbonUserInterface">The ribbon user interface.</param>
        public void RibbonLoad(IRibbonUI ribbonUserInterface)
        {
            // Both fields hold the same ribbon. InvalidateControl and Invalidate use the private
            // one and do nothing until it is set, while Initialize's readiness check reads the
            // public property.
            ribbonUi = Ribbon = ribbonUserInterface;
            // For Outlook startup addins the call to create CTPs can be made before or after the call to 
            // ribbon initialization, so dual initialization points enforced
            if (CustomTaskPanes != null) Initialize();
            // Hands the ribbon to view models that registered before it loaded.
            foreach (IRibbonViewModel vm in viewModels)
            {
                vm.RibbonUi = ribbonUserInterface;
            }
        }

        /// <summary>
        /// Gets the custom UI.
        /// </summary>
        /// <param name="ribbonId">The ribbon id.</param>
        /// <returns>The custom UI.</returns>
        public string GetCustomUI(string ribbonId)
        {
            // Office may ask for ribbon XML before the task pane factory arrives. Handing the host
            // to the subclass here lets GetRibbonXml rely on it.
            if (OfficeApplication == null)
            {
                OnApplicationAvailable(directOfficeApplication); //Initializes Ribbon control
            }

            Trace.TraceInformation("AddInBase:GetCustomUI requested with ribbonId: {0}", ribbonId);

            return GetRibbonXml(ribbonId);
        }

        /// <summary>
        ///     Checks if the position of the Jalnetro group in the ribbon has been changed and returns
        ///     the new position/reference. 
        /// 
        ///     Examples:
        ///     If the position within the "Contextual Tabs" has been changed to the last position the searched key value is "xmlMso"
        ///     If the position within the "Contextual Tabs" has been changed to the last position of the "Main Tabs" the searched key value is "xmlMso.Tabs"
        ///     If the position within the "Main Tabs" has been changed to the last position the searched key value is "xml.Tabs"
        /// </summary>
        /// <param name="overwrittenPosition">The overwritten Position in the ribbon.</param>
        /// <param name="searchedKey">The searched key value ("xml" for regular Ribbon or "xmlMso" for contextual Ribbon</param>
        /// <returns>True if the position has been changed, otherwise False.</returns>
        public bool HasOverwrittenRibbonPosition(out string overwrittenPosition, string searchedKey)
        {
            // Looks up the searched value in three places in fixed order: the current user's
            // policy key, then the current user's product key, then the machine's product key. The
            // first string value found wins. Values that are not strings count as missing. For
            // example, if only the current user's product key holds "xmlMso" = "xml.Tabs", the
            // method returns true with "xml.Tabs".
            string searchPosition = null;
            bool hasPositionBeenOverwritten = false;

            try
            {
                using (var policyKey = _registryHelper.OpenKey64BitOr32Bit(RegistryHive.CurrentUser, KnownRegistryKeys.PathToJalneTroGpoPoliciesKey, false))
                {
                    if (policyKey != null)
                    {
                        searchPosition = policyKey.GetValue(searchedKey) as string;

                        if (searchPosition != null)
                        {
                            hasPositionBeenOverwritten = true;
                        }
                    }
                }

                // Policy values take precedence, so the user key is read only when the policy key
                // gave nothing.
                if (searchPosition == null)
                {
                    using (var currentUserKey = _registryHelper.OpenKey64BitOr32Bit(RegistryHive.CurrentUser, KnownRegistryKeys.PathToJalneTroKey, false))
                    {
                        if (currentUserKey != null)
                        {
                            searchPosition = currentUserKey.GetValue(searchedKey) as string;

                            if (searchPosition != null)
                            {
                                hasPositionBeenOverwritten = true;
                            }
                        }
                    }
                }

                // The machine-wide key is the last fallback, used only when neither current-user
                // key had a string value.
                if (searchPosition == null)
                {
                    using (var localMachineKey = _registryHelper.OpenKey64BitOr32Bit(RegistryHive.LocalMachine, KnownRegistryKeys.PathToJalneTroKey, false))
                    {
                        if (localMachineKey != null)
                        {
                            searchPosition = localMachineKey.GetValue(searchedKey) as string;

                            if (searchPosition != null)
                            {
                                hasPositionBeenOverwritten = true;
                            }
                        }
                    }
                }
            }
            catch { searchPosition = null; }

            overwrittenPosition = searchPosition;
            Trace.TraceInformation($"HasOverwrittenRibbonPosition for '{searchedKey}' result: {hasPositionBeenOverwritten} with '{overwrittenPosition}'");
            return hasPositionBeenOverwritten;
        }

        /// <summary>
        /// Invalidates the specified ribbon control
        /// </summary>
        public void InvalidateControl(string controlId)
        {
            if (ribbonUi != null)
            {
                ribbonUi.InvalidateControl(controlId);
            }
        }

        /// <summary>
        /// Invalidates all ribbon controls
        /// </summary>
        public void Invalidate()
        {
            if (ribbonUi != null)
            {
                ribbonUi.Invalidate();
            }
        }

        #endregion

        #region ### Ribbon callbacks ###

        /// <summary>
        /// Forwards a ribbon action to the invoker of the control's view.
        /// </summary>
        protected void Invoke(IRibbonControl control, string method, ExpandoObject parameter = null)
        {
            // TryInvoke's nullable result is compared to true, so both a missing invoker and an
            // invoker that declines the call fall through to DispatchUnhandledRibbonEvents.
            try
            {
                object result;
                if (GetRibbonInvoker(control)?.TryInvoke(control.Id, method, control.Tag, parameter, out result) != true)
                {
                    DispatchUnhandledRibbonEvents(control.Id, method, control.Tag);
                }
            }
            catch (Exception ex)
            {
                // Action errors go through HandleException. That dumps and reports them, or
                // signals an unavailable host, instead of letting them escape to Office.
                HandleException(ex);
            }
        }

        /// <summary>
        /// Requests a value for a ribbon control from the invoker of the control's view.
        /// </summary>
        protected object InvokeGet(IRibbonControl control, string method, ExpandoObject parameter = null)
        {
            // Asks the invoker of the control's window for a value. When there is no window
            // context, the unhandled dispatcher is asked under the ID "<unkown>", which matches no
            // case and returns null.
            try
            {
                if (control.Context != null)
                {
                    object result = null;
                    if (GetRibbonInvoker(control)?.TryInvoke(control.Id, method, control.Tag, parameter, out result) ?? false)
                    {
                        return result;
                    }
                    // The invoker did not answer, so the known IDs get their built-in values. For
                    // example, "OpenJalneTro" with "GetVisible" returns true.
                    return DispatchUnhandledRibbonEvents(control.Id, method, control.Tag);
                }
                return DispatchUnhandledRibbonEvents("<unkown>", method, control.Tag);
            }
            catch (HostNotAvailableException ex)
            {
                // An unavailable host is handed to HandleException, which runs the
                // OnHostNotAvailable hook. Any other error is only traced. Both fall through to
                // the defaults below.
                HandleException(ex);
            }
            catch (Exception ex)
            {
                Trace.TraceError("InvokeGet {0}:{1}\n{2}", method, ex.ToMessageStack(), ex.ToFullStackTrace());
            }

            // After an error, visibility and enabled state default to false, so a failing control
            // is hidden or greyed out. Every other query gets null.
            if (method == "GetVisible" || method == "GetEnabled")
            {
                return false;
            }
            return null;
        }

        /// <summary>
        /// Handles ribbon events no invoker has handled.
        /// </summary>
        protected virtual object DispatchUnhandledRibbonEvents(string id, string method, string tag)
        {
            // Starts from false, so known IDs return false for methods other than OnAction,
            // GetVisible and GetEnabled. Unknown IDs return null instead.
            bool handled = false;
            object result = false;

            switch (id)
            {
                // The three open-main-window control IDs share one handler.
                case "OpenJalneTroHome":
                case "OpenJalneTro":
                case "OpenJalneTroMinimal":
                    if (method == "OnAction")
                    {
                        OpenJalneTroAction();
                    }
                    else if (method == "GetVisible" || method == "GetEnabled")
                    {
                        result = true;
                    }
                    handled = true;
                    break;
                // The three help control IDs share one handler, which opens help on action and
                // reports itself visible and enabled.
                case "Help":
                case "HelpHome":
                case "HelpMinimal":
                    if (method == "OnAction")
                    {
                        ShowHelp();
                    }
                    else if (method == "GetVisible" || method == "GetEnabled")
                    {
                        result = true;
                    }
                    handled = true;
                    break;
                default:
                    Trace.TraceWarning("Unhandled ribbon event {0} method {1}", id, method);
                    break;
            }

            // Only the default case leaves handled false. The null returned here makes callers use
            // their own defaults, for example true in GetPressed.
            if (!handled)
            {
                Trace.TraceWarning("Unhandled ribbon event {0} method {1}", id, method);
                return null;
            }
            return result;
        }

        protected void ShowHelp()
        {
            // Passes this add-in to HelpProvider. InitHelpProvider must have set the help base
            // address and turned help on before this is useful.
            HelpProvider.Execute(this);
        }

        /// <summary>
        /// Resolves the task pane invoker for the window the control belongs to. It returns null
        /// when the control has no context, the pointer cannot be read or no pane has registered
        /// for that window.
        /// </summary>
        protected virtual IRibbonInvoker GetRibbonInvoker(IRibbonControl control)
        {
            if (control.Context != null)
            {
                try
                {
                    IntPtr viewKey = GetViewContext(control.Context);
                    if (taskPaneInvokers.ContainsKey(viewKey))
                    {
                        return taskPaneInvokers[viewKey];
                    }
                }
                catch (Exception ex)
                {
                    Trace.TraceError("Could not get view context. Exception: {0}", ex.ToMessageStack());
                }
            }
            return null;
        }

        public void OnAction(IRibbonControl control)
        {
            // A click within DoubleClickTimout of the last accepted click on the same control is
            // dropped, so a double click runs the action once.
            if (IsDoubleClick(control))
            {
                return;
            }
            Invoke(control, "OnAction");
        }

        /// <summary>
        /// Only accepted clicks update the stored time. With clicks at 0, 300 and 600 ms, the click
        /// at 300 is dropped because 300 &lt; 500. The click at 600 is accepted because it is 600
        /// ms after the stored click at 0, and 600 becomes the new stored time.
        /// </summary>
        private bool IsDoubleClick(IRibbonControl control)
        {
            // Uses local wall-clock time. Changing the system clock shifts the measured gap.
            DateTime now = DateTime.Now;
            lock (clickedControls)
            {
                if (!clickedControls.ContainsKey(control.Id))
                {
                    clickedControls.Add(control.Id, now.Ticks);
                    return false;
                }

                var lastClick = new DateTime(clickedControls[control.Id]);
                if (now - lastClick < TimeSpan.FromMilliseconds(DoubleClickTimout))
                {
                    return true;
                }
                clickedControls[control.Id] = now.Ticks;
            }
            return false;
        }

        /// <summary>
        /// The dropdown callbacks pack Office's extra arguments into an ExpandoObject. The invoker
        /// reads them by the property names set here, Index and Id.
        /// </summary>
        public void DropDownOnAction(IRibbonControl control, string id, int selectedIndex)
        {
            dynamic parameter = new ExpandoObject();
            parameter.Index = selectedIndex;
            parameter.Id = id;
            Invoke(control, "DropDownOnAction", parameter);
        }

        /// <summary>
        /// The toggle state reaches the invoker as the Pressed property.
        /// </summary>
        public void PressedOnAction(IRibbonControl control, bool pressed)
        {
            dynamic parameter = new ExpandoObject();
            parameter.Pressed = pressed;
            Invoke(control, "PressedOnAction", parameter);
        }

        /// <summary>
        /// The checkbox state reaches the invoker as the IsChecked property.
        /// </summary>
        public void CheckedOnAction(IRibbonControl control, bool isChecked)
        {
            dynamic parameter = new ExpandoObject();
            parameter.IsChecked = isChecked;
            Invoke(control, "CheckedOnAction", parameter);
        }

        /// <summary>
        /// The gallery callback packs the selected item's ID and index into the parameter object.
        /// </summary>
        public void GalleryOnAction(IRibbonControl control, string id, int index)
        {
            dynamic parameter = new ExpandoObject();
            parameter.Id = id;
            parameter.Index = index;
            Invoke(control, "GalleryOnAction", parameter);
        }

        /// <summary>
        /// No answer counts as pressed, because a null result becomes true. An answer that is
        /// neither null nor a bool makes the cast throw.
        /// </summary>
        public bool GetPressed(IRibbonControl control)
        {
            object result = InvokeGet(control, "GetPressed");
            return result == null || (bool)result;
        }

        /// <summary>
        /// Hidden-element IDs are disabled without asking the invoker. Otherwise no answer counts
        /// as enabled.
        /// </summary>
        public bool GetEnabled(IRibbonControl control)
        {
            if (!_visibilityBlacklist.IsVisible(control.Id))
            {
                return false;
            }
            object result = InvokeGet(control, "GetEnabled");
            return result == null || (bool)result;
        }

        /// <summary>
        /// Hidden-element IDs are invisible first of all. A bool answer is returned as is.
        /// </summary>
        public bool GetVisible(IRibbonControl control)
        {
            if (!_visibilityBlacklist.IsVisible(control.Id))
            {
                return false;
            }
            object result = InvokeGet(control, "GetVisible");
            if (result is bool)
            {
                return (bool)result;
            }
            // When nothing answers, the control is visible only if it has a window context. A
            // window without a registered pane shows it, while a call without a context hides it.
            return control.Context != null && result == null;
        }

        /// <summary>
        /// Any answer that is not an int, null included, reports an empty list.
        /// </summary>
        public int GetItemCount(IRibbonControl control)
        {
            object result = InvokeGet(control, "GetItemCount");
            return result is int ? (int)result : 0;
        }

        /// <summary>
        /// The item index reaches the invoker as the Index property. A non-string answer gives
        /// null.
        /// </summary>
        public string GetItemID(IRibbonControl control, int index)
        {
            dynamic parameter = new ExpandoObject();
            parameter.Index = index;
            return InvokeGet(control, "GetItemID", parameter) as string;
        }

        public string GetSelectedItemID(IRibbonControl control)
        {
            return InvokeGet(control, "GetSelectedItemID") as string;
        }

        /// <summary>
        /// An item index that is missing or not an int becomes 0, so the first item is selected.
        /// </summary>
        public int GetSelectedItemIndex(IRibbonControl control)
        {
            object result = InvokeGet(control, "GetSelectedItemIndex");
            return result is int ? (int)result : 0;
        }

        public string GetItemLabel(IRibbonControl control, int index)
        {
            dynamic parameter = new ExpandoObject();
            parameter.Index = index;
            return InvokeGet(control, "GetItemLabel", parameter) as string;
        }

        public string GetItemSupertip(IRibbonControl control, int index)
        {
            dynamic parameter = new ExpandoObject();
            parameter.Index = index;
            return InvokeGet(control, "GetItemSupertip", parameter) as string;
        }

        /// <summary>
        /// Sends an empty parameter object, unlike GetSelectedItemIndex, which sends none.
        /// </summary>
        public int GetSelectedIndex(IRibbonControl control)
        {
            dynamic parameter = new ExpandoObject();
            // A missing or non-int answer, for example when nothing handles the event, gives 0.
            object result = InvokeGet(control, "GetSelectedIndex", parameter);
            return result is int ? (int)result : 0;
        }

        public string GetItemScreentip(IRibbonControl control, int index)
        {
            dynamic parameter = new ExpandoObject();
            parameter.Index = index;
            return InvokeGet(control, "GetItemScreentip", parameter) as string;
        }

        /// <summary>
        /// Asks the invoker for the picture at the given index. A missing answer or one that is not
        /// a picture gives null, and so does any error, which is traced.
        /// </summary>
        public stdole.IPictureDisp GetItemImage(IRibbonControl control, int index)
        {
            try
            {
                dynamic parameter = new ExpandoObject();
                parameter.Index = index;
                return InvokeGet(control, "GetItemImage", parameter) as stdole.IPictureDisp;
            }
            catch (Exception ex)
            {
                Trace.TraceError("GetItemIage:{0}\n{1}", ex.ToMessageStack(), ex.ToFullStackTrace());
                return null;
            }
        }

        /// <summary>
        /// Reuses the invoker's GetItemLabel method with no Index property, so the invoker decides
        /// what text a control without an index shows.
        /// </summary>
        public string GetText(IRibbonControl control)
        {
            return InvokeGet(control, "GetItemLabel") as string;
        }

        public string GetContent(IRibbonControl control)
        {
            return InvokeGet(control, "GetContent") as string;
        }

        /// <summary>
        /// Relies on GetLabel never returning null, since it falls back to "NOT FOUND".
        /// </summary>
        public string GetLabelUpper(IRibbonControl control)
        {
            return GetLabel(control).ToUpper();
        }

        /// <summary>
        /// Builds the resource key from the control ID and "Label", so "Help" looks up "HelpLabel".
        /// It tries the add-in's resources, then the shared ones. Lookup errors are ignored, and if
        /// neither source has the key the text is "NOT FOUND".
        /// </summary>
        public string GetLabel(IRibbonControl control)
        {
            string key = control.Id + LabelSuffixx;
            string label = null;
            // The culture comes from the pane's invoker. Controls without a registered pane pass
            // null to the lookups.
            CultureInfo culture = GetUILang(control);

            if (_resourceLookup != null)
            {
                try
                {
                    label = _resourceLookup.GetStringOrNull(key, culture);
                }
                catch { }
            }

            if (label == null && _sharedResourceLookup != null)
            {
                try
                {
                    label = _sharedResourceLookup.GetStringOrNull(key, culture);
                }
                catch { }
            }

            return label ?? "NOT FOUND";
        }

        /// <summary>
        /// Uses the UI culture of the pane that answers for the control's window, which can differ
        /// from the thread culture.
        /// </summary>
        private CultureInfo GetUILang(IRibbonControl control)
        {
            IRibbonInvoker invoker = GetRibbonInvoker(control);
            if (invoker != null)
            {
                return invoker.UICulture;
            }
            return null;
        }

        public string GetColorModeLabel(IRibbonControl control)
        {
            return InvokeGet(control, "GetColorModeLabel") as string;
        }

        /// <summary>
        /// Looks up ID plus "Screentip", first in the add-in's resources, then in the shared ones.
        /// Unlike GetLabel, it returns null when neither has the key, and lookup errors are not
        /// caught.
        /// </summary>
        public string GetScreentip(IRibbonControl control)
        {
            CultureInfo culture = GetUILang(control);
            string key = control.Id + ScreentipSuffixx;
            string screentip = (_resourceLookup ?? _sharedResourceLookup).GetStringOrNull(key, culture);
            if (screentip != null || _resourceLookup == null)
            {
                return screentip;
            }
            return _sharedResourceLookup.GetStringOrNull(key, culture);
        }

        /// <summary>
        /// Same lookup order as GetScreentip, with the "Supertip" suffix.
        /// </summary>
        public string GetSupertip(IRibbonControl control)
        {
            CultureInfo culture = GetUILang(control);
            string key = control.Id + SupertipSuffixx;
            string supertip = (_resourceLookup ?? _sharedResourceLookup).GetStringOrNull(key, culture);
            if (supertip != null || _resourceLookup == null)
            {
                return supertip;
            }
            return _sharedResourceLookup.GetStringOrNull(key, culture);
        }

        /// <summary>
        /// Builds the control's label followed by the selected item's label. For a control labelled
        /// "Style" with item 2 labelled "APA" the text is "Style APA", and index -1 gives just
        /// "Style".
        /// </summary>
        public string GetSpecialLabel(IRibbonControl control)
        {
            try
            {
                CultureInfo culture = GetUILang(control);
                dynamic parameter = new ExpandoObject();
                // The Internal flag tells the invoker that the request comes from this method
                // rather than from Office.
                parameter.Internal = true;
                // A missing answer counts as index 0. An answer that is not an int, for example
                // after the invoker reports the query as unhandled, gives an empty label.
                object selected = InvokeGet(control, "GetSelectedItemIndex", parameter) ?? 0;
                if (!(selected is int))
                {
                    return string.Empty;
                }

                int selectedIndex = (int)selected;
                string key = control.Id + LabelSuffixx;
                // The add-in lookup is tried first, then the shared one. A label missing from both
                // becomes an empty string in the concatenation below.
                string label = (_resourceLookup ?? _sharedResourceLookup).GetStringOrNull(key, culture);
                if (label == null && _resourceLookup != null)
                {
                    label = _sharedResourceLookup.GetStringOrNull(key, culture);
                }

                return label + (selectedIndex >= 0 ? " " + GetItemLabel(control, selectedIndex) : string.Empty);
            }
            catch (Exception ex)
            {
                Trace.TraceError("GetSpecialLabel: {0}\n{1}", ex.ToMessageStack(), ex.ToFullStackTrace());
                return string.Empty;
            }
        }

        /// <summary>
        /// Shows the image of the currently selected item. The index comes from the same Internal
        /// query as in GetSpecialLabel, and a missing answer counts as 0.
        /// </summary>
        public stdole.IPictureDisp GetSpecialImage(IRibbonControl control)
        {
            try
            {
                dynamic parameter = new ExpandoObject();
                parameter.Internal = true;
                var selected = InvokeGet(control, "GetSelectedItemIndex", parameter) ?? 0;
                if (!(selected is int))
                {
                    return null;
                }

                int selectedIndex = (int)selected;
                return GetItemImage(control, selectedIndex);
            }
            catch (Exception ex)
            {
                Trace.TraceError("GetSpecialImage:{0}\n{1}", ex.ToMessageStack(), ex.ToFullStackTrace());
                return null;
            }
        }

        /// <summary>
        /// Looks up ID plus "Image", first in the add-in's resources, then in the shared ones,
        /// ignoring lookup errors. The result is converted to the picture type Office expects.
        /// </summary>
        public stdole.IPictureDisp GetImage(IRibbonControl control)
        {
            string key = control.Id + ImageSuffixx;
            Image image = null;

            if (_resourceLookup != null)
            {
                try
                {
                    image = _resourceLookup.GetImageOrNull(key);
                }
                catch { }
            }

            if (image == null && _sharedResourceLookup != null)
            {
                try
                {
                    image = _sharedResourceLookup.GetImageOrNull(key);
                }
                catch { }
            }

            return ImageConverter.Convert(image);
        }

        /// <summary>
        /// Unlike GetImage, the picture comes from the invoker, not from resources.
        /// </summary>
        public stdole.IPictureDisp GetControlImage(IRibbonControl control)
        {
            return InvokeGet(control, "GetControlImage") as stdole.IPictureDisp;
        }

        #endregion

        #region ### IDTExtensibility2 Members ###

        /// <summary>
        /// The version of the host application.
        /// </summary>
        public static OfficeVersion OfficeVersion { get; protected set; }

        /// <summary>
        /// Holds the raw host object from OnConnection. Before that it holds a boxed false, and
        /// that value is what OnApplicationAvailable receives if it is called earlier.
        /// </summary>
        private object directOfficeApplication = false;

        /// <summary>
        /// Stores the host application and whether the add-in runs in OLE mode.
        /// </summary>
        /// <param name="application">The application.</param>
        /// <param name="connectMode">The connect mode.</param>
        /// <param name="addInInst">The add in inst.</param>
        /// <param name="custom">The custom.</param>
        public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst,
                                 ref Array custom)
        {
            // Saves the host for later. The real setup waits until both the ribbon and the task
            // pane factory have arrived.
            directOfficeApplication = application;
            // OLE mode is set only when the custom array has at least two entries and the second
            // is the int 2. A second entry of another type makes the cast throw.
            IsRunningInOleMode = custom.Length > 1 && (int)custom.GetValue(1) == 2;
        }

        /// <summary>
        /// Initialize
        /// </summary>
        private void Initialize()
        {
            // Sets up logging and help, records the UI dispatcher and host version, makes sure a
            // WPF application exists, and then calls the subclass hook. Any failure is dumped and
            // reported at once instead of being thrown back to Office.
            try
            {
                // Logging is set up first, so the trace calls below already reach NLog.
                TryInitNLog();
                InitHelpProvider();

                // Captures the dispatcher of the thread Office uses for the callback, which is the
                // thread that later UI work should use.
                this.UiDispatcher = Dispatcher.CurrentDispatcher;
                System.Diagnostics.Trace.TraceInformation("AddInBase:OnConnetion");
                using (new ForceEnUsCulture(true))
                {
                    // Reads the host's Version property by late binding, so this works for any
                    // host object. The forced en-US scope keeps the version string from being
                    // parsed with the host's local number format.
                    OfficeVersion = new OfficeVersion((string)directOfficeApplication.GetType().InvokeMember("Version",
                                    BindingFlags.GetProperty, null, directOfficeApplication, null));
                }

                // WPF allows only one Application per domain, so one is created only when none
                // exists.
                if (Application.Current == null)
                {
                    var app = new Application();
                    // Explicit shutdown keeps the application alive when its last window closes,
                    // which would otherwise end WPF in the host process.
                    app.ShutdownMode = ShutdownMode.OnExplicitShutdown;

                    if (Application.Current != null)
                    {
                        // Unhandled WPF dispatcher errors are routed to HandleException, which
                        // decides whether they are treated as handled.
                        Application.Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;
                    }

                }

                OnInitializationComplete();
            }
            catch (Exception ex)
            {
                // Tags the exception so the dump shows the step that failed.
                ex.Data.Add("Initialize", "Initialize");

                ExceptionDumper.DumpException(ex);

                ErrorReporter.ReportPendingErrors(ErrorReportingTime.Immediately);
            }
        }

        /// <summary>
        /// Chooses one of two help base addresses depending on whether the mail feature set is
        /// active. Each address ends in the two-letter code of the current neutral UI language.
        /// </summary>
        private void InitHelpProvider()
        {
            string processName = Process.GetCurrentProcess().ProcessName;
            Trace.TraceInformation("Setting help for app {0} and language {1}", processName, Core.Settings.JalneTroSettingsProvider<JalneTroSettings>.Settings.CurrentUiLanguageId);

            var language = Core.Settings.JalneTroSettingsProvider<JalneTroSettings>.Settings.GetCurrentNeutralUiLanguage();
            HelpProvider.HelpNamespace = FeaturesHelper.IsJalneTroMail()
                ? $"https://help.product.example/mail/{language.TwoLetterISOLanguageName}/"
                : $"https://help.product.example/suite/{language.TwoLetterISOLanguageName}/";
            HelpProvider.ShowHelp = true;
        }

        /// <summary>
        /// Called when [disconnection].
        /// </summary>
        /// <param name="removeMode">The remove mode.</param>
        /// <param name="custom">The custom.</param>
        public void OnDisconnection(ext_DisconnectMode removeMode, ref Array custom)
        {
            // Disposes the hotkey handler and the host wrapper, then stops the calling thread's
            // dispatcher. Errors are only traced, and the garbage collection in finally runs
            // either way.
            try
            {
                HotkeyHandler.Dispose();
                // Excel is killed by "MS Office Dcom Launch Service" when disposing here
                if (OfficeApplication != null && OfficeApplication.UnderlyingComponentName != "Microsoft Excel")
                {
                    // Disposing the NetOffice wrapper releases its COM references to the host.
                    OfficeApplication.Dispose();
                }
                // Stops the dispatcher of the thread running this callback, which ends its message
                // processing.
                Dispatcher.CurrentDispatcher.InvokeShutdown();
            }
            catch (Exception ex)
            {
                ex.Data.Add("IDTExtensibility2", "OnDisconnection");
                Trace.TraceInformation("OnDisconnection 7 {0}", ex.ToString());
            }
            finally
            {
                // Collecting, running the pending finalizers and then collecting again clears
                // objects that became unreachable only after their finalizers ran. This lets
                // released COM wrappers go before Office unloads the add-in.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
        }

        /// <summary>
        /// Called when [add ins update].
        /// </summary>
        /// <param name="custom">The custom.</param>
        public void OnAddInsUpdate(ref Array custom)
        {
        }

        /// <summary>
        /// Called when [startup complete].
        /// </summary>
        /// <param name="custom">The custom.</param>
        public void OnStartupComplete(ref Array custom)
        {
        }

        /// <summary>
        /// Called when [begin shutdown].
        /// </summary>
        /// <param name="custom">The custom.</param>
        public void OnBeginShutdown(ref Array custom)
        {
            // The only shutdown work done here is the subclass hook. The actual teardown happens
            // in OnDisconnection.
            OnShuttingDown();
        }

        #endregion

        /// <summary>
        /// Set by RibbonLoad. It is also the readiness signal CTPFactoryAvailable checks before
        /// calling Initialize.
        /// </summary>
        public IRibbonUI Ribbon { get; private set; }
        /// <summary>
        /// Static and shared across instances. A non-null value tells RibbonLoad the task pane
        /// factory has arrived.
        /// </summary>
        public static CustomTaskPaneCollection CustomTaskPanes { get; private set; }
        /// <summary>
        /// Set in Initialize to the dispatcher of the thread that ran it. It is null until then.
        /// </summary>
        public Dispatcher UiDispatcher { get; private set; }
        

        /// <summary>
        /// Adds the NLog trace listener once, checked by name, so every Trace call in this class is
        /// written to NLog. It then loads NLog.config from the assembly's folder unless NLog
        /// already has a configuration.
        /// </summary>
        private void TryInitNLog()
        {
            if (System.Diagnostics.Trace.Listeners["JalneTro.AddIn.trace"] == null)
            {
                var nLogTraceListener = new NLogTraceListener();
                nLogTraceListener.Name = "JalneTro.AddIn.trace";
                System.Diagnostics.Trace.Listeners.Add(nLogTraceListener);
            }

            if (LogManager.Configuration != null)
            {
                //already NLog config
                return;
            }

            // Kept as a bare file name until the path is built, so the catch below can tell
            // whether a full path was ever made.
            string location = "NLog.config";

            try
            {
                // CodeBase is a file URI. Its AbsolutePath keeps escapes such as %20 for spaces.
                Uri codeBaseUri = new Uri(Assembly.GetExecutingAssembly().CodeBase);
                location = Path.Combine(Path.GetDirectoryName(codeBaseUri.AbsolutePath), location);

                if (!File.Exists(location))
                {
                    // For a folder like "Program Files" the built path contains "Program%20Files".
                    // The file is not found under that path, so the unescaped form is used
                    // instead.
                    location = Uri.UnescapeDataString(location); //fallback for urls with escaped char sequences
                }

                using (var streamReader = new System.IO.StreamReader(location))
                {
                    var logging = new XmlLoggingConfiguration(XmlReader.Create(streamReader), null);
                    // Only file targets are changed, so that file names written with environment
                    // variables resolve to real paths.
                    foreach (var nLogTarget in logging.AllTargets.OfType<FileTarget>())
                    {
                        // Replace environment variables
                        if (nLogTarget.FileName != null)
                        {
                            // Strips the quotes and spaces that the layout's text form can carry
                            // around the file name.
                            var fn = nLogTarget.FileName.ToString().Trim('\'', ' ');
                            if (!string.IsNullOrEmpty(fn))
                            {
                                // For example "%TEMP%\app.log" becomes the full path of the temp
                                // folder followed by "\app.log".
                                fn = Environment.ExpandEnvironmentVariables(fn);
                                nLogTarget.FileName = fn;
                            }
                        }
                    }

                    // The configuration is set only after every file target is updated, so NLog
                    // never opens the unexpanded names.
                    LogManager.Configuration = logging;
                    streamReader.Close();
                }
            }
            catch (Exception ex)
            {
                // The full path is recorded in the dump, making it clear which config file was
                // missing or invalid.
                if (!Path.IsPathRooted(location))
                {
                    location = Path.Combine(Environment.CurrentDirectory, location);
                }

                ex.Data.Add("NLOG.config full path",
                    location);

                // Logging setup errors are dumped without being added to the error report, and the
                // add-in goes on without an NLog configuration.
                ExceptionDumper.DumpException(ex, includeInReport: false);
            }
        }

        #region Error Handling

        private void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // The returned flag becomes e.Handled. True stops WPF from treating the exception as
            // fatal.
            e.Handled = HandleException(e.Exception);
        }

        /// <summary>
        /// Returns whether the exception counts as handled. An unavailable host only runs
        /// OnHostNotAvailable and returns true. Any other exception is dumped and reported at once,
        /// and it stays handled unless OnUnhandledException returns true. Errors thrown by that
        /// hook are ignored.
        /// </summary>
        private bool HandleException(Exception ex)
        {
            if (ex is HostNotAvailableException)
            {
                OnHostNotAvailable();
            }
            else
            {
                ExceptionDumper.DumpException(ex);

                ErrorReporter.ReportPendingErrors(ErrorReportingTime.Immediately);

                try
                {
                    if (OnUnhandledException(ex))
                    {
                        // Returning false lets the subclass push the exception back to the caller,
                        // which the dispatcher then treats as unhandled.
                        return false;
                    }
                }
                catch { }
            }

            return true;
        }

        /// <summary>
        /// The default returns false, so every reported exception counts as handled.
        /// </summary>
        protected virtual bool OnUnhandledException(Exception ex)
        {
            return false;
        }

        /// <summary>
        /// The default does nothing. Subclasses can use it to react when the client host cannot be
        /// reached during a ribbon call.
        /// </summary>
        protected virtual void OnHostNotAvailable()
        {
        }

        #endregion

        /// <summary>
        /// Set once in OnConnection from the custom array passed in by the host.
        /// </summary>
        public bool IsRunningInOleMode { get; private set; }
    }
}
