/*
 * Ribbon callbacks and a handler for incoming XML parts of a Word document wrapper. Getter
 * callbacks report enabled state from flags and assigned document functions, or render a
 * sub-template preview image and label for a gallery index. Action callbacks load protection
 * settings, prepare and unprotect the document, fill DocumentFunctionArgs with one command and
 * pass them to the client service proxy. OnCustomDocumentXmlPartChanged writes each incoming part
 * into the document and applies protection and context settings. For most commands it then queues
 * AfterDocumentPartChangedAction on the UI dispatcher to refresh the ribbon, signing state,
 * revision tracking and document parameters. UpdateRecipientButtons sets the two flags that the
 * next/previous recipient getters read.
 */
namespace JalneTro.AddIn.Word
{
    using JalneTro.AddIn.Shared;
    using JalneTro.AddIn.Shared.Binding;
    using JalneTro.AddIn.Shared.Helper;
    using JalneTro.AddIn.Shared.RibbonFactory;
    using JalneTro.AddIn.Shared.Word;
    using JalneTro.Core.Interfaces;
    using JalneTro.Core.IPC;
    using JalneTro.Core.Print;
    using JalneTro.Core.WaitDialog;
    using JalneTro.DocumentEngine.Documents;
    using JalneTro.Shared;
    using JalneTro.Shared.Contact;
    using JalneTro.Shared.Document;
    using JalneTro.Shared.DocumentFunction;
    using JalneTro.Shared.Helper;
    using ImageConverter = JalneTro.AddIn.Shared.ImageConverter;
    using MessageFilter = JalneTro.AddIn.Shared.MessageFilter;
    using WordApi = NetOffice.WordApi;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Windows.Threading;
    using System.Xml.Linq;
    using System.Xml.XPath;

    public partial class DefaultDocumentAction : DocumentWrapper, IRibbonViewModel, IRegisterRibbonViewModel
    {
        #region SubTemplate Ribbon buttons
        /// <summary>
        /// Draws the gallery image for the sub-template at arg.Parameter.Index onto a 100x100
        /// transparent canvas. When assignedSubTemplates is null, the empty transparent canvas is
        /// returned.
        /// </summary>
        private object SubTemplateItemImage(RibbonFactoryActionArgs arg)
        {
            var bm = new Bitmap(100, 100);
            var graph = Graphics.FromImage(bm);
            graph.Clear(Color.Transparent);

            if (assignedSubTemplates != null)
            {
                var subTemplateList = assignedSubTemplates.ToList();
                // The index is cast to int and used directly on the list. SubTemplateItemLabel
                // uses the same lookup, so the image and the label for one index come from the
                // same entry.
                var selectedTemplate = subTemplateList[(int)arg.Parameter.Index];

                // A new proxy is created for each call, and the preview is fetched by the entry's
                // Key, while the label shows its Value.
                var previewData = new JalneTroClientServiceProxy(this).Service.GetPreviewByPublishedId(selectedTemplate.Key);
                // A missing or empty preview is replaced by a plain white 794x1123 JPEG, so the
                // scaling code below always has an image. Because that image is taller than wide,
                // it takes the first branch.
                if (previewData == null || previewData.Length == 0)
                {
                    //FallBack, display a white image
                    var defaultPreview = new Bitmap(794, 1123);
                    Graphics.FromImage(defaultPreview).Clear(Color.White);
                    var stream = new MemoryStream();
                    defaultPreview.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
                    stream.Position = 0;
                    previewData = stream.ToArray();
                }

                // The bytes are decoded into a Bitmap. A one-pixel black border is drawn onto the
                // preview itself before scaling, ending at Width-1 and Height-1 so it stays inside
                // the image.
                var previewImage = new Bitmap(new MemoryStream(previewData));
                var previewGraph = Graphics.FromImage(previewImage);
                previewGraph.DrawRectangle(new Pen(Color.Black), 0, 0, previewImage.Width - 1, previewImage.Height - 1);

                // High-quality modes are set on both surfaces, so the downscaled draw uses bicubic
                // interpolation.
                graph.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                graph.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graph.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                graph.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                previewGraph.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                previewGraph.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                previewGraph.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                previewGraph.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                // For a portrait or square image, the height is fitted and the image centered
                // horizontally. Example: 794x1123 gives widthToDraw = 79400/1123 = 70 (truncated),
                // drawn at x = (100-70)/2 = 15.
                if (previewImage.Width <= previewImage.Height)
                {
                    var widthToDraw = (int)((previewImage.Width * (double)bm.Height) / previewImage.Height);
                    graph.DrawImage(previewImage, (bm.Width - widthToDraw) / 2, 0, widthToDraw, bm.Height);
                }
                else
                {
                    // For a landscape image, the width is fitted and the image centered
                    // vertically. Example: 1200x800 gives heightToDraw = 80000/1200 = 66, drawn at
                    // y = (100-66)/2 = 17.
                    var heightToDraw = (int)((previewImage.Height * (double)bm.Width) / previewImage.Width);
                    graph.DrawImage(previewImage, 0, (bm.Height - heightToDraw) / 2, bm.Width, heightToDraw);
                }
            }

