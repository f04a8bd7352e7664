using System;
#if TRACE
#endif
#if TRACE
using System.Diagnostics;
#endif
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security;
using System.Windows;
using System.Windows.Threading;
using JalneTro.AddIn.Shared;
using JalneTro.AddIn.Shared.Binding;
using JalneTro.AddIn.Shared.Extensions;
using JalneTro.AddIn.Shared.Helper;
using JalneTro.AddIn.Shared.RibbonFactory;
using JalneTro.AddIn.Shared.Settings;
using JalneTro.AddIn.Shared.Snippets;
using JalneTro.AddIn.Shared.Snippets.ViewModel;
using JalneTro.AddIn.Shared.SubDocuments.View;
using JalneTro.AddIn.Shared.Word;
using JalneTro.AddIn.Word;
using JalneTro.AddIn.Word.Protection.View;
using JalneTro.AddIn.Word.Protection.ViewModel;
using JalneTro.Core;
using JalneTro.Core.Helper;
using JalneTro.Core.Interfaces;
using JalneTro.Core.Settings;
using JalneTro.Core.WaitDialog;
using JalneTro.DocumentEngine;
using JalneTro.Shared;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Helper;
using DocumentProperty = NetOffice.OfficeApi.DocumentProperty;
using WdExportFormat = NetOffice.WordApi.Enums.WdExportFormat;
using WdProtectionType = NetOffice.WordApi.Enums.WdProtectionType;
using WdRevisionsView = NetOffice.WordApi.Enums.WdRevisionsView;
using WdRevisionsMarkup = NetOffice.WordApi.Enums.WdRevisionsMarkup;
using WdRevisionType = NetOffice.WordApi.Enums.WdRevisionType;
using WordApi = NetOffice.WordApi;
using JalneTro.Extensions.AddressProvider;

namespace JalneTro.AddIn.Word
{
    public partial class DefaultDocumentAction : DocumentWrapper, IRibbonViewModel, IRegisterRibbonViewModel
    {
        #region Methods

        private void UpdateDocumentParameterButton(JalneTroDocumentPart documentPart)
        {
            // If the right to read forms is assigned, the user does not need any other rights to open forms.
            if (IsDocumentFunctionAssigned("Forms"))
            {
                isDocumentParameterEnabled = true;
                return;
            }

            if (documentPart == null || !IsDocumentFunctionAssigned("DocumentParameter"))
            {
                isDocumentParameterEnabled = false;
                return;
            }

            documentPart.CreateSections();
            var section = documentPart.Sections.FirstOrDefault(s => s.Name == "Parameter");

            // The button is disbaled if all DataNodes are invisible.
            if (section != null)
            {
                isDocumentParameterEnabled = section.DataNodes.Any(t => t.Visible)
                                             || section.DataNodeGroups.Any(t => t.Visible
                                                                                && t.DataNodes.Any(x => x.Visible));
            }
            else
            {
                isDocumentParameterEnabled = false;
            }

            if (!isDocumentParameterEnabled)
            {
                Trace.TraceWarning(@"DocumentParameter Button is disbaled because all DataNodes are invisible.");
            }
        }

