/*
 * Keeps Outlook explorer and inspector windows wrapped while the add-in state is enabled, and
 * supplies ribbon XML and dynamic menu content. OnApplicationAvailable stores the host
 * application, and OnInitializationComplete then calls InitialWrap, which registers the state
 * listener, creates both dictionaries and runs Observe. Wrappers are keyed by the COM object
 * pointer of their window, so every lookup, add and remove depends on the same pointer. Ribbon
 * callbacks that the base class does not handle arrive through DispatchUnhandledRibbonEvents.
 * Template actions and the main-window button reach the client through a short-lived service
 * proxy.
 */
using NetOffice;
using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Enums;
using NetOffice.OutlookApi;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using JalneTro.AddIn.Outlook.Wrapper;
using System.Linq;
using Microsoft.Win32;
using System.Resources;
using JalneTro.AddIn.Outlook.RibbonFactory;
using JalneTro.AddIn.Shared.RibbonFactory;
using JalneTro.AddIn.Shared;
using JalneTro.Core.Diagnostics;
using JalneTro.Core.Helper;
using System.Threading;
using JalneTro.Core.Settings;
using JalneTro.Core.Settings.AddInStates;
using JalneTro.Shared.Enum;
using JalneTro.Shared.Helper;
using JalneTro.Core.IPC;
using JalneTro.Core;
using System.ServiceModel;
using JalneTro.Core.Interfaces;
using Application = NetOffice.OutlookApi.Application;

namespace JalneTro.AddIn.Outlook
{
	[Guid("96DEB48D-543D-4CA5-9428-1F9096380D8E")]
	[ComVisible(true)]
	[ProgId("JalneTro.AddIn.Outlook")]
	public class JalneTroOutlookAddIn : AddInBase
	{
		#region Attributes

		public Application OutlookApplication { get; private set; }

		private Inspectors inspectors;

		/// <summary>
		/// Entries leave these maps in two ways: when a wrapper reports that it closed, or when
		/// Observe finds that their pointer no longer belongs to an open window.
		/// </summary>
		private Dictionary<IntPtr, IMailWrapper> wrappedInspectors;
		private Dictionary<IntPtr, ExplorerWrapper> wrappedExplorers;
		#endregion

		#region Constructor

		public JalneTroOutlookAddIn()
			: base(new ResourceByStringLookup(), KnownRegistryKeys.AddinOutlookHiddenRibbonElements)
		{
			// Only one instance may exist per app domain. OnShuttingDown clears Singleton again,
			// and only does so when the Outlook feature is enabled.
			if (Singleton != null) throw new NotSupportedException("This is an application add-in and cannot be loaded more than once within one app domain!"); else Singleton = this;
		}

		#endregion

		#region Event / Wraps

		/// <summary>
		/// This runs through the listener that InitialWrap registers with UiDispatcher. It
		/// refreshes the general settings and the client launcher before Observe re-reads the
		/// add-in state.
		/// </summary>
		private void AddInStateChanged()
		{
			JalneTroSettingsProvider<JalneTroSettings>.Refresh();
			ClientHostLauncher.Continuous();
			Observe();
		}
		private void Observe()
		{
			// These are snapshots of the keys taken before any wrapping. Each window that is still
			// open is removed from the snapshot, so the remaining pointers are handed to the
			// unwrap methods. Example: if A and B are wrapped and only A is open, then B is
			// unwrapped. When the state is disabled, both loops are skipped, so every snapshot key
			// is unwrapped.
			var ins = new List<IntPtr>(wrappedInspectors.Keys);
			var exs = new List<IntPtr>(wrappedExplorers.Keys);

			JalneTroSettingsProvider<OutlookAddInState>.Refresh();
			if (JalneTroSettingsProvider<OutlookAddInState>.Settings.Enabled)
			{
				foreach (Explorer item in OutlookApplication.Explorers)
				{
					WrapExplorer(item);
					exs.Remove(item.GetComObjectPointer());
				}
				// WrapInspector returns early for an inspector that is already in the dictionary,
				// so inspectors seen both here and through the event are wrapped only once.
				inspectors = (Inspectors)OutlookApplication.Inspectors;
				inspectors.NewInspectorEvent += WrapInspector;
				foreach (Inspector item in inspectors)
				{
					WrapInspector(item);
					ins.Remove(item.GetComObjectPointer());
				}
			}

			foreach (IntPtr e in exs)
			{
				UnwrapExplorer(e);
			}
			foreach (IntPtr i in ins)
			{
				UnwrapInspector(i);
			}
		}