            // The 100x100 canvas, not the full-size preview, is what gets converted for the
            // ribbon.
            return ImageConverter.Convert(bm);
        }

        /// <summary>
        /// Returns the display text (Value) of the entry at the gallery index, or null when no
        /// sub-templates are assigned.
        /// </summary>
        private object SubTemplateItemLabel(RibbonFactoryActionArgs arg)
        {
            if (assignedSubTemplates == null)
            {
                return null;
            }

            var subTemplateList = assignedSubTemplates.ToList();
            return subTemplateList[(int)arg.Parameter.Index].Value;
        }
        #endregion

        #region Addresses Ribbon buttons

        /// <summary>
        /// Enabled only when the RecipientAddresses function is assigned and UpdateRecipientButtons
        /// found a contact after the selected one.
        /// </summary>
        private object IsNextRecipientAddressEnabled(RibbonFactoryActionArgs arg)
        {
            return IsDocumentFunctionAssigned("RecipientAddresses") && isNextRecipientEnabled;
        }

        /// <summary>
        /// Enabled only when the RecipientAddresses function is assigned and UpdateRecipientButtons
        /// found a contact before the selected one.
        /// </summary>
        private object IsPreviousRecipientAddressEnabled(RibbonFactoryActionArgs arg)
        {
            return IsDocumentFunctionAssigned("RecipientAddresses") && isPrevRecipientEnabled;
        }

        /// <summary>
        /// Depends only on the function assignment, not on the recipient position flags.
        /// </summary>
        private object IsAddressEnabled(RibbonFactoryActionArgs arg)
        {
            return IsDocumentFunctionAssigned("RecipientAddresses");
        }

        /// <summary>
        /// Sends ChangeRecipientAddress. Returns false without sending when preparation or
        /// unprotection fails, and null after sending.
        /// </summary>
        private object GetAddressAction(RibbonFactoryActionArgs arg)
        {
            InitDocumentProtectionSettings();
            // Short-circuits, so Unprotect runs only when PrepareAction succeeded.
            if (!PrepareAction() || !Unprotect())
            {
                return false;
            }

            var documentFunctionArgs = new DocumentFunctionArgs();
            // The args are filled from the document first; only then is the single command set.
            SetDocumentFunctionArgs(documentFunctionArgs, false);
            documentFunctionArgs.Commands = new[] { "ChangeRecipientAddress" };

            new JalneTroClientServiceProxy(this).CommandDelegate(documentFunctionArgs);

            return null;
        }

        /// <summary>
        /// Sends NextRecipientAddressAction. Here the command is set before the args are filled.
        /// Returns true after sending and false when the checks fail.
        /// </summary>
        private object NextRecipientAddressAction(RibbonFactoryActionArgs arg)
        {
            InitDocumentProtectionSettings();
            if (!PrepareAction() || !Unprotect())
            {
                return false;
            }

            var documentFunctionArgs = new DocumentFunctionArgs();
            documentFunctionArgs.Commands = new[] { "NextRecipientAddressAction" };

            SetDocumentFunctionArgs(documentFunctionArgs, false);

