using NetOffice.WordApi;
using JalneTro.AddIn.Shared;
using JalneTro.AddIn.Shared.Word;
using JalneTro.AddIn.Word.OfferOfEvidence.Data.Migration;
using JalneTro.AddIn.Word.OfferOfEvidence.Data.Migration.MigrationsSteps;
using JalneTro.Core;
using JalneTro.Core.Diagnostics;
using JalneTro.Core.Helper;
using JalneTro.Core.Settings;
using JalneTro.Core.Settings.AddInStates;
using JalneTro.Core.WaitDialog;
using JalneTro.PreviewHandlerHost;
using JalneTro.Shared.Enum;
using JalneTro.Shared.Helper;
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using static JalneTro.AddIn.Word.OfferOfEvidence.Business.Utilities;

namespace JalneTro.AddIn.Word.OfferOfEvidence
{
	/// <summary>
	///     Main Class of LAW-AddIn
	/// </summary>
	[ComVisible(true)]
	[Guid("24BB8412-DD48-4C00-B35C-2A7335291596")]
	[ProgId("JalneTro.AddIn.Word.OfferOfEvidence")]
	public class OfferOfEvidenceAddIn : AddInBase
	{
		/// <summary>
		/// Only one instance may exist per process. A second construction throws, so the add-in
		/// cannot be loaded twice.
		/// </summary>
		public OfferOfEvidenceAddIn() : base(new ResourceByStringLookup(), KnownRegistryKeys.AddinLawHiddenRibbonElements)
		{
			if (Singleton != null)
			{
				// An Singleton is already assigned, this means that the AddIn is loaded twice
				throw new NotSupportedException(JalneTro.AddIn.Shared.OfferOfEvidence.Localization.Resources.AddInLoadFailedException);
			}
			else
			{
				OfferOfEvidenceAddIn.Singleton = this;
			}
		}

		#region COM Registration
		[ComRegisterFunction]
		public static void RegisterFunction(Type type)
		{
		}

		[ComUnregisterFunction]
		public static void UnregisterFunction(Type type)
		{
		}
		#endregion COM Registration

		#region Properties

		/// <summary>
		/// Provides access to the <see cref="WordViewProvider"/> singelton
		/// </summary>
		public static WordViewProvider WordViewProvider { get; private set; }

		/// <summary>
		///     Provide Access to the Application
		/// </summary>
		public NetOffice.WordApi.Application WordApplication { get; private set; }

		public static OfferOfEvidenceAddIn Singleton { get; private set; }
		public override string Name => "JalneTro LAW AddIn";

		#endregion Properties

		#region Methods

		protected override void OnApplicationAvailable(object application)
		{
			WordApplication = new NetOffice.WordApi.Application(null, application);
			
			OfficeApplication = this.WordApplication;
		}

		/// <summary>
		/// When the feature is off, no migration, language check or view provider is set up.
		/// WordViewProvider then stays null, which OnShuttingDown allows for.
		/// </summary>
		protected override void OnInitializationComplete()
		{
			if (FeaturesHelper.IsEnabled(Feature.Law) == false)
			{
				return;
			}

			try
			{
				SetThreadUILanguage();

				// Migration steps are registered in this order. Keep new steps after the existing
				// ones.
				MigrationManager.AddMigrationSteps(register =>
				{
					register.Invoke(new ParagraphNumberingFromPositionFieldToTextBox());
					register.Invoke(new StyleRename_Version1_1_0_4To1_1_1_0());
					register.Invoke(new Version1_1_3_0To1_1_4_0());
				});

				MigrationManager.AddOutOfOrderMigrationStep(new UpdateMarginsFromUnversionTov1());

				OOInformation.SetAdditionalInfo("Office Version/App", "Word" + this.WordApplication.Version);
				Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "JalneTro", "logs"));

