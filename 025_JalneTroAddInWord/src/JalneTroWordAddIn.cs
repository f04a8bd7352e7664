/*
 * COM-visible Word add-in whose base class calls the hooks overridden here. OnApplicationAvailable
 * wraps the raw Word object. When initialization completes with the Word feature on, it sets the
 * UI language, logs the Word version, adjusts domain evidence for isolated storage and builds the
 * WordViewProvider that wraps and observes documents. The enabled flag is stored in the Word
 * add-in settings, re-read on each check and saved on each change, and the open action branches on
 * it. The single instance per app domain is published as Singleton.
 */
using System;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Policy;
using System.Threading;
using NetOffice.WordApi;
using JalneTro.AddIn.Shared;
using JalneTro.AddIn.Shared.Word;
using JalneTro.Core;
using JalneTro.Core.Diagnostics;
using JalneTro.Core.Helper;
using JalneTro.Core.IPC;
using JalneTro.Core.Settings;
using JalneTro.Core.Settings.AddInStates;
using JalneTro.Shared.Enum;
using JalneTro.Shared.Helper;

namespace JalneTro.AddIn.Word
{
    [ComVisible(true)]
    [Guid("34666DFB-D0F8-4282-9058-3118E9401653")]
    [ProgId("JalneTro.AddIn.Word")]
    public class JalneTroWordAddIn : AddInBase, IDTExtensibility2
    {
        /// <summary>
        /// A second construction in the same app domain throws before Singleton is assigned, so the
        /// first instance stays published.
        /// </summary>
        public JalneTroWordAddIn()
            : base(new ResourceByStringLookup(), KnownRegistryKeys.AddinWordHiddenRibbonElements)
        {
            if (Singleton != null)
            {
                throw new NotSupportedException("This is an application add-in and cannot be loaded more than once within one app domain!");
            }

            Singleton = this;
        }

        [ComRegisterFunction]
        public static void RegisterFunction(Type type)
        {
        }

        [ComUnregisterFunction]
        public static void UnregisterFunction(Type type)
        {
        }

        /// <summary>
        /// This stays null until InitialWrap runs, which is why shutdown and host loss use
        /// null-conditional calls.
        /// </summary>
        public static WordViewProvider WordViewProvider { get; private set; }

        #region IPRISMApplicationManager

        protected override void OnInitializationComplete()
        {
            if (FeaturesHelper.IsEnabled(Feature.Word))
            {
                SetThreadUILanguage();

                OOInformation.SetAdditionalInfo("Office Version/App", $"Word{ WordApplication.Version }");
                System.Diagnostics.Trace.TraceInformation("Loaded in OLE/preview mode?");

                VerifySecurityEvidenceForIsolatedStorage(GetType().Assembly);

                InitialWrap();
            }
        }

        /// <summary>
        /// The raw COM object is wrapped with no parent. OnInitializationComplete reads
        /// WordApplication.Version, so it depends on this having run first.
        /// </summary>
        protected override void OnApplicationAvailable(object application)
        {
            WordApplication = new Application(null, application);
            OfficeApplication = WordApplication;
        }  

        protected override void OnShuttingDown()
        {
            WordViewProvider?.Dispose();

            System.Diagnostics.Trace.TraceInformation("Word OnShuttingDown Finishd");
        }