            // The document part carried in the args is read, switched to NewDocument binding mode,
            // and written back with UpdateCxml before sending.
            var documentPart = documentFunctionArgs.GetCxml<JalneTroDocumentPart>();
            // set the dialog bindings mode
            documentPart.BindingMode = JalneTroDocumentModeEnum.NewDocument;
            documentFunctionArgs.UpdateCxml(documentPart);

            new JalneTroClientServiceProxy(this).CommandDelegate(documentFunctionArgs);

            return true;
        }

        /// <summary>
        /// Mirrors NextRecipientAddressAction with the PreviousRecipientAddressAction command and
        /// the same binding-mode change.
        /// </summary>
        private object PreviousRecipientAddressAction(RibbonFactoryActionArgs arg)
        {
            InitDocumentProtectionSettings();
            if (!PrepareAction() || !Unprotect())
            {
                return false;
            }

            var documentFunctionArgs = new DocumentFunctionArgs();
            documentFunctionArgs.Commands = new string[] { "PreviousRecipientAddressAction" };

            SetDocumentFunctionArgs(documentFunctionArgs, false);

            var documentPart = documentFunctionArgs.GetCxml<JalneTroDocumentPart>();
            // set the dialog bindings mode
            documentPart.BindingMode = JalneTroDocumentModeEnum.NewDocument;
            documentFunctionArgs.UpdateCxml(documentPart);

            new JalneTroClientServiceProxy(this).CommandDelegate(documentFunctionArgs);

            return true;
        }

        #endregion

        #region Document parameters Ribbon buttons

        /// <summary>
        /// Reports the isDocumentParameterEnabled flag with no function-assignment check.
        /// </summary>
        private object DocumentParameterEnabled(RibbonFactoryActionArgs arg)
        {
            return isDocumentParameterEnabled;
        }

        /// <summary>
        /// Sends ChangeDocumentParameter and returns true, or false when preparation or
        /// unprotection fails.
        /// </summary>
        private object DocumentParameterAction(RibbonFactoryActionArgs arg)
        {
            InitDocumentProtectionSettings();
            if (!PrepareAction() || !Unprotect())
            {
                return false;
            }

            // lastAction is stamped only after both checks pass, just before the args are built.
            lastAction = DateTime.Now;
            var documentFunctionArgs = new DocumentFunctionArgs();
            SetDocumentFunctionArgs(documentFunctionArgs, false);
            documentFunctionArgs.Commands = new[] { "ChangeDocumentParameter" };

            new JalneTroClientServiceProxy(this).CommandDelegate(documentFunctionArgs);

            return true;
        }

        #endregion

        #region EditLabels Ribbon buttons

        /// <summary>
        /// Enabled only when the LabelData document function is assigned.
        /// </summary>
        private object IsEditLabelsEnabled(RibbonFactoryActionArgs arg)
        {
            return IsDocumentFunctionAssigned("LabelData");
        }

        /// <summary>
        /// Sends EditLabels. When EditLabels appears in the incoming commands,
        /// OnCustomDocumentXmlPartChanged stops the wait dialog instead of running the after-change
        /// UI update.
        /// </summary>
        private object GetEditLabelsAction(RibbonFactoryActionArgs arg)
        {
            InitDocumentProtectionSettings();
            if (!PrepareAction() || !Unprotect())
            {
                return false;
            }

            var documentFunctionArgs = new DocumentFunctionArgs();
            SetDocumentFunctionArgs(documentFunctionArgs, false);
            documentFunctionArgs.Commands = new[] { "EditLabels" };

            new JalneTroClientServiceProxy(this).CommandDelegate(documentFunctionArgs);

            return null;
        }
        #endregion

        #region EditAdressCover Ribbon buttons

        /// <summary>
        /// Sends EditAddressCover. Like EditLabels, this command is in the list that ends the wait
        /// dialog straight away when parts come back.
        /// </summary>
        private object GetEditAddressCoverAction(RibbonFactoryActionArgs arg)
        {
            InitDocumentProtectionSettings();
            if (!PrepareAction() || !Unprotect())
            {
                return false;
            }

            var documentFunctionArgs = new DocumentFunctionArgs();
            SetDocumentFunctionArgs(documentFunctionArgs, false);
            documentFunctionArgs.Commands = new[] { "EditAddressCover" };