		private void UnwrapInspector(IntPtr inspectorPointer)
		{
			// The wrapper is disposed before its entry is removed. The indexer requires the key to
			// still be present.
			wrappedInspectors[inspectorPointer].Dispose();
			wrappedInspectors.Remove(inspectorPointer);
		}

		private void UnwrapExplorer(IntPtr explorerPointer)
		{
		}

		#endregion

		#region Ribbon Handling

		/// <summary>
		/// The exact menu id answers enabled, content and visible itself, and passes any other
		/// method to the base. Template buttons use the same id prefix plus an index and carry
		/// their Guid in the tag. Example: OnAction with id JalneTroMailTemplates_3 and a parsable
		/// Guid tag opens that template. A tag that does not parse falls through to the base.
		/// </summary>
		protected override object DispatchUnhandledRibbonEvents(string id, string method, string tag)
		{
			if (id == "JalneTroMailTemplates")
			{
				switch (method)
				{
					case "GetEnabled":
						return true;
					case "GetContent":
						return this.GetJalneTroMailTemplatesContent();
					case "GetVisible":
						return true;
				}

				return base.DispatchUnhandledRibbonEvents(id, method, tag);
			}

			if (method == "OnAction" && id.StartsWith("JalneTroMailTemplates") && Guid.TryParse(tag, out Guid itemId))
			{
				OpenTemplate(itemId);
				return null;
			}

			return base.DispatchUnhandledRibbonEvents(id, method, tag);
		}

		/// <summary>
		/// The service call runs on its own thread, so the ribbon callback returns at once. The
		/// current process's main window handle is passed along, and failures are only traced.
		/// </summary>
		private void OpenTemplate(Guid templateToStart)
		{
			Thread thread = new Thread(() =>
			{
				try
				{
					using (JalneTroClientServiceProxy osp = new JalneTroClientServiceProxy(new JalneTro.Core.Helper.EmptyJalneTroClientServiceCallback()))
					{
						osp.Service.OpenMailTemplate(templateToStart, Process.GetCurrentProcess().MainWindowHandle);
					}
				}
				catch (Exception exc)
				{
					Trace.TraceError("JalneTroOutlookAddIn: OpenTemplate failed: {0}", exc.ToString());
				}
			});

			// The thread uses the STA apartment and is a background thread, so it does not keep
			// the process alive on exit.
			thread.SetApartmentState(ApartmentState.STA);
			thread.IsBackground = true;
			thread.Start();

		}

		/// <summary>
		/// Builds the dynamic menu XML: a template section, then the JalneTro section with open and
		/// help buttons.
		/// </summary>
		private object GetJalneTroMailTemplatesContent()
		{
			StringBuilder builder = new StringBuilder(@"<menu xmlns=""http://schemas.microsoft.com/office/2006/01/customui"">");
			// This flag turns false only when the service call throws host-not-available or
			// endpoint-not-found. In that case a disabled placeholder button replaces the list,
			// and OpenJalneTro gets a fixed start label instead of the getLabel callback. Any
			// other exception propagates to the caller.
			bool clientRunning = true;

			builder.Append("<menuSeparator id=\"mailtemplates\" title=\"" + JalneTro.AddIn.Outlook.RibbonFactory.Resource.JalneTroMailTemplatesLabel + "\"/>");

			try
			{
				IEnumerable<(Guid id, string database, bool isFavorite)> templates;
				using (var proxy = new JalneTroClientServiceProxy(new JalneTro.Core.Helper.EmptyJalneTroClientServiceCallback(), false))
				{
					templates = proxy.Service.GetCurrentEMailTemplates();
				}

				int i = 0;
				foreach (var tuple in templates)
				{
					var templateId = tuple.id;
					var database = tuple.database;
					// Favorites get a star image, and all other templates get the new-mail image.
					var favorite = tuple.isFavorite ? "StarRatedFull" : "NewMailMessage";

					// Ids are numbered by position because ribbon ids must be unique; the Guid
					// goes in the tag for OnAction. The database string is XML escaped before it
					// is inserted into the label attribute.
					builder.Append(string.Format("<button id=\"JalneTroMailTemplates_{0}\" label=\"{1}\" onAction=\"OnAction\" imageMso=\"{2}\" tag=\"{3}\" />",
						i++,
						System.Security.SecurityElement.Escape(database),
						favorite,
						templateId
						));
				}

			}
			catch (Exception e) when (e is HostNotAvailableException || e is EndpointNotFoundException)
			{
				builder.Append("<button enabled=\"false\" id=\"StartJalneTro\" label=\"" + JalneTro.AddIn.Outlook.RibbonFactory.Resource.JalneTroMailTemplatesJalneTroIsBeingStarted + "\" imageMso=\"GroupOutliningClose\" />");
				clientRunning = false;
			}