        private void RefreshXmlMappingOfAllContentControls()
        {
            var allContentControls = Document.WordDocument.GetContentControls();
            try
            {
                foreach (var cc in allContentControls)
                {
                    if (!string.IsNullOrWhiteSpace(cc.WordContentControl.XMLMapping.XPath))
                    {
                        // Update bindings of all combobox in document.
                        // Without update of these bindings items on ContactContentControls will not be displayed correctly.
                        cc.WordContentControl.XMLMapping.SetMapping(cc.WordContentControl.XMLMapping.XPath, cc.WordContentControl.XMLMapping.PrefixMappings, cc.WordContentControl.XMLMapping.CustomXMLPart);
                        cc.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError(@"ADDIN::RefreshAllComboBoxes@ComboBox-Rebinding {0}", ex.ToMessageStack());
            }
        }

        /// <summary>
        /// Open new document using the <paramref name="outputXml" /> to fill the new document.
        /// </summary>
        /// <param name="outputXml">Xml for Word</param>
        /// <param name="themePath">Path to the theme to apply to the new document</param>
        /// <param name="cancel">If true, the process was canceled and there is no document to open</param>
        public override void OnGenerateDocument(string outputXml, string themePath, bool cancel)
        {
            try
            {
                if (cancel)
                {
                    // Inform the wait dialog that the document generation process was canceled and let it finish
                    isGeneratingDocument = false;
                    WaitDialogController.Stop(true, true);
                    return;
                }

                if (Unprotect())
                {
#if TRACE
                    Trace.TraceInformation(@"ADDIN::OnGenerateDocument start");
#endif
                    isGeneratingDocument = false;
                    ScreenUpdating = false;
#if TRACE
                    Stopwatch watch = new Stopwatch();
                    watch.Start();
#endif

                    try
                    {
                        if (!string.IsNullOrEmpty(themePath) && File.Exists(themePath))
                        {
                            Document.WordDocument.ApplyDocumentTheme(themePath);
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceError(@"Error switching theme: {0}", ex);
                    }

                    Document.WordDocument.InsertFlatXml(outputXml, () =>
                    {
#if TRACE
                        watch.Stop();
                        Trace.TraceInformation(@"OnGenerateDocument InsertFlatXml " + watch.ElapsedMilliseconds + "ms");
#endif
                        LoadDocumentBasicData();

                        shapeStateHolder?.Init();

                        WaitDialogController.Stop(true, true);
                        SaveWordFile();
                        ScreenUpdating = true;
#if TRACE
                        Trace.TraceInformation(@"ADDIN::OnGenerateDocument end");
#endif
                        RestoreProtectionAndResumeTracking();
                    }, enableStoringParameters: true, enableAutosave: true, xmlString: outputXml);
                }
                else
                {
                    isGeneratingDocument = false;
                    WaitDialogController.Stop(true, true);
                    RestoreProtectionAndResumeTracking();
                }

            }
            catch (Exception ex)
            {
#if TRACE
                Trace.TraceError(@"ADDIN::OnGenerateDocument Exception: {0}", ex.ToMessageStack());
#endif
                isGeneratingDocument = false;
                WaitDialogController.Stop(true, true);
                ScreenUpdating = true;
                RestoreProtectionAndResumeTracking();
            }
        }

        private object IsSnippetPanelVisible(RibbonFactoryActionArgs arg)
        {
            return SnippetPanelVisible;
        }

        public bool SnippetPanelVisible
        {
            get => snippetTaskPanel != null && snippetTaskPanel.Visible;
            set
            {
                if (snippetTaskPanel == null) return;
                snippetTaskPanel.Visible = value;
            }
        }

        private object ToggleSnippetPane(RibbonFactoryActionArgs arg)
        {
            if (Unprotect())
            {
                SnippetPanelVisible = arg.Parameter.Pressed;
                if (SnippetPanelVisible)
                {
                    _snippets.Initialize(_snippetAppConnector,
                        JalneTroSettingsProvider<JalneTroSettings>.Settings.CurrentDocumentLanguageId);
                    snippetPane.Focus();
                }
            }
            else
            {
                SnippetPanelVisible = false;
                RibbonUi.InvalidateControl("Snippets");
            }
            RestoreProtectionAndResumeTracking();
            return null;
        }

        private void SnippetPanelVisibleChanged(object sender, EventArgs e)
        {
            RibbonUi.InvalidateControl("Snippets");
            RibbonUi.InvalidateControl("SnippetsMinimal");
            if (!documentClosing)
            {
                JalneTroSettingsProvider<JalneTroAddInSettings>.Settings.WordSnippetsPaneActivated = SnippetPanelVisible;
                JalneTroSettingsProvider<JalneTroAddInSettings>.SaveSettings();
            }
        }
        public bool SubDocumentsPanelVisible
        {
            get => subDocumentsTaskPanel.Visible;
            set => subDocumentsTaskPanel.Visible = value;
        }

        private object IsSubDocumentsPanelVisible(RibbonFactoryActionArgs arg)
        {
            return SubDocumentsPanelVisible;
        }

        private object ToggleSubDocumentsPane(RibbonFactoryActionArgs arg)
        {
            SubDocumentsPanelVisible = arg.Parameter.Pressed;
            if (SubDocumentsPanelVisible)
            {
                subDocuments.SuppressRefresh = false;
                subDocuments.RefreshSubDocuments();
                subDocumentsPane.Focus();
            }
           
            return null;
        }

        private void SubDocumentsPanelVisibleChanged(object sender, EventArgs e)
        {
            RibbonUi.InvalidateControl("SubDocuments");
        }

        private object ExtendedBindingEnabled(RibbonFactoryActionArgs arg)
        {
            return IsDocumentFunctionAssigned("ExtendedBinding");
        }

        public bool ExtendedBindingPanelVisible
        {
            get => (extendedBindingTaskPanel != null) && extendedBindingTaskPanel.Visible;
            set => extendedBindingTaskPanel.Visible = value;
        }

        private object IsExtendedBindingPanelVisible(RibbonFactoryActionArgs arg)
        {
            return ExtendedBindingPanelVisible;
        }

        private object ToggleExtendedBindingPane(RibbonFactoryActionArgs arg)
        {
            ExtendedBindingPanelVisible = arg.Parameter.Pressed;
            if (ExtendedBindingPanelVisible)
            {
                extendedBindingPane.Focus();
            }
            return null;
        }

        private void ExtendedBindingPanelVisibleChanged(object sender, EventArgs e)
        {
            JalneTroWordAddIn.Singleton.Ribbon.InvalidateControl("ExtendedBinding");
        }

        /// <summary>
        /// Shows or hides the document
        /// </summary>
        public override bool ScreenUpdating
        {
            get { return JalneTroWordAddIn.Singleton.WordApplication.ScreenUpdating; }

            set
            {
                try
                {
                    if (JalneTroWordAddIn.Singleton.WordApplication.ScreenUpdating == value) return;
                    JalneTroWordAddIn.Singleton.WordApplication.ScreenUpdating = value;
                }
                catch (Exception ex)
                {
                    Trace.TraceWarning(@"ScreenUpdating error: {0}", ex);
                }
                finally
                {
                    if (value) RibbonUi.Invalidate();
                }
            }
        }

        /// <summary>
        /// Returns SenderType.Word
        /// </summary>
        /// <returns></returns>
        public override SenderType GetApplicationType()
        {
            return SenderType.Word;
        }

        public override JalneTro.AddIn.Shared.Binding.Document GetActiveDocument()
        {
            return Document;
        }

        public override int GetLcid()
        {
            return Document?.GetJalneTroDocumentPart()?.LCID ??
                JalneTroSettingsProvider<JalneTroSettings>.Settings.DefaultDocumentLanguageLcid;
        }

        public override bool GetDesignMode()
        {
            return EvalBindingMode() == JalneTroDocumentModeEnum.EditTemplate;
        }

        public override nint GetActiveOfficeWindow()
        {
            return WindowHandleHelper.GetWindowHandle(Document.WordDocument);
        }

        public override NetOffice.WordApi.Range GetRange()
        {
            return JalneTroWordAddIn.Singleton.WordApplication.ActiveDocument.Application.Selection.Range;
        }

        public override Dispatcher GetUiDispatcher()
        {
            return JalneTroWordAddIn.Singleton.UiDispatcher;
        }

        public CultureInfo UICulture
        {
            get
            {
                AddInBase.SetThreadUILanguage();
                return null;
            }
        }

        private WdProtectionType GetWdProtectionType()
        {
            var result = WdProtectionType.wdNoProtection;
            if (documentProtectionSettings == null || string.IsNullOrEmpty(documentProtectionSettings.ProtectionType) ||
                documentProtectionSettings.ProtectionType == "WdTrackRevisions") 
                return result;

            Enum.TryParse(documentProtectionSettings.ProtectionType, true, out result);
            return result;
        }

        private bool IsProtected()
        {
            return Document.WordDocument.ProtectionType != WdProtectionType.wdNoProtection;
        }

        private bool ProtectionRequired()
        {
            if (documentProtectionSettings == null) 
                return false;

            return GetWdProtectionType() != WdProtectionType.wdNoProtection;
        }

        private void RestoreProtectionAndResumeTracking()
        {
            ResumeTrackRevisions();

            if (ProtectionRequired())
            {
                Protect();
            }
        }

        private void Protect()
        {
            try
            {
                if (IsProtected())
                    return;

                Document.WordDocument.Protect(
                    GetWdProtectionType(),
                    documentProtectionSettings.NoReset,
                    documentProtectionSettings.Password,
                    documentProtectionSettings.UseIrm,
                    documentProtectionSettings.EnforceStyleLock);
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());
            }
        }

        /// <summary>
        /// Unprotect the current document.
        /// </summary>
        /// <param name="suspendTracking">If false, no tracking revision suspend will be applied (default true).</param>
        /// <param name="askForPassword">False, if password should be checked first without using the providing password window (default true).</param>
        /// <param name="showErrorMessageBox">Should a message be displayed if the opening failed (default true)?</param>
        /// <returns></returns>
        private bool Unprotect(bool suspendTracking = true, bool askForPassword = true, bool showErrorMessageBox = true)
        {
            var success = true;

            try
            {
                if (!IsProtected())
                    return true;

                try
                {
                    if (string.IsNullOrEmpty(documentProtectionSettings.Password))
                    {
                        Document.WordDocument.Unprotect();

                    }
                    else
                    {
                        Document.WordDocument.Unprotect(documentProtectionSettings.Password);
                    }
                }
                catch (Exception ex)
                {
                    try
                    {
                        var exception = ex.GetBaseException() as COMException;

                        if (exception == null || exception.ErrorCode != -2146822803 || !askForPassword)
                            throw;

                        var view = new ApplyDocumentProtectionView
                        {
                            ViewViewModel = new ApplyDocumentProtectionViewModel()
                        };


                        if (view.ShowDialog(GetActiveOfficeWindow()) != true)
                        {
                            suspendTracking = false;
                            throw;
                        }

                        documentProtectionSettings.Password = view.ViewViewModel.GetPassword();
                        Document.WordDocument.Unprotect(documentProtectionSettings.Password);
                        return true;
                    }
                    catch 
                    {
                        if (showErrorMessageBox)
                        {
                            MessageBox.Show(JalneTro.AddIn.Shared.Resource.DocumentProtectionError,
                                JalneTro.AddIn.Shared.Resource.MessageBoxDocumentProtectionTitle, MessageBoxButton.OK,
                                MessageBoxImage.Warning);
                        }

                        success = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError(@"Uprotect error: {0}", ex);
                success = false;
            }
            finally
            {
                if (suspendTracking)
                {
                    SuspendTrackRevisions();
                }
            }

            return success;
        }

        private void SuspendTrackRevisions()
        {
            lock (lockTrackRevision)
            {
                if (suspendCountTrackRevision <= 0)
                {
                    try
                    {
#if TRACE
                        Trace.TraceInformation(@"SuspendTrackRevisions");
#endif
                        trackingRevisions = Document.WordDocument.TrackRevisions;
                        var view = Document.WordDocument.ActiveWindow.View;
                        wdRevisionsViewOriginal = view.RevisionsView;

                        Document.SetCustomProperty("OOTrackRevision", trackingRevisions);

                        Document.WordDocument.TrackRevisions = false;
                        view.RevisionsView = wdRevisionsViewOriginal;

                        suspendCountTrackRevision = 1;
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceError(@"SuspendTrackRevisions error: {0}", ex);
                    }
                }
                else
                {
                    suspendCountTrackRevision++;
                }
            }
        }

        private void ResumeTrackRevisions()
        {
            lock (lockTrackRevision)
            {
                suspendCountTrackRevision--;
                if (suspendCountTrackRevision <= 0 && trackingRevisions)
                {
#if TRACE
                    Trace.TraceInformation(@"ResumeTrackRevisions");
#endif
                    Document.WordDocument.TrackRevisions = true;
                    trackingRevisions = false;
                    Document.WordDocument.ActiveWindow.View.RevisionsView = wdRevisionsViewOriginal;

                    if (AddInBase.OfficeVersion.IsOffice2013OrHigher)
                    {
                        // On 2013 there is an additionally WdRevisionsMarkup option.
                        // Changes will not be shown on document if we don't restore these setting.
                        var storedMarkup = Document.GetCustomProperty<string>("OORevisionsMarkup");
                        WdRevisionsMarkup markup;
                        if (!string.IsNullOrEmpty(storedMarkup) && Enum.TryParse(storedMarkup, out markup))
                        {
                            Document.WordDocument.Application.ActiveWindow.View.RevisionsFilter.Markup = markup;
                        }
                    }
                }
            }
        }

        private void InitDocumentProtectionSettings()
        {
            var wordDocument = Document.WordDocument;
            documentProtectionSettings = documentProtectionSettings ?? new DocumentProtectionSettings
            {
                ProtectionType = WdProtectionType.wdNoProtection.ToString(),
                NoReset = true,
                EnforceStyleLock = wordDocument.EnforceStyle,
                Password = string.Empty
            };

            if (wordDocument.ProtectionType != GetWdProtectionType())
            {
                documentProtectionSettings.ProtectionType = wordDocument.ProtectionType.ToString();
            }

            documentProtectionSettings.EnforceStyleLock = wordDocument.EnforceStyle;
        }

        private void ProtectionPrepareDocumentBeforeSave()
        {
            if (ProtectionRequired())
            {
                Protect();
            }
        }

        private static void RefreshWordFields(WordApi.Document document)
        {

            foreach (WordApi.TableOfContents toc in document.TablesOfContents)
            {
                toc.Update();
            }

            foreach (WordApi.TableOfFigures tof in document.TablesOfFigures)
            {
                tof.Update();
            }

            foreach (WordApi.Section section in document.Sections)
            {

                foreach (WordApi.HeaderFooter footer in section.Footers)
                {
                    footer.Range.Fields.Update();
                }

                foreach (WordApi.HeaderFooter header in section.Headers)
                {
                    header.Range.Fields.Update();
                }
                section.Range.Fields.Update();
            }
        }
        /// <summary>
        /// A custom property with a boolean value.
        /// </summary>
        /// <param name="name">document property name</param>
        /// <param name="document">document</param>
        /// <returns>whether the custom property <paramref name="name"/> is set to true</returns>
        private static bool CustomPropertyIsSetTrue(string name, WordApi.Document document)
        {
            return ((NetOffice.OfficeApi.DocumentProperties)document.CustomDocumentProperties).Any(x =>
            {
                if (x.Name == name)
                {
                    var value = x.Value;
                    if (value is bool)
                    {
                        return (bool)value;
                    }
                }

                return false;
            });
        }

        private void CleanTagsNotForCurrentProfile()
        {
            if (JalneTroWordAddIn.Singleton.WordApplication.Visible)
            {
                // When we open the document, it needs to be visible, when start with command line, it will lead that the document is closed
                ScreenUpdating = true;
                GotoOpenAtBookmark();
            }
        }
        #endregion
    }
}