            new JalneTroClientServiceProxy(this).CommandDelegate(documentFunctionArgs);

            return null;
        }
        /// <summary>
        /// Reports the isAddressCoverEnabled flag with no function-assignment check.
        /// </summary>
        private object IsEditAddressCoverEnabled(RibbonFactoryActionArgs arg)
        {
            return isAddressCoverEnabled;
        }
        #endregion

        #region OnProperyChanged
        /// <summary>
        /// Replaces the stored profile list. SelectedProfileIndex is the position of the profile
        /// whose Id matches CurrentProfileId, or -1 when none matches.
        /// </summary>
        public override void OnProfileListChanged(ProfileListChangeArgs profileListChangeArgs)
        {
            profiles = profileListChangeArgs.Profiles;
            SelectedProfileIndex = profiles.FindIndex(x => x.Id == profileListChangeArgs.CurrentProfileId);

            // The menu refresh is queued with BeginInvoke, so this method returns without waiting
            // for the ribbon.
            DispatcherExtensions.BeginInvoke(GetUiDispatcher(), new Action(() => RibbonUi.InvalidateControl("ProfileSelectionMenu")));
        }
        #endregion


        #region onAction

        /// <summary>
        /// Call ChangeSigner
        /// </summary>
        private void ChangeSigner()
        {
            // Unlike the ribbon actions, this needs only a successful Unprotect; it skips
            // InitDocumentProtectionSettings and PrepareAction.
            if (Unprotect() == false)
            {
                return;
            }

            var documentFunctionArgs = new DocumentFunctionArgs();
            SetDocumentFunctionArgs(documentFunctionArgs, false);
            documentFunctionArgs.Commands = new[] { "ChangeSigner" };
            new JalneTroClientServiceProxy(this).CommandDelegate(documentFunctionArgs);
        }

        /// <summary>
        /// Call ChangeProfileData
        /// </summary>
        private void ChangeProfile()
        {
            // Follows the same Unprotect-only gate as ChangeSigner, but sends ChangeProfileData.
            if (Unprotect() == false)
            {
                return;
            }

            var documentFunctionArgs = new DocumentFunctionArgs();
            SetDocumentFunctionArgs(documentFunctionArgs, false);
            documentFunctionArgs.Commands = new[] { "ChangeProfileData" };
            new JalneTroClientServiceProxy(this).CommandDelegate(documentFunctionArgs);
        }

        #endregion

        #region OnEvent