			builder.Append("<menuSeparator id=\"oo\" title=\"JalneTro\"/>");

			if (clientRunning)
			{
				builder.Append("<button id=\"OpenJalneTro\" getImage=\"GetImage\" getLabel=\"GetLabel\" onAction=\"OnAction\"/>");
			}
			else
			{
				builder.Append("<button id=\"OpenJalneTro\" getImage=\"GetImage\" label=\"" + JalneTro.AddIn.Outlook.RibbonFactory.Resource.JalneTroMailTemplatesJalneTroStart + "\" onAction=\"OnAction\"/>");
			}

			builder.Append("<button id=\"HelpHome\" getImage=\"GetImage\" getLabel=\"GetLabel\" onAction=\"OnAction\"/>");
			builder.Append("</menu>");

			return builder.ToString();
		}

		#endregion

		#region Com Register / Unregister

		[ComRegisterFunction]
		public static void RegisterFunction(Type type)
		{
		}

		[ComUnregisterFunction]
		public static void UnregisterFunction(Type type)
		{
		}

		#endregion

		#region NewExplorerEvent

		/// <summary>
		/// The handler detaches itself from NewExplorerEvent on its first call, and any failure is
		/// only traced.
		/// </summary>
		void explorers_NewExplorerEvent(_Explorer explorer)
		{
			try
			{
				Explorers exps = (Explorers)OutlookApplication.Explorers;
				if (null == exps) return;
				exps.NewExplorerEvent -= explorers_NewExplorerEvent;
			}
			catch (Exception exc)
			{
				Trace.TraceError("Outlook 2007 error on new explorer: {0}", exc.ToString());
			}
		}

		#endregion

		#region Ribbon Ids & Callbacks

		#region Mail

		public void OpenJalneTroMailButton_ClickEvent(CommandBarButton ctrl, ref bool cancelDefault)
		{
			OpenJalneTroMailAction(null);
		}

		public void HelpJalneTroButton_ClickEvent(CommandBarButton ctrl, ref bool cancelDefault)
		{
			ShowHelp();
		}


		/// <summary>
		/// The button is enabled only when the client is reported as installed.
		/// </summary>
		public object OpenJalneTroMailEnabled(RibbonFactoryActionArgs arg)
		{
			return ClientHostLauncher.IsJalneTroClientInstalled();
		}

		/// <summary>
		/// The proxy is disposed right after it asks the client to open its main window. The method
		/// returns null because the callback produces no value.
		/// </summary>
		public object OpenJalneTroMailAction(RibbonFactoryActionArgs arg)
		{
			using (JalneTroClientServiceProxy osp = new JalneTroClientServiceProxy(new JalneTro.Core.Helper.EmptyJalneTroClientServiceCallback()))
			{
				osp.OpenMainWindow();
			}

			return null;
		}

		#endregion

		#endregion

		#region Helper

		/// <summary>
		/// The dictionaries must exist before Observe reads their keys.
		/// </summary>
		private void InitialWrap()
		{
			Trace.TraceInformation("JalneTroOutlookAddIn: Initial wraps");

			AddInHelper.ListenForAddInStateChanged(AddInStateChanged, UiDispatcher);

			wrappedInspectors = new Dictionary<IntPtr, IMailWrapper>();
			wrappedExplorers = new Dictionary<IntPtr, ExplorerWrapper>();

			Observe();
		}