        /// <summary>
        /// Evidence is changed only when the isolated storage probe throws
        /// IsolatedStorageException. It then adds the assembly's URL and MyComputer zone as host
        /// evidence and writes the evidence into the domain's private _SecurityIdentity field by
        /// reflection. Failures in that step are traced, not thrown.
        /// </summary>
        private void VerifySecurityEvidenceForIsolatedStorage(Assembly assembly)
        {
            bool needEvidence = true;
            var evidence = Thread.GetDomain().Evidence;

            try
            {
                IsolatedStorageFile.GetUserStoreForDomain();
            }
            catch (IsolatedStorageException)
            {
                needEvidence = false;
            }

            if (!needEvidence)
            {
                try
                {
                    evidence.AddHostEvidence(new Url(assembly.Location));
                    evidence.AddHostEvidence(new Zone(SecurityZone.MyComputer));

                    var domain = Thread.GetDomain();
                    domain.GetType().GetField("_SecurityIdentity", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(domain, evidence);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.TraceError("JalneTroWordAddIn.VerifySecurityEvidenceForIsolatedStorage: Exception {0}", ex.ToMessageStack());
                }
                var domainAssembly = Thread.GetDomain().Evidence;
            }
        }
        #endregion IPRISMApplicationManager

        #region Properties

        public Application WordApplication { get; private set; }

        #endregion Properties

        public static JalneTroWordAddIn Singleton { get; private set; }

        public override string Name => "JalneTro Word AddIn";

        /// <summary>
        /// Listens for add-in state changes on the UI dispatcher, then creates the provider and
        /// calls Initialize before ObserveDocuments.
        /// </summary>
        private void InitialWrap()
        {
            AddInHelper.ListenForAddInStateChanged(ClientHostLauncher.Continuous, UiDispatcher);

            // Each document and window pair is wrapped by the builder, which uses
            // IsJalneTroDocument to decide between a default and a minimal wrapper.
            Func<Document, Window, IDocumentWrapper> wrapFunction = (doc, view) => DefaultOrMinimalDocumentWrapperBuilder.Get(doc, view, IsJalneTroDocument);

            WordViewProvider = new WordViewProvider(WordApplication, this, wrapFunction, IsEnabled);
            WordViewProvider.Initialize();
            WordViewProvider.ObserveDocuments();
        }

        /// <summary>
        /// True when the shared binding check accepts the document or, failing that, a template id
        /// can be read from its properties; the id itself is discarded.
        /// </summary>
        private static bool IsJalneTroDocument(Document document)
        {
            if (JalneTro.AddIn.Shared.Binding.Document.IsJalneTroDocument(document))
            {
                return true;
            }

            if (DefaultDocumentAction.TryGetTemplateIdFromDocumentProperties(document, out _))
            {
                return true;
            }

            return false;
        }

        protected override void OnHostNotAvailable()
        {
            WordViewProvider?.OnHostNotAvailable();

            base.OnHostNotAvailable();
        }

        /// <summary>
        /// Saves the flag before the base handling, so IsEnabled, which refreshes settings first,
        /// already sees the new value.
        /// </summary>
        protected override void SetEnabled(bool flag)
        {
            JalneTroSettingsProvider<WordAddInState>.Settings.Enabled = flag;
            JalneTroSettingsProvider<WordAddInState>.SaveSettings();

            base.SetEnabled(flag);
        }

        #region AddInBase

        /// <summary>
        /// Returns null when the Word feature is off or Word is not attached. Version 14 gets the
        /// 2010 ribbon and every other version gets the 2013 one. The position placeholder becomes
        /// insertBeforeQ with the registry value when one is set, nothing when that value is blank,
        /// and TabHome when there is none; e.g. a value X yields insertBeforeQ="X".
        /// </summary>
        protected override string GetRibbonXml(string ribbonId)
        {
            if (FeaturesHelper.IsEnabled(Feature.Word) && WordApplication != null)
            {
                string xml = OfficeVersionHelper.Version(WordApplication.Version) switch
                {
                    14 => JalneTro.AddIn.Word.Resource.WordRibbon2010,
                    _ => JalneTro.AddIn.Word.Resource.WordRibbon2013
                };

                if (HasOverwrittenRibbonPosition(out var position, KnownRegistryKeys.AddinWordRibbonPosition))
                {
                    System.Diagnostics.Trace.TraceInformation("RibbonPosition is overwritten with: " + position);
                    if (string.IsNullOrWhiteSpace(position))
                    {
                        return xml.Replace(AddInBase.RibbonPositionPlaceholder, "");
                    }

                    return xml.Replace(AddInBase.RibbonPositionPlaceholder, "insertBeforeQ=\"" + position + "\"");
                }

                System.Diagnostics.Trace.TraceInformation("RibbonPosition is not overwritten");

                return xml.Replace(AddInBase.RibbonPositionPlaceholder, "insertBeforeQ=\"TabHome\"");
            }

            return null;
        }

        /// <summary>
        /// When enabled and ResetDisabledWrappersList returns true, documents are observed again;
        /// otherwise the base action runs. When disabled, the flag is saved as true, the client is
        /// started if needed, and documents are observed.
        /// </summary>
        protected override void OpenJalneTroAction()
        {
            if (IsEnabled())
            {
                if (WordViewProvider.ResetDisabledWrappersList())
                {
                    WordViewProvider.ObserveDocuments();
                }
                else
                {
                    base.OpenJalneTroAction();
                }
            }
            else
            {
                SetEnabled(true);
                EnsureRunningClient();
                WordViewProvider.ObserveDocuments();
            }
        }

        /// <summary>
        /// Refreshes the settings before reading, so a change saved elsewhere is seen.
        /// </summary>
        private bool IsEnabled()
        {
            JalneTroSettingsProvider<WordAddInState>.Refresh();
            return JalneTroSettingsProvider<WordAddInState>.Settings.Enabled;
        }

        #endregion AddInBase
    }
}