        #region OnCustomDocumentXmlPartChanged
        /// <summary>
        /// Applies returned parts and settings for the given commands. waitDialogIsRunning decides
        /// how the method ends. While it is false, the finally block restores protection and stops
        /// the wait dialog. When it is true, both are left as they are and the queued UI update
        /// runs instead.
        /// </summary>
        public override void OnCustomDocumentXmlPartChanged(string[] cxmPart, string[] commands, IDictionary<string, string> settings, bool cancel)
        {
            // Commands are logged joined with a trailing comma, e.g. {"Print","RefreshData"} gives
            // "Print,RefreshData,", and null gives an empty string.
            Trace.TraceInformation("OnCustomDocumentXmlPartChanged called: {0}", commands == null ? "" : commands.Aggregate("", (x, y) => x + y + ","));
            // Starting as false means an early return or exception before a JalneTroDocumentPart
            // is handled still ends with protection restored and the dialog stopped.
            var waitDialogIsRunning = false;

            try
            {
                // On cancel, the dialog is stopped here and again in finally, since the flag is
                // still false, and protection is restored there too.
                if (cancel)
                {
                    WaitDialogController.Stop(true, true);
                    return;
                }

                // When unprotecting fails, no part is written, but the finally block still runs
                // its restore and stop.
                if (!Unprotect())
                {
                    Trace.TraceInformation("OnCustomDocumentXmlPartChanged: Unprotect document failed");
                    return;
                }

                ((WordApi._Document)Document.WordDocument).TrackRevisions = ((WordApi._Document)Document.WordDocument).TrackRevisions;

                new MessageFilter().RegisterFilter();

                // The wait dialog is shown over the active Office window and may stay up after
                // this method returns.
                WaitDialogController.Start(JalneTro.AddIn.Shared.Resource.WaitDialogMessageRefreshDocument, GetActiveOfficeWindow(), false);

                // Each part is dispatched on its root's local name. Roots that are null or
                // unmatched are skipped. Malformed XML makes XDocument.Parse throw, which skips
                // all remaining parts and settings through the outer catch.
                foreach (var part in cxmPart)
                {
                    var doc = XDocument.Parse(part);
                    if (doc.Root == null)
                    {
                        continue;
                    }

                    var rootname = doc.Root.Name.LocalName;
                    Trace.TraceInformation("OnCustomDocumentXmlPartChanged: Updating part '{0}'", rootname);
                    switch (rootname)
                    {
                        case "JalneTroDocumentPart":
                            ((OfficeBase)Document).SetCustomXmlPart(part, "http://schema.jalnetro.com/JalneTroDocumentPart/1");
                            // Only this case sets the flag. It is true when commands is null or
                            // holds none of the listed commands, e.g. {"Finalize"} gives true and
                            // {"Print"} gives false. If several such parts arrive, the last one
                            // decides.
                            waitDialogIsRunning = commands == null || !(commands.Contains("RefreshData") || commands.Contains("DocumentSaved") || commands.Contains("EditLabels") || commands.Contains("EditAddressCover") || commands.Contains("SendEmail") || commands.Contains("Print") || commands.Contains("ARTSUpdateCommand") || commands.Contains("DynamicsCRMUpdateCommand"));
                            break;
                        case "DocumentFunctionSavePart":
                            ((OfficeBase)Document).SetJalneTroDocumentPart(((OfficeBase)Document).ConvertJalneTroCustomXmlPart<DocumentFunctionSavePart>(part));
                            break;
                        // The recipient flags are updated at once from the converted part. Storing
                        // the part is queued on the UI dispatcher and may happen after this method
                        // returns.
                        case "JalneTroContactsPart":
                            var contactsPart = ((OfficeBase)Document).ConvertJalneTroCustomXmlPart<JalneTroContactsPart>(part);
                            UpdateRecipientButtons(contactsPart);

                            DispatcherExtensions.BeginInvoke(GetUiDispatcher(), new Action(() =>
                            {
                                ((OfficeBase)Document).SetJalneTroDocumentPart(contactsPart);
                            }));
                            break;
                        case "JalneTroPrintDefinitionPart":
                            var printDefinitionPart = ((OfficeBase)Document).ConvertJalneTroCustomXmlPart<JalneTroPrintDefinitionPart>(part);
                            ((OfficeBase)Document).SetJalneTroDocumentPart(printDefinitionPart);
                            break;
                        // The theme is applied only if the file at ThemePath exists. A missing
                        // ThemePath element makes .Value throw; that is caught and logged here, so
                        // later parts are still processed.
                        case "ThemeSwitcher":
                            try
                            {
                                if (File.Exists(doc.XPathSelectElement("/ThemeSwitcher/ThemePath").Value))
                                {
                                    ((WordApi._Document)Document.WordDocument).ApplyDocumentTheme(doc.XPathSelectElement("/ThemeSwitcher/ThemePath").Value);
                                }
                            }
                            catch (Exception e)
                            {
                                Trace.TraceError("Could not switch theme. Exception: {0}\n{1}", e.ToMessageStack(), e.ToFullStackTrace());
                            }

                            break;
                        // Builds a name-to-value map from op:property elements. Elements with a
                        // missing or empty name attribute, or with no bool, int or lpwstr child,
                        // are skipped. The elapsed time is logged.
                        case "Properties":
                            try
                            {
                                var customPropertyStopWatch = new Stopwatch();
                                customPropertyStopWatch.Start();
                                var nsmgr = XmlHelper.CreateNamespaceManager();
                                var properties = new Dictionary<string, object>();
                                foreach (var node in doc.XPathSelectElements("//op:property", nsmgr))
                                {
                                    var nameAttribute = node.Attribute("name");
                                    if (nameAttribute == null || string.IsNullOrEmpty(nameAttribute.Value))
                                    {
                                        continue;
                                    }

                                    var boolVal = node.XPathSelectElement("vt:bool", nsmgr);
                                    var intVal = node.XPathSelectElement("vt:int", nsmgr);
                                    var stringVal = node.XPathSelectElement("vt:lpwstr", nsmgr);

                                    object objectVal = null;

                                    // When several typed children exist, bool wins over int, and
                                    // int over lpwstr.
                                    if (boolVal != null)
                                    {
                                        // bool.Parse accepts only true/false (case-insensitive). A
                                        // value like "1" throws and ends the whole Properties case
                                        // before any property is written.
                                        objectVal = bool.Parse(boolVal.Value);
                                    }
                                    else if (intVal != null)
                                    {
                                        objectVal = int.Parse(intVal.Value);
                                    }
                                    else if (stringVal != null)
                                    {
                                        objectVal = stringVal.Value;
                                    }

                                    if (objectVal != null)
                                    {
                                        // The indexer is used, so a repeated name overwrites the
                                        // earlier value instead of throwing.
                                        properties[nameAttribute.Value] = objectVal;
                                    }

                                }

                                // All collected properties are written in one call after the loop,
                                // so a parse failure writes none of them.
                                Document.UpdateCustomProperties(properties);

                                customPropertyStopWatch.Stop();
                                Trace.TraceInformation("OnCustomDocumentXmlPartChanged: Update custom document properties took {0} milliseconds", customPropertyStopWatch.ElapsedMilliseconds);
                            }
                            catch (Exception e)
                            {
                                Trace.TraceError("Error updating custom document properties: {0}", e.ToString());
                            }

                            break;
                    }
                }

                //Protection Settings
                if (settings != null && settings.ContainsKey("protection"))
                {
                    try
                    {
                        // A null result leaves the previous settings and tracking state unchanged.
                        var protectionSettings = XmlHelper.DeserializeNotStrict<DocumentProtectionSettings>(settings["protection"]);
                        if (protectionSettings != null)
                        {
                            Trace.TraceInformation("OnCustomDocumentXmlPartChanged: Updating protection settings");

                            // Tracking transitions are checked only when earlier settings exist;
                            // the first settings received are just stored. Tracking on with
                            // WdNoProtection turns it off. Tracking on with a changed markup
                            // stores the new markup. Tracking off with WdTrackRevisions turns it
                            // on and stores the markup.
                            if (documentProtectionSettings != null)
                            {
                                if (trackingRevisions && protectionSettings.ProtectionType == "WdNoProtection")
                                {
                                    trackingRevisions = false;
                                    Document.SetCustomProperty("OOTrackRevision", false);
                                }
                                else if (trackingRevisions && protectionSettings.RevisionsMarkup != documentProtectionSettings.RevisionsMarkup)
                                {
                                    Document.SetCustomProperty("OORevisionsMarkup", protectionSettings.RevisionsMarkup);
                                }
                                else if (!trackingRevisions && protectionSettings.ProtectionType == "WdTrackRevisions")
                                {
                                    trackingRevisions = true;
                                    Document.SetCustomProperty("OOTrackRevision", true);
                                    Document.SetCustomProperty("OORevisionsMarkup", protectionSettings.RevisionsMarkup);
                                }
                            }

                            // The new settings replace the old ones whichever branch ran, and
                            // AfterDocumentPartChangedAction later reapplies them for signed
                            // documents.
                            documentProtectionSettings = protectionSettings;
                        }
                    }
                    catch (Exception e)
                    {
                        Trace.TraceError("Error deserializing protection settings: {0}", e);
                    }
                }

                //DocumentContext
                if (settings != null && settings.ContainsKey("DocumentContext"))
                {
                    // A present key with a null or empty value removes the property. A missing key
                    // leaves the property untouched.
                    if (string.IsNullOrEmpty(settings["DocumentContext"]))
                    {
                        Document.RemoveCustomProperty("OODocumentContext");
                    }
                    else
                    {
                        Document.SetCustomProperty("OODocumentContext", settings["DocumentContext"]);
                    }
                }

                if (waitDialogIsRunning)
                {
                    // Screen updating is switched off before the controls and UI are refreshed.
                    ScreenUpdating = false;
                    Trace.TraceInformation("OnCustomDocumentXmlPartChanged: Updating controls and ui");

                    var uiDispatcher = GetUiDispatcher();

                    // Finalize and DeFinalize skip the extended-binding refresh. If DeFinalize is
                    // present, the action runs in its de-finalize mode, even when Finalize is also
                    // listed.
                    if (commands != null && (commands.Contains("Finalize") || commands.Contains("DeFinalize")))
                    {
                        Trace.TraceInformation("OnCustomDocumentXmlPartChanged: Starting execution of AfterDocumentPartChanged");
                        AfterDocumentPartChangedAction(uiDispatcher, commands.Contains("DeFinalize"));
                    }
                    else
                    {
                        // Otherwise, a missing part or an empty ExtendedBindings list runs the
                        // action directly. Any binding defers it as the callback of
                        // BindScriptingControls.
                        var extendedBindingPart = ((OfficeBase)Document).GetJalneTroCustomXmlPart<JalneTroExtendedBindingPart>();
                        if (extendedBindingPart == null || extendedBindingPart.ExtendedBindings.Count == 0)
                        {
                            Trace.TraceInformation("OnCustomDocumentXmlPartChanged: No extended binding -> starting execution of AfterDocumentPartChanged");
                            AfterDocumentPartChangedAction(uiDispatcher);
                        }
                        else
                        {
                            Trace.TraceInformation("OnCustomDocumentXmlPartChanged: Starting update of extended bindings");

                            Document.BindScriptingControls(() => AfterDocumentPartChangedAction(uiDispatcher));
                        }
                    }
                }

                ((WordApi._Document)Document.WordDocument).TrackRevisions = ((WordApi._Document)Document.WordDocument).TrackRevisions;
            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown, and the finally block still runs.
                Trace.TraceError("OnCustomDocumentXmlPartChanged error: {0}", e);
            }
            finally
            {
                // When the flag is true, protection and the wait dialog are not handled here.
                if (!waitDialogIsRunning)
                {
                    RestoreProtectionAndResumeTracking();
                    WaitDialogController.Stop(true, true);
                }

                // DocumentSaved raises DataRefreshFinished even after a cancel, a failed unprotect
                // or an exception.
                if (commands != null && commands.Contains("DocumentSaved"))
                {
                    Trace.TraceInformation("OnCustomDocumentXmlPartChanged: Data refresh finished");
                    DataRefreshFinished(this, EventArgs.Empty);
                }
            }

            Trace.TraceInformation("OnCustomDocumentXmlPartChanged finished");
        }