		/// <summary>
		/// The method does nothing while the add-in state is disabled. The lock on the dictionary
		/// serializes this check-and-add with the close handler's removal.
		/// </summary>
		private void WrapInspector(_Inspector insp)
		{
			if (!JalneTroSettingsProvider<OutlookAddInState>.Settings.Enabled) return;

			Trace.TraceInformation("JalneTroOutlookAddIn: WrapInspector called for {0}", insp == null ? IntPtr.Zero : insp.GetComObjectPointer());

			Inspector inspector = (Inspector)insp;

			lock (wrappedInspectors)
			{
				if (GetInspectorWrapper(inspector) != null)
				{
					Trace.TraceInformation("JalneTroOutlookAddIn: WrapInspector, wrapper already created for {0}", insp == null ? IntPtr.Zero : insp.GetComObjectPointer());
					return;
				}

				IMailWrapper wrapper = InspectorWrapper.GetWrapperFor(inspector);

				if (wrapper != null)
				{
					Trace.TraceInformation("JalneTroOutlookAddIn: WrapInspector, new wrapper created for {0}", insp == null ? IntPtr.Zero : insp.GetComObjectPointer());

					// On close, the entry is removed under the same lock and the inspector is
					// disposed. The collect, wait-for-finalizers, collect sequence runs pending
					// finalizers and then reclaims what they released.
					wrapper.Context.Close += (sender, e) =>
					{
						lock (wrappedInspectors)
						{
							Trace.TraceInformation("JalneTroOutlookAddIn: WrapInspector, wrapper released for {0}", insp == null ? IntPtr.Zero : insp.GetComObjectPointer());
							wrappedInspectors.Remove(inspector.GetComObjectPointer());
						}

						inspector.Dispose();
						GC.Collect();
						GC.WaitForPendingFinalizers();
						GC.Collect();
					};

					wrappedInspectors.Add(wrapper.Context.View.GetComObjectPointer(), wrapper);
				}
				else
				{
					Trace.TraceWarning("JalneTroOutlookAddIn: WrapInspector, failed to create wrapper for {0}", insp == null ? IntPtr.Zero : insp.GetComObjectPointer());
				}
			}
		}

		/// <summary>
		/// The flag is saved before the base call, so later Refresh calls read the new value.
		/// </summary>
		protected override void SetEnabled(bool flag)
		{
			JalneTroSettingsProvider<OutlookAddInState>.Settings.Enabled = flag;
			JalneTroSettingsProvider<OutlookAddInState>.SaveSettings();
			base.SetEnabled(flag);
		}

		/// <summary>
		/// Because the saved state is now false, Observe skips rewrapping and passes every tracked
		/// pointer to the unwrap methods.
		/// </summary>
		protected override void OnHostNotAvailable()
		{
			SetEnabled(false);
			Observe();
			base.OnHostNotAvailable();
		}

		private void WrapExplorer(Explorer explorer)
		{
			if (!JalneTroSettingsProvider<OutlookAddInState>.Settings.Enabled) return;

			Trace.TraceInformation("JalneTroOutlookAddIn: WrapExplorer called for {0}", explorer == null ? IntPtr.Zero : explorer.GetComObjectPointer());

			lock (wrappedExplorers)
			{
				if (GetExplorerWrapper(explorer) != null)
				{
					Trace.TraceInformation("JalneTroOutlookAddIn: WrapExplorer, wrapper already created for {0}", explorer == null ? IntPtr.Zero : explorer.GetComObjectPointer());
					return;
				}

				ExplorerWrapper wrapper = ExplorerWrapper.GetWrapperFor(explorer);

				if (wrapper != null)
				{
					Trace.TraceInformation("JalneTroOutlookAddIn: WrapExplorer, new wrapper created for {0}", explorer == null ? IntPtr.Zero : explorer.GetComObjectPointer());

					// Closing removes the entry under the same lock that guards adding it.
					wrapper.Closed += delegate (Guid id)
					{
						lock (wrappedExplorers)
						{
							Trace.TraceInformation("JalneTroOutlookAddIn: WrapExplorer, wrapper released for {0}", explorer == null ? IntPtr.Zero : explorer.GetComObjectPointer());
							wrappedExplorers.Remove(explorer.GetComObjectPointer());
						}
					};

					wrappedExplorers.Add(explorer.GetComObjectPointer(), wrapper);
				}
				else
				{
					Trace.TraceWarning("JalneTroOutlookAddIn: WrapExplorer, failed to create wrapper for {0}", explorer == null ? IntPtr.Zero : explorer.GetComObjectPointer());
				}
			}
		}