				// This runs after SetThreadUILanguage and before InitialWrap, so the panels are
				// built with the culture chosen here.
				CheckCurrentUILanguage();
				InitialWrap();
			}
			catch (Exception ex)
			{
				// Failures are dumped, not rethrown, so Word keeps running. Every step after the
				// failing one is skipped.
				ExceptionDumper.DumpException(ex, true);
			}
		}

		private void CheckCurrentUILanguage()
		{
			//When the current UI-Language or Locale (=Loacle) is not avaialbe uin the AddIn we have to find a "good-matching" replacement language.
			//The order is: 1. current locale 2. current UI-language 3. one of the available languages

			var langAddIn = SingletonProvider.AvailableUILanguages;
			// Nothing changes only when both the UI culture and the formatting culture are
			// available in the add-in.
			if (langAddIn.Any(c => c.LCID == Thread.CurrentThread.CurrentUICulture.LCID) && langAddIn.Any(c => c.LCID == Thread.CurrentThread.CurrentCulture.LCID))
			{
				return;
			}

			var found = false;
			var newlcid = Thread.CurrentThread.CurrentCulture.LCID;

			// Candidates come first from the formatting culture's chain, then from the UI
			// culture's chain. The first LCID the add-in offers wins.
			var langPriorities = GeneratedFlattenLCIDTree(Thread.CurrentThread.CurrentCulture)
					.Concat(GeneratedFlattenLCIDTree(Thread.CurrentThread.CurrentUICulture));
			foreach (var lcid in langPriorities)
			{
				var ci = langAddIn.FirstOrDefault(c => c.LCID == lcid);
				if (ci != null)
				{
					found = true;
					newlcid = lcid;
					break;
				}
			}

			if (found == false)
			{
				//when no "good-matching" language is available we just use the first available language of the AddIn as fallback
				newlcid = SingletonProvider.AvailableUILanguages.First().LCID;
				found = true;
			}

			// I know this is exagerating, but it is better that we know it then scratching our heads why something is not working
			SingletonProvider.Logger.Warn("Either UI-LCID:{0} or current LCID:{1} was not available. Automatically switched to LCID:{2}",
				Thread.CurrentThread.CurrentUICulture.LCID, Thread.CurrentThread.CurrentCulture.LCID, newlcid);

			// Both cultures are set to the same LCID, so formatting and UI language match
			// afterwards.
			Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo(newlcid);
			Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo(newlcid);
		}

		private void InitialWrap()
		{
			// The enabled callback refreshes the settings on every call, so a changed Enabled flag
			// applies without a restart.
			WordViewProvider = new WordViewProvider(
				WordApplication,
				this,
				(doc, wn) => new DocumentAction(doc, wn),
				() =>
				{
					JalneTroSettingsProvider<LawAddInState>.Refresh();
					return JalneTroSettingsProvider<LawAddInState>.Settings.Enabled;
				});

			WordViewProvider.Initialize();
		}

		protected override string GetRibbonXml(string ribbonId)
		{
			if (FeaturesHelper.IsEnabled(Feature.Law))
			{
				// Word can ask for the ribbon before the application object is available.
				// Returning null shows no ribbon.
				if (WordApplication == null)
				{
					return null;
				}

				// Version 12 gets the 2007 ribbon and 14 gets the 2010 ribbon. Every other value,
				// including newer versions, gets the 2013 ribbon.
				switch (OfficeVersionHelper.Version(this.WordApplication.Version))
				{
					case 12:
						return Resource.OfferOfEvidenceRibbon2007;
					case 14:
						return Resource.OfferOfEvidenceRibbon2010;
					default:
						return Resource.OfferOfEvidenceRibbon2013;
				}
			}

			return null;
		}

		protected override bool OnUnhandledException(Exception ex)
		{
			if (FeaturesHelper.IsEnabled(Feature.Law))
			{
				// Ok, shit happend:
				// We might had an opened WaitCursor that is caused by this:
				WaitDialogController.Stop();

				// We might have ScreenUpdate = false and ScreenRefresh outstanding...
				this.WordApplication.ScreenUpdating = true;
				this.WordApplication.ScreenRefresh();
			}

			return base.OnUnhandledException(ex);
		}

		protected override void OnShuttingDown()
		{
			// This is disposed even when the feature is disabled.
			PreviewHandlerManager.Singleton.Dispose();

			if (WordViewProvider != null)
			{
				WordViewProvider.Dispose();
			}

			System.Diagnostics.Trace.TraceInformation("OnShuttingDown LAW Finishd");
		}

		#endregion Methods
	}
}
