/*
 * Acts as the single COM add-in entry point for Excel: it wraps the host application and, once
 * initialization completes with the Excel feature enabled and outside OLE mode, creates the view
 * provider that tracks workbooks. It also answers base-class requests for ribbon XML chosen by
 * Excel version and for a view's context pointer, and it pushes enable and disable changes into
 * the stored settings and the provider. GetJalneTroCustomXml reads the document part of the active
 * workbook, which the workbook actions use.
 */
using System.Linq;
using System.Runtime.InteropServices;
using NetOffice;
using NetOffice.ExcelApi;
using JalneTro.AddIn.Excel.RibbonFactory;
using JalneTro.AddIn.Shared;
using JalneTro.AddIn.Shared.Helper;
using JalneTro.Core.Diagnostics;
using JalneTro.Core.Helper;
using JalneTro.Core.Settings;
using JalneTro.Core.Settings.AddInStates;
using JalneTro.Shared.Document;
using JalneTro.Shared.Enum;
using JalneTro.Shared.Helper;
using Application = NetOffice.ExcelApi.Application;
using CustomXMLPart = NetOffice.OfficeApi.CustomXMLPart;
using Resource = JalneTro.AddIn.Excel.RibbonFactory.Resource;

namespace JalneTro.AddIn.Excel
{
    [ComVisible(true)]
    [Guid("E041712F-D936-4B5B-A3F0-5DB66C4634B0")]
    [ProgId("JalneTro.AddIn.Excel")]
    public class JalneTroExcelAddIn : AddInBase
    {
        /// <summary>
        /// Holds a reference to the current <see cref="Application" />.
        /// </summary>
        public Application ExcelApplication { get; private set; }

        /// <summary>
        /// Create a new instance of the <see cref="JalneTroExcelAddIn" /> class.
        /// </summary>
        public JalneTroExcelAddIn() : base(new ResourceByStringLookup(), Core.KnownRegistryKeys.AddinExcelHiddenRibbonElements)
        {
            // A second construction in the same app domain throws, so Singleton always refers to
            // the first instance.
            if (Singleton != null)
            {
                throw new System.NotSupportedException("This is an application add-in and cannot be loaded more than once within one app domain!");
            }

            Singleton = this;
        }

        /// <summary>
        /// Gets the single instance of the <see cref="JalneTroExcelAddIn" /> class.
        /// </summary>
        public static JalneTroExcelAddIn Singleton { get; private set; }

        /// <summary>
        /// Invoked when the add-in was registered for COM.
        /// </summary>
        /// <param name="type">add-in type info</param>
        [ComRegisterFunction]
        public static void RegisterFunction(System.Type type)
        { 
        }

        /// <summary>
        /// Invoked when the add-in was unregistered from COM.
        /// </summary>
        /// <param name="type">add-in type info</param>
        [ComUnregisterFunction]
        public static void UnregisterFunction(System.Type type)
        { 
        }

        /// <summary>
        /// Stays null until InitialWrap runs, which happens only with the feature enabled and
        /// outside OLE mode.
        /// </summary>
        public static ExcelViewProvider ExcelViewProvider { get; private set; }

        /// <summary>
        /// The Application UI name
        /// </summary>
        public override string Name => "JalneTro Excel AddIn";

        protected override void OnApplicationAvailable(object application)
        {
            ExcelApplication = new Application(null, application);
            // The wrapped application is also handed to the base class as its Office application.
            OfficeApplication = ExcelApplication;
        }

        protected override void OnInitializationComplete()
        {
            if (FeaturesHelper.IsEnabled(Feature.Excel))
            {
                if (!IsRunningInOleMode)
                {
                    AddInBase.SetThreadUILanguage();

                    System.Diagnostics.Trace.TraceInformation("Invoking: ForceEnUsCulture for Excel");

                    // Reading Version runs inside the en-US culture scope, as the other COM
                    // property reads here do.
                    using (new ForceEnUsCulture(true))
                    {
                        OOInformation.SetAdditionalInfo("Office Version/App", "Excel " + ExcelApplication.Version);
                    }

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
            ExcelViewProvider = new ExcelViewProvider(ExcelApplication, UiDispatcher);
            ExcelViewProvider.Initialize();
            // The provider's events only catch later changes, so this first reconciliation wraps
            // the workbooks already open at startup.
            ExcelViewProvider.ObserveWorkbooks();
        }


        protected override void SetEnabled(bool flag)
        {
            JalneTroSettingsProvider<ExcelAddInState>.Settings.Enabled = flag;
            JalneTroSettingsProvider<ExcelAddInState>.SaveSettings();

            // The null-conditional call covers the case where no provider was created. The
            // settings are saved first so that the reconciliation reads the new flag after its
            // refresh.
            ExcelViewProvider?.ObserveWorkbooks();

            base.SetEnabled(flag);
        }

        protected override nint GetViewContext(object view)
        {
            if (FeaturesHelper.IsEnabled(Feature.Excel))
            {
                if (view is IComObjWrapper)
                {
                    // A wrapped view is unwrapped to its raw COM object before it is treated as an
                    // Excel window.
                    view = (view as IComObjWrapper).GetWrappedObject();
                }

                COMObject w = new Window(ExcelApplication, view);

                // The result is the COM pointer of the window's parent object; IntPtr.Zero is
                // returned when the feature is off.
                return ComObjectHelper.GetComObjectPointer(w.ParentObject);
            }

            return System.IntPtr.Zero;
        }

        /// <summary>
        /// Provides ribbon xml for current excel version
        /// </summary>
        /// <param name="ribbonId"></param>
        /// <returns></returns>
        protected override string GetRibbonXml(string ribbonId)
        {
            if (FeaturesHelper.IsEnabled(Feature.Excel) && ExcelApplication != null)
            {
                var version = 0;

                using (new ForceEnUsCulture(true))
                {
                    // OfficeVersionHelper turns the version string into a major number: 12 selects
                    // the 2007 ribbon, 14 the 2010 ribbon, and any other value, such as 16, falls
                    // through to the 2013 ribbon.
                    version = OfficeVersionHelper.Version(ExcelApplication.Version);
                }

                // Custom ui 1.0 is supported starting with 2007 and higher
                switch (version)
                {
                    case 12:
                        return Resource.ExcelRibbon2007;
                    case 14:
                        return Resource.ExcelRibbon2010;
                    default:
                        return Resource.ExcelRibbon2013;
                }
            }

            // Null is returned when the feature is off or when no application has been wrapped
            // yet.
            return null;
        }

        /// <summary>
        /// Triggered when the AddIn is shutdown, do final clean ups and disposes
        /// </summary>
        protected override void OnShuttingDown()
        {
            /* Do Nothing */
        }

        public static JalneTroDocumentPart GetJalneTroCustomXml()
        {
            var workbook = Singleton.ExcelApplication.ActiveWorkbook;

            if (workbook == null)
                return null;

            // Only the first part whose namespace matches is used; if there is none, or no active
            // workbook, the method returns null.
            var customPart =
                workbook.CustomXMLParts.FirstOrDefault(x => x.NamespaceURI == "http://schema.jalnetro.com/JalneTroDocumentPart/1") as
                    CustomXMLPart;

            if (customPart == null)
                return null;

            return customPart.XML.DeserializeNotStrict<JalneTroDocumentPart>();
        }
    }
}