		/// <summary>
		/// The method returns null when the feature is off, no application is set, or the ribbon id
		/// is unknown. Versions 14 and 15 each get their own resource, and 16 or any other value
		/// gets the 2016 one. For compose, the placeholder becomes insertBeforeQ with the registry
		/// override value when that value is not blank, nothing when the override is blank, and
		/// TabNewMailMessage when there is no override.
		/// </summary>
		protected override string GetRibbonXml(string ribbonId)
		{
			if (FeaturesHelper.IsEnabled(Feature.Outlook) && OutlookApplication != null)
			{
				switch (ribbonId)
				{
					case "Microsoft.Outlook.Explorer":
						switch (JalneTro.Core.Helper.OfficeVersionHelper.Version(OutlookApplication.Version))
						{
							case 14:
								return JalneTro.AddIn.Outlook.RibbonFactory.Resource.OutlookExplorerRibbon2010;
							case 15:
								return JalneTro.AddIn.Outlook.RibbonFactory.Resource.OutlookExplorerRibbon2013;
							case 16:
							default:
								return JalneTro.AddIn.Outlook.RibbonFactory.Resource.OutlookExplorerRibbon2016;
						}
					case "Microsoft.Outlook.Mail.Compose":
						{
							string baseRibbon;

							switch (JalneTro.Core.Helper.OfficeVersionHelper.Version(OutlookApplication.Version))
							{
								case 14:
									baseRibbon = JalneTro.AddIn.Outlook.RibbonFactory.Resource.OutlookMailRibbon2010;
									break;
								case 15:
									baseRibbon = JalneTro.AddIn.Outlook.RibbonFactory.Resource.OutlookMailRibbon2013;
									break;
								case 16:
								default:
									baseRibbon = JalneTro.AddIn.Outlook.RibbonFactory.Resource.OutlookMailRibbon2016;
									break;
							}

							string overwrittenPositionBuildingBlock;

							if (HasOverwrittenRibbonPosition(out overwrittenPositionBuildingBlock, KnownRegistryKeys.AddinOutlookRibbonPosition))
							{
								Trace.TraceInformation("RibbonPosition is overwritten with: " + overwrittenPositionBuildingBlock);

								if (string.IsNullOrWhiteSpace(overwrittenPositionBuildingBlock))
								{
									return baseRibbon.Replace(RibbonPositionPlaceholder, "");
								}

								return baseRibbon.Replace(RibbonPositionPlaceholder, "insertBeforeQ=\"" + overwrittenPositionBuildingBlock + "\"");
							}
							else
							{
								Trace.TraceInformation("RibbonPosition is not overwritten");
								return baseRibbon.Replace(RibbonPositionPlaceholder, "insertBeforeQ=\"TabNewMailMessage\"");
							}
						}
				}
			}

			return null;
		}

		#endregion

		#region Internal

		/// <summary>
		/// The method returns null for an unwrapped inspector, and identity is the COM pointer. The
		/// lock is taken by the callers, not here.
		/// </summary>
		internal IMailWrapper GetInspectorWrapper(Inspector inspector)
		{
			var ptr = inspector.GetComObjectPointer();
			if (!wrappedInspectors.ContainsKey(ptr))
				return null;
			else
				return wrappedInspectors[ptr];
		}

		internal ExplorerWrapper GetExplorerWrapper(Explorer explorer)
		{
			var ptr = explorer.GetComObjectPointer();
			if (!wrappedExplorers.ContainsKey(ptr))
				return null;
			else
				return wrappedExplorers[ptr];
		}
		#endregion

		#region AddInBase Implementation

		public static JalneTroOutlookAddIn Singleton { get; private set; }

		protected override void OnApplicationAvailable(object application)
		{
			// The raw host object is wrapped once and also exposed to the base class as
			// OfficeApplication.
			OutlookApplication = new Application(null, application);
			OfficeApplication = OutlookApplication;
		}

		/// <summary>
		/// Wrapping starts only when the Outlook feature is enabled and the add-in is not loaded in
		/// OLE mode.
		/// </summary>
		protected override void OnInitializationComplete()
		{
			if (!FeaturesHelper.IsEnabled(Feature.Outlook)) return;
			if (!IsRunningInOleMode)
			{
				SetThreadUILanguage();
				OOInformation.SetAdditionalInfo("Office Version/App", "Outlook" + OutlookApplication.Version);

				InitialWrap();
			}
			else
			{
				Trace.TraceInformation("Loaded in OLE/preview mode?");
			}
		}

		protected override void OnShuttingDown()
		{
			if (!FeaturesHelper.IsEnabled(Feature.Outlook)) return;

			Singleton = null;
		}

		public override string Name
		{
			get { return "JalneTro Outlook AddIn"; }
		}

		#endregion
	}
}