        /// <summary>
        /// Actions that should happen after letter data of document was changed.
        /// </summary>
        /// <param name="uiDispatcher">The UI dispatcher on which this method must be executed.</param>
        /// <param name="isInvokedByDeFinalizeAction">if set to <c>true</c> the function is invoked by DeFinalizeAction.</param>
        private void AfterDocumentPartChangedAction(Dispatcher uiDispatcher, bool isInvokedByDeFinalizeAction = false)
        {
            // The whole body is queued on the UI dispatcher, so the caller returns before it runs.
            // The ribbon is refreshed first and the AfterDocumentPartChanged event is raised last.
            DispatcherExtensions.BeginInvoke(uiDispatcher, new Action(() =>
            {
                Trace.TraceInformation("AfterDocumentPartChangedAction: Started execution on UI thread");

                //Update ribbon
                if (RibbonUi != null)
                {
                    // The named ribbon control is invalidated first, then the whole ribbon.
                    RibbonUi.InvalidateControl(RibbonId.RibbonControlId);
                    RibbonUi.Invalidate();
                }

                ExtendedBindingHelper.ValidateAllScriptingControls(Document);

                if (IsDocumentFunctionAssigned(DocumentFunctionCode.PrintCopyOption))
                {
                    // Content controls are re-enabled only when ApplyPrintOption returns a count
                    // above zero.
                    var count = ApplyPrintOption();
                    if (count > 0)
                    {
                        Document.EnableContentControls();
                    }
                }

                // Assign the updated custom properties to the document.
                var jalneTroDocument = ((OfficeBase)Document).GetJalneTroCustomXmlPart<JalneTroDocumentPart>() ?? new JalneTroDocumentPart();
                // The custom properties are rebuilt from the stored document part, or from an
                // empty part when none is stored, so jalneTroDocument is not null below.
                Document.UpdateCustomProperties(Document.BuildCustomProperties(jalneTroDocument));

                if (isInvokedByDeFinalizeAction == false)
                {
                    // A missing Signing_State property skips this block. When the Shows_Signed bit
                    // is set, the undo stack is cleaned up and the stored protection settings are
                    // reapplied. If the document is protected, that protection is first removed
                    // and undo/redo cleared.
                    var signingStateValue = Document.GetCustomProperty<int?>("Signing_State");
                    if (signingStateValue != null)
                    {
                        var signingState = (Signing_State_Bits)Enum.ToObject(typeof(Signing_State_Bits), signingStateValue);

                        if ((signingState & Signing_State_Bits.Signing_State_Shows_Signed) != 0)
                        {
                            ThisApplication.CleanupUndoStack();

                            if (IsProtected())
                            {
                                //The document is signed, remove temporary protection
                                Document.RemoveDocumentProtection();
                                ClearUndoRedo();
                            }

                            // (re-)apply document settings
                            Document.SetDocumentSettings(false, documentProtectionSettings);
                        }
                    }
                }
                else
                {
                    // no document settings applied and document not protected (important because of e.g. revisions)
                    Document.SetDocumentSettings(false);
                }

                // Revision tracking is switched back on only while trackingRevisions is set and
                // the document is unprotected or protected for tracked changes only.
                if (trackingRevisions && (IsProtected() == false || ((WordApi._Document)Document.WordDocument).ProtectionType == WordApi.Enums.WdProtectionType.wdTrackedOnly))
                {
                    ((WordApi._Document)Document.WordDocument).TrackRevisions = true;
                }

                // Apply the restrictions from the UD_SET_DOCUMENT_PARAMETERS (e.g. read only page range/conten controls).
                if (isInvokedByDeFinalizeAction == false)
                {
                    // Stored document parameters are applied when present. Since jalneTroDocument
                    // is not null here, a part without them goes to SetDocumentParameters.
                    var documentParameters = jalneTroDocument?.DocumentParameters;
                    if (documentParameters != null)
                    {
                        Document.ApplyDocumentParameters(documentParameters);
                    }
                    else if (jalneTroDocument != null)
                    {
                        Document.SetDocumentParameters(jalneTroDocument, false);
                    }
                }
                else
                {
                    // In the DeFinalize path, document parameters are removed instead of applied.
                    Document.RemoveDocumentParameters();
                }

                // The execution-running marker is cleared before subscribers are told about the
                // change. With no subscribers, the null-conditional call does nothing.
                Document.RemoveCustomProperty(DocPropConstants.DocumentFunctionExecutionRunning);

                // Subscribers receive the document's ServerFilename in the event args.
                AfterDocumentPartChanged?.Invoke(this, new DocumentEventArgs() { FileName = Document.ServerFilename });
            }));
        }
        #endregion

        /// <summary>
        /// Sets the next/previous flags only for a multi-letter part with at least one contact and
        /// a selected one; the first selected contact counts. Example: with three contacts and
        /// index 0, next is true and previous false; with index 2, the reverse. In every other case
        /// both flags are false.
        /// </summary>
        private void UpdateRecipientButtons(JalneTroContactsPart contactsPart)
        {
            if (contactsPart != null && contactsPart.IsMultiLetter && contactsPart.Contacts.Count != 0)
            {
                var selectedContact = contactsPart.Contacts.FirstOrDefault(x => x.Selected);
                if (selectedContact != null)
                {
                    var selectedIndex = contactsPart.Contacts.IndexOf(selectedContact);
                    isNextRecipientEnabled = selectedIndex < contactsPart.Contacts.Count - 1;
                    isPrevRecipientEnabled = selectedIndex > 0;
                    return;
                }
            }

            isNextRecipientEnabled = false;
            isPrevRecipientEnabled = false;
        }

        #endregion
    }
}
