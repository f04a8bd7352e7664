/*
 * Acts as the COM-registered PowerPoint add-in and keeps its single instance in Singleton.
 * OnApplicationAvailable wraps the host application object. OnInitializationComplete reads that
 * wrapper, so it needs OnApplicationAvailable to have run first. When the PowerPoint feature is on
 * and the add-in is not loaded in OLE mode, it creates the static view provider that tracks
 * presentations. GetRibbonXml chooses ribbon markup from the host version, and
 * GetJalneTroCustomXml reads the add-in's custom XML part from the active presentation.
 */
using System.Linq;
using System.Runtime.InteropServices;

using NetOffice.PowerPointApi;

using JalneTro.AddIn.PowerPoint.RibbonFactory;
using JalneTro.AddIn.Shared;
using JalneTro.Core;
using JalneTro.Core.Diagnostics;
using JalneTro.Core.Helper;
using JalneTro.Shared.Document;
using JalneTro.Shared.Enum;
using JalneTro.Shared.Helper;

using NetOffice.OfficeApi;
using Resource = JalneTro.AddIn.PowerPoint.RibbonFactory.Resource;

namespace JalneTro.AddIn.PowerPoint
{
	[Guid("812DD863-F536-4AC7-B381-AFB5A62ED4DE")]
	[ComVisible(true)]
	[ProgId("JalneTro.AddIn.PowerPoint")]
	public class DrabeVanAddIn : AddInBase
	{
		public Application PowerPointApplication { get; private set; }

		/// <summary>
		/// A second construction throws, so the static Singleton used by other classes always
		/// refers to the first instance.
		/// </summary>
		public DrabeVanAddIn()
			: base(new ResourceByStringLookup(), KnownRegistryKeys.AddinPowerPointHiddenRibbonElements)
		{
			if (Singleton != null)
			{
				throw new System.NotSupportedException("This is an application add-in and cannot be loaded more than once within one app domain!");
			}
			Singleton = this;
		}

		public static DrabeVanAddIn Singleton { get; private set; }

		[ComRegisterFunction]
		public static void RegisterFunction(System.Type type)
		{
		}

		[ComUnregisterFunction]
		public static void UnregisterFunction(System.Type type)
		{
		}

		public static PowerPointViewProvider PowerPointViewProvider { get; private set; }

		public override string Name
		{
			get
			{
				return "JalneTro PowerPoint AddIn";
			}
		}

		/// <summary>
		/// The raw COM object is wrapped with no parent. The same wrapper is assigned to
		/// OfficeApplication, so base-class code shares it.
		/// </summary>
		protected override void OnApplicationAvailable(object application)
		{
			PowerPointApplication = new Application(null, application);
			OfficeApplication = PowerPointApplication;
		}

		protected override void OnInitializationComplete()
		{
			if (FeaturesHelper.IsEnabled(Feature.PowerPoint))
			{
				if (!IsRunningInOleMode)
				{
					SetThreadUILanguage();
					OOInformation.SetAdditionalInfo("Office Version/App", "PowerPoint" + PowerPointApplication.Version);

					InitialWrap();
				}
				else
				{
					System.Diagnostics.Trace.TraceInformation("Loaded in OLE/preview mode?");
				}
			}
		}

		private void InitialWrap()
		{
			// This guard means events are subscribed only once. ObservePresentations then picks up
			// presentations that were already open before the handlers were attached.
			if (PowerPointViewProvider == null)
			{
				PowerPointViewProvider = new PowerPointViewProvider(PowerPointApplication, UiDispatcher, (presentation, wn) => new PresentationAction(presentation, wn));
				PowerPointViewProvider.Initialize();
				PowerPointViewProvider.ObservePresentations();
			}
		}

		/// <summary>
		/// The flag is saved before ObservePresentations because that method refreshes the settings
		/// and reads Enabled. When the flag is off, every wrapper is disposed. The null-conditional
		/// covers the case where initialization skipped creating the provider.
		/// </summary>
		protected override void SetEnabled(bool flag)
		{
			Core.Settings.JalneTroSettingsProvider<Core.Settings.AddInStates.PowerPointAddInState>.Settings.Enabled = flag;
			Core.Settings.JalneTroSettingsProvider<Core.Settings.AddInStates.PowerPointAddInState>.SaveSettings();

			PowerPointViewProvider?.ObservePresentations();

			base.SetEnabled(flag);
		}

		protected override string GetRibbonXml(string ribbonId)
		{
			if (FeaturesHelper.IsEnabled(Feature.PowerPoint) && PowerPointApplication != null)
			{
				// Versions 12 and 14 get their own resources, and any other value falls back to
				// the 2013 markup.
				switch (OfficeVersionHelper.Version(PowerPointApplication.Version))
				{
					case 12:
						return Resource.PowerPointRibbon2007;
					case 14:
						return Resource.PowerPointRibbon2010;
					default:
						return Resource.PowerPointRibbon2013;
				}
			}

			return null;
		}

		/// <summary>
		/// This requires Singleton and an active presentation. It returns the first part with the
		/// matching namespace after deserializing it, or null when no part matches.
		/// </summary>
		public static JalneTroDocumentPart GetJalneTroCustomXml()
		{
			var jalneTroDocumentPart = Singleton.PowerPointApplication.ActivePresentation.CustomXMLParts.FirstOrDefault(x => x.NamespaceURI == "http://schema.jalnetro.com/JalneTroDocumentPart/1");

			if (jalneTroDocumentPart != null)
			{
				return XmlHelper.DeserializeNotStrict<JalneTroDocumentPart>(jalneTroDocumentPart.XML);
			}

			return null;
		}

		protected override void OnShuttingDown()
		{
		}
	}
}
