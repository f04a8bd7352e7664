/*
 * Keeps one PresentationWrapper for each pair of presentation and document window, keyed by their
 * COM pointers. New-presentation, open and window-activate events, as well as add-in state
 * changes, all call ObservePresentations. That method reconciles the dictionary with PowerPoint's
 * current windows, creating wrappers for unseen pairs and disposing the rest, and then invalidates
 * the ribbon. Save and close events are passed to every wrapper whose document pointer matches.
 * Initialize must be called after construction to attach these handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NetOffice.PowerPointApi;
using NetOffice.PowerPointApi.Enums;

using JalneTro.AddIn.Shared;
using JalneTro.AddIn.Shared.Helper;
using JalneTro.Core;
using JalneTro.Core.Helper;
using JalneTro.Core.Settings;
using JalneTro.Core.Settings.AddInStates;
using JalneTro.Shared.Helper;

namespace JalneTro.AddIn.PowerPoint
{
	public class PowerPointViewProvider
	{
		/// <summary>
		/// Because the key includes the window, one presentation shown in two windows gets two
		/// wrappers.
		/// </summary>
		private readonly Dictionary<WrapperKey, PresentationWrapper> presentationWrappers = new Dictionary<WrapperKey, PresentationWrapper>();
		/// <summary>
		/// This factory is called once for each new key in RegisterWrapper.
		/// </summary>
		private readonly Func<Presentation, DocumentWindow, PresentationWrapper> wrapperActivator;
		private Application powerpointApplication;

		public PowerPointViewProvider(Application powerpointApplication, System.Windows.Threading.Dispatcher uiDispatcher, Func<Presentation, DocumentWindow, PresentationWrapper> wrapperActivator)
		{
			this.powerpointApplication = powerpointApplication;
			this.wrapperActivator = wrapperActivator;
			// State changes trigger a full reconciliation, with the UI dispatcher passed along to
			// the listener.
			AddInHelper.ListenForAddInStateChanged(() => ObservePresentations(), uiDispatcher);
		}

		/// <summary>
		/// These handlers ignore their arguments and rescan every window.
		/// </summary>
		private void PowerpointApplicationOnNewPresentationEvent(Presentation pres)
		{
			ObservePresentations();
			System.Diagnostics.Trace.TraceInformation("##:PowerpointApplicationOnNewPresentationEvent");
		}

		private void PowerPointPresentationOpen(Presentation presentation)
		{
			ObservePresentations();
			System.Diagnostics.Trace.TraceInformation("##:PowerPointPresentationOpenEvent");
		}

		private void PowerpointApplicationWindowActivate(Presentation presentation, DocumentWindow wn)
		{
			ObservePresentations();
			System.Diagnostics.Trace.TraceInformation("##:PowerpointApplicationWindowActivate {0}", ComObjectHelper.GetComObjectPointer(presentation));
		}

		private PresentationWrapper FindWrapper(WrapperKey key)
		{
			if (presentationWrappers.ContainsKey(key))
			{
				return presentationWrappers[key];
			}

			return null;
		}

		/// <summary>
		/// This matches on the document pointer only, so it yields the wrappers for all windows of
		/// that presentation. The enumeration is lazy.
		/// </summary>
		private IEnumerable<PresentationWrapper> FindWrappers(Presentation doc)
		{
			foreach (var x in presentationWrappers)
			{
				if ((IntPtr)x.Key.DocumentPtr == ComObjectHelper.GetComObjectPointer(doc))
				{
					yield return x.Value;
				}
			}
		}

		public void Initialize()
		{
			powerpointApplication.NewPresentationEvent += PowerpointApplicationOnNewPresentationEvent;
			powerpointApplication.PresentationOpenEvent += PowerPointPresentationOpen;
			powerpointApplication.WindowActivateEvent += PowerpointApplicationWindowActivate;
			powerpointApplication.PresentationBeforeSaveEvent += PowerpointApplicationOnPresentationBeforeSaveEvent;
			powerpointApplication.PresentationBeforeCloseEvent += PowerpointApplicationOnPresentationBeforeCloseEvent;
			powerpointApplication.PresentationCloseEvent += PowerpointApplicationOnPresentationCloseEvent;
			powerpointApplication.PresentationCloseFinalEvent += PowerpointApplicationOnPresentationCloseFinalEvent;
			// On versions below 2013, closing a presentation while a master view is active
			// switches the active window back to slide view.
			powerpointApplication.PresentationCloseEvent += (Presentation pres) =>
			{
				if (!AddInBase.OfficeVersion.IsOffice2013OrHigher)
				{
					if (IsMasterActive(pres))
					{
						((_Application)pres.Application).ActiveWindow.ViewType = PpViewType.ppViewSlide;
					}
				}
			};
		}

		private void PowerpointApplicationOnPresentationCloseFinalEvent(Presentation presentation)
		{
			foreach (var wrapper in FindWrappers(presentation))
			{
				wrapper.PresentationCloseFinal();
			}
		}

		private void PowerpointApplicationOnPresentationCloseEvent(Presentation presentation)
		{
			foreach (var wrapper in FindWrappers(presentation))
			{
				wrapper.PresentationClose();
			}
		}

		/// <summary>
		/// The same cancel reference goes to each wrapper in turn, so any wrapper can set it and
		/// later wrappers see the value.
		/// </summary>
		private void PowerpointApplicationOnPresentationBeforeCloseEvent(Presentation presentation, ref bool cancel)
		{
			foreach (var wrapper in FindWrappers(presentation))
			{
				wrapper.PresentationBeforeClose(ref cancel);
			}
		}

		private void PowerpointApplicationOnPresentationBeforeSaveEvent(Presentation presentation, ref bool cancel)
		{
			foreach (var wrapper in FindWrappers(presentation))
			{
				wrapper.PresentationBeforeSave(ref cancel);
			}
		}

		public void CleanupReferencesTo(object view, object context)
		{
		}

		/// <summary>
		/// This detaches the open and activate handlers and drops the application reference.
		/// </summary>
		public void Dispose()
		{
			powerpointApplication.PresentationOpenEvent -= PowerPointPresentationOpen;
			powerpointApplication.WindowActivateEvent -= PowerpointApplicationWindowActivate;
			powerpointApplication = null;
		}

		public void ObservePresentations()
		{
			// Every known key starts as a disposal candidate, and each key found in a live window
			// is removed from the list. For example, with wrappers for A/w1 and B/w2 and only A/w1
			// still open, B/w2 is unregistered. When the add-in is disabled, the scan is skipped
			// and all wrappers are disposed.
			var registeredPresentationsToDispose = new List<WrapperKey>(presentationWrappers.Keys);

			// The settings are refreshed so that Enabled reflects values saved elsewhere, such as
			// by SetEnabled.
			JalneTroSettingsProvider<PowerPointAddInState>.Refresh();

			if (JalneTroSettingsProvider<PowerPointAddInState>.Settings.Enabled)
			{
				var pres = ((_Application)powerpointApplication).Presentations.ToList();

				var windows = ((_Application)powerpointApplication).Windows.ToList();
				// This builds a trace string that appends each presentation name and adds "," for
				// any window without a document. For example, windows [A, non-document, B] give
				// "A,B".
				var wna = windows.Aggregate("", (current, window) => current + ((window is DocumentWindow && ((DocumentWindow)window).Presentation != null) ? ((_Presentation)((DocumentWindow)window).Presentation).Name : ","));

				System.Diagnostics.Trace.TraceInformation("##:ObservePresentations number of documents: {0}", pres.Count);
				System.Diagnostics.Trace.TraceInformation("##:ObservePresentations number of windows: {0}", windows.Count);
				System.Diagnostics.Trace.TraceInformation("##:ObservePresentations presentation names: {0}", wna);

				// An exception ends the scan early and is only traced. Keys not yet reached stay
				// in the disposal list.
				try
				{
					foreach (var w in windows)
					{
						var wn = w as DocumentWindow;
						if (wn != null)
						{
							if (wn.Presentation != null)
							{
								// The key is built the same way as in RegisterWrapper.
								var key = new WrapperKey(ComObjectHelper.GetComObjectPointer(wn.Presentation), ComObjectHelper.GetComObjectPointer(wn));
								System.Diagnostics.Trace.TraceInformation("##:ObservePresentations register entry for document {0}: {1}, {2}", (((_Presentation)wn.Presentation)).Name, key.DocumentPtr, key.WindowPtr);
								registeredPresentationsToDispose.Remove(key);
								RegisterWrapper(wn.Presentation, wn);
							}
							else
							{
								System.Diagnostics.Trace.TraceWarning("##:ObservePresentations window.Presentation is null");
							}
						}
						else
						{
							System.Diagnostics.Trace.TraceWarning("##:ObservePresentations window is null");
						}
					}
				}
				catch (Core.IPC.HostNotAvailableException hx)
				{
					System.Diagnostics.Trace.TraceError("ObservePresentations:{0}\n{1}", hx.ToMessageStack(), hx.ToFullStackTrace());
				}
				catch (Exception x)
				{
					System.Diagnostics.Trace.TraceError("ObservePresentations:{0}\n{1}", x.ToMessageStack(), x.ToFullStackTrace());
				}
			}

			System.Diagnostics.Trace.TraceInformation("##:ObservePresentations number of obsolete documents: {0}", registeredPresentationsToDispose.Count);
			foreach (var key in registeredPresentationsToDispose)
			{
				UnregisterWrapper(key);
			}

			// The ribbon is invalidated after every pass, including when the add-in is disabled.
			DrabeVanAddIn.Singleton.Ribbon.Invalidate();
		}

		/// <summary>
		/// This returns true for slide, title, notes or handout master views. Any exception while
		/// reading the view yields false.
		/// </summary>
		private bool IsMasterActive(Presentation ppt)
		{
			try
			{
				return ((_Application)ppt.Application).ActiveWindow.ActivePane.ViewType == PpViewType.ppViewSlideMaster
						   ? true
						   : ((_Application)ppt.Application).ActiveWindow.ActivePane.ViewType == PpViewType.ppViewTitleMaster
								 ? true
								 : ((_Application)ppt.Application).ActiveWindow.ActivePane.ViewType == PpViewType.ppViewNotesMaster
									? true
									: ((_Application)ppt.Application).ActiveWindow.ActivePane.ViewType == PpViewType.ppViewHandoutMaster;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// A wrapper is created only when its key is missing. PresentationOpen runs after the
		/// wrapper is stored, once per key.
		/// </summary>
		private void RegisterWrapper(Presentation presentation, DocumentWindow wn)
		{
			var key = new WrapperKey(ComObjectHelper.GetComObjectPointer(presentation), ComObjectHelper.GetComObjectPointer(wn));
			var wrapper = FindWrapper(key);
			if (wrapper == null)
			{
				System.Diagnostics.Trace.TraceWarning("##:Register PresentationWrapper for {0}", key.DocumentPtr);
				wrapper = wrapperActivator(presentation, wn);
				lock (presentationWrappers)
				{
					presentationWrappers.Add(key, wrapper);
				}
				wrapper.PresentationOpen();
			}
		}

		/// <summary>
		/// The entry is removed before Dispose, so a Dispose that throws still leaves it removed.
		/// The exception is traced, not rethrown.
		/// </summary>
		private void UnregisterWrapper(WrapperKey key)
		{
			lock (presentationWrappers)
			{
				if (presentationWrappers.ContainsKey(key))
				{
					try
					{
						System.Diagnostics.Trace.TraceWarning("##:Unregister PresentationWrapper for {0}", key.DocumentPtr);
						var item = presentationWrappers[key];
						presentationWrappers.Remove(key);
						item.Dispose();
					}
					catch (Exception x)
					{
						System.Diagnostics.Trace.TraceError("##:Unregister PresentationWrapper Exception {0}\n{1}", x.ToMessageStack(), x.ToFullStackTrace());
					}
				}
			}
		}
	}
}
