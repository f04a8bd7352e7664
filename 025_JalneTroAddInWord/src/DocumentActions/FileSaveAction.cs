/*
 * Drives Word's Save buttons on the ribbon and the Save hotkey from save configurations that
 * arrive with the document's basic data. While no file exists at the document's name, saving goes
 * through a chosen configuration. That configuration's file name and folder come from explicit
 * values or from nodes of the document's custom XML part, and are proposed in Word's Save As
 * dialog. Once the file exists on disk, every save path falls back to a plain Document.Save. The
 * ribbon shows either one Save button or a menu of options, depending on how many configurations
 * there are. Both controls are invalidated after new data and after saving, so Office queries
 * their callbacks again.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Enums;
using NetOffice.WordApi;
using NetOffice.WordApi.Enums;
using JalneTro.AddIn.Shared;
using JalneTro.AddIn.Shared.Helper;
using JalneTro.AddIn.Word.Misc;
using JalneTro.Core.Helper;
using JalneTro.Core.Interfaces;
using JalneTro.Shared.Document;
using JalneTro.Shared.Helper;
using JalneTro.UI.Components.Shared.MessageBox;
using JalneTro.Controls.Helper;
using ImageConverter = JalneTro.AddIn.Shared.ImageConverter;
using RibbonFactory = JalneTro.AddIn.Shared.RibbonFactory;

namespace JalneTro.AddIn.Word.DocumentActions
{
    class FileSaveAction : BaseDocAction
    {
        #region Constructor

        /// <summary>
        /// Set by OnDocumentBasicData and null until then; the visibility and label callbacks treat
        /// null like an empty list.
        /// </summary>
        private SaveConfiguration[] _saveConfigurations;
        /// <summary>
        /// Bitmaps decoded from each configuration's base64 Icon, indexed like _saveConfigurations;
        /// an entry stays null when its configuration has no icon.
        /// </summary>
        private Bitmap[] _cachedImages;

        public FileSaveAction(Document document, IRibbonUI ribbonUI):base(document, ribbonUI) {}

        #endregion

        #region Callback-Registration

        /// <summary>
        /// Binds ribbon control ids and callback names to handlers: the three single-save buttons
        /// share OnSingleSave, and the FileSaveOption entries are the buttons emitted by
        /// GetFileSaveOptionsContent.
        /// </summary>
        internal void RegisterCallbacks(RibbonFactory.IRibbonInvoker invoker)
        {
            invoker.AddCallback("FileSaveMinimal", "OnAction", OnSingleSave);
            invoker.AddCallback("FileSaveDesign", "OnAction", OnSingleSave);
            invoker.AddCallback("FileSave", "OnAction", OnSingleSave);
            invoker.AddCallback("FileSave", "GetVisible", IsSingleSaveVisible);
            invoker.AddCallback("FileSave", "GetControlImage", GetSingleSaveImage);
            invoker.AddCallback("FileSave", "GetItemLabel", GetSingleLabel);

            invoker.AddCallback("FileSaveOptions", "GetContent", GetFileSaveOptionsContent);
            invoker.AddCallback("FileSaveOptions", "GetVisible", IsFileSaveOptionsVisible);
            invoker.AddCallback("FileSaveOptions", "GetControlImage", args =>
                                                                      ImageConverter.Convert(JalneTro.AddIn.Shared.Resource.FileSaveImage));
            invoker.AddCallback("FileSaveOptions", "GetItemLabel", args => JalneTro.AddIn.Shared.Resource.FileSaveLabel);
            invoker.AddCallback("FileSaveOption", "GetControlImage", GetFileSaveOptionImage);
            invoker.AddCallback("FileSaveOption", "OnAction", FileSaveOptionOnAction);
        }

        /// <summary>
        /// The first configuration's display name is shown only while no file exists on disk; in
        /// every other case, including an empty name, the generic save label is shown.
        /// </summary>
        private object GetSingleLabel(RibbonFactory.RibbonFactoryActionArgs arg)
        {
            if (!FileHasSaveLocation())
            {
                if (_saveConfigurations?.Length > 0)
                {
                    var label = _saveConfigurations[0].DisplayName;
                    if (!string.IsNullOrEmpty(label))
                    {
                        return label;
                    }
                }
            }
            return JalneTro.AddIn.Shared.Resource.FileSaveLabel;
        }

        /// <summary>
        /// The menu shows only for a document without a file and with two or more configurations;
        /// IsSingleSaveVisible returns exactly the opposite, so one of the two controls is visible
        /// at a time.
        /// </summary>
        private object IsFileSaveOptionsVisible(RibbonFactory.RibbonFactoryActionArgs arg)
        {

            if (FileHasSaveLocation()) return false;

            return !IsNoOrSingleSaveLocation;
        }

        /// <summary>
        /// The test is whether a file exists at the document's full name, so a document whose file
        /// is not on disk counts as having no save location.
        /// </summary>
        private bool FileHasSaveLocation()
        {
            return File.Exists(Document.FullName);
        }

        /// <summary>
        /// True when the configurations are null, empty or a single entry; for example 0 or 1 gives
        /// true and 2 gives false.
        /// </summary>
        private bool IsNoOrSingleSaveLocation => (_saveConfigurations?.Length ?? 0) <= 1;

        /// <summary>
        /// Each button's tag carries its configuration index, which FileSaveOptionOnAction and
        /// GetFileSaveOptionImage parse back. The display name is XML-escaped for the attribute.
        /// </summary>
        private object GetFileSaveOptionsContent(RibbonFactory.RibbonFactoryActionArgs arg)
        {
            var xml = new StringBuilder(@"<menu xmlns=""http://schemas.microsoft.com/office/2006/01/customui"">");
            for (int index = 0; index < _saveConfigurations.Length; index++)
            {
                var config = _saveConfigurations[index];
                // For index 2 and the name "A & B", this yields id FileSaveOption-2, label "A
                // &amp; B" and tag 2.
                xml.AppendLine(string.Format(@"<button id=""FileSaveOption-{0}"" label=""{1}"" onAction=""OnAction"" getImage=""GetControlImage"" tag=""{2}""/>", index, System.Security.SecurityElement.Escape(config.DisplayName), index));
            }
            xml.AppendLine("</menu>");
            return xml.ToString();
        }
        /// <summary>
        /// The file check is repeated at click time, so a document saved meanwhile is saved in
        /// place; a tag that does not parse as an int does nothing.
        /// </summary>
        private object FileSaveOptionOnAction(RibbonFactory.RibbonFactoryActionArgs arg)
        {
            if (FileHasSaveLocation())
                NormalSave();
            else
            {
                if (int.TryParse(arg.Tag, out int value))
                {
                    SaveViaSaveLocation(value);
                }
            }
            return null;
        }

        /// <summary>
        /// Proposes a folder and file name for the Save As dialog from the chosen configuration.
        /// First throws if the document carries no JalneTro custom XML part.
        /// </summary>
        private void SaveViaSaveLocation(int index)
        {
            FileDialog fileDialog = Application.FileDialog(MsoFileDialogType.msoFileDialogSaveAs);
            fileDialog.AllowMultiSelect = false;
            var config = _saveConfigurations[index];
            var document = Document.CustomXMLParts.First(x => x.NamespaceURI == JalneTroDocumentPart.Namespace).XML;
            var part = XmlHelper.DeserializeNotStrict<JalneTroDocumentPart>(document);
            // Sections are created on the deserialized part before its nodes are searched by
            // element id below.
            part.CreateSections();

            var filename = GetExplicitValueOrValueFromPart(part, config.FileName, config.FileNameElement);
            var path = GetExplicitValueOrValueFromPart(part, config.Path, config.PathElement);
            
            if (!string.IsNullOrEmpty(filename))
            {
                // Forces the docx extension: "Report" becomes "Report.docx" and "Report.txt" also
                // becomes "Report.docx".
                filename = Path.ChangeExtension(filename, "docx");
            }
            // Uses whatever is available: folder and name give a full path, and a folder alone or
            // a name alone is proposed as it is; with neither, the dialog keeps its default.
            if (!string.IsNullOrEmpty(path) && !string.IsNullOrEmpty(filename))
            {
                fileDialog.InitialFileName = Path.Combine(path, filename);
            }
            else if (!string.IsNullOrEmpty(path))
            {
                fileDialog.InitialFileName = path;
            }
            else if (!string.IsNullOrEmpty(filename))
            {
                fileDialog.InitialFileName = filename;
            }

            // Show returns -1 when the user confirms, and Execute then saves under the chosen
            // name. The ribbon is refreshed because a file now exists, so the controls switch to
            // plain saving. Cancelling changes nothing.
            var result = fileDialog.Show();
            if (result == -1)
            {
                fileDialog.Execute();
                RefreshRibbon();
            }
        }

        /// <summary>
        /// A non-blank explicit value wins. Otherwise the element id is looked up in the part and
        /// its node value is returned. The result is null when no node matches or neither input is
        /// set.
        /// </summary>
        private string GetExplicitValueOrValueFromPart(JalneTroDocumentPart part, string explicitValue, string elementId)
        {
            if (!string.IsNullOrWhiteSpace(explicitValue))
            {
                return explicitValue;
            }
            if (!string.IsNullOrWhiteSpace(elementId))
            {
                return part.FindNode(elementId)?.GetValue();
            }

            return null;
        }

        private object GetFileSaveOptionImage(RibbonFactory.RibbonFactoryActionArgs arg)
        {
            // The cache is rebuilt from the current configurations before the lookup; a tag that
            // is not a number gets the generic image.
            InitImages();
            if (!int.TryParse(arg.Tag, out int tagIndex))
                return JalneTro.AddIn.Shared.Resource.FileSaveImage;
            return GetCachedImage(tagIndex);
        }

        private void InitImages()
        {
            if (_saveConfigurations != null)
            {

                // One slot per configuration, so menu tags and hotkey button indexes address the
                // same positions.
                _cachedImages = new Bitmap[_saveConfigurations.Length];
                for (var index = 0; index < _saveConfigurations.Length; index++)
                {
                    var config = _saveConfigurations[index];
                    if (!string.IsNullOrWhiteSpace(config.Icon))
                    {
                        // An Icon that is not valid base64 makes Convert.FromBase64String throw a
                        // FormatException.
                        var data = Convert.FromBase64String(config.Icon);
                        using (var ms = new MemoryStream(data)){
                            _cachedImages[index] = new Bitmap(ms);
                        } 
                    }
                }
                
            }
        }

        /// <summary>
        /// A saved document shows the generic icon; an unsaved one shows the icon of configuration
        /// 0, the one OnSingleSave would use.
        /// </summary>
        private object GetSingleSaveImage(RibbonFactory.RibbonFactoryActionArgs arg)
        {
            if (FileHasSaveLocation())
                return ImageConverter.Convert(JalneTro.AddIn.Shared.Resource.FileSaveImage);

            InitImages();
            return GetCachedImage(0);
        }

        private object GetCachedImage(int i)
        {
            // Falls back to the generic image when the index lies beyond the cache and when that
            // configuration had no icon; for example index 3 with 2 cached images gives the
            // generic image.
            var result = ((_cachedImages?.Length > i) ? _cachedImages[i] : null) ?? JalneTro.AddIn.Shared.Resource.FileSaveImage;
            return ImageConverter.Convert(result);
        }

        private object IsSingleSaveVisible(RibbonFactory.RibbonFactoryActionArgs arg)
        {

            if (FileHasSaveLocation()) return true;

            return IsNoOrSingleSaveLocation;
        }

        /// <summary>
        /// With at least one configuration and no file on disk, configuration 0 drives the Save As
        /// dialog. Otherwise it saves in place. The argument is not read, so the hotkey passes
        /// null.
        /// </summary>
        private object OnSingleSave(RibbonFactory.RibbonFactoryActionArgs arg)
        {
            if (_saveConfigurations?.Any() == true && !FileHasSaveLocation())
            {
                SaveViaSaveLocation(0);
            }
            else
            {
                NormalSave();
            }
            return null;
        }

        private void NormalSave()
        {
            try
            {
                Document.Save();
            }
            catch (COMException e)
            {
                // Only this one COM error code is handed to the locked-file message. Other COM
                // errors and all other exceptions are traced, so a failed save never escapes to
                // the ribbon.
                if (e.ErrorCode == -2147467259)
                {
                    ErrorHelper.ShowErrorMessageIfFileWasLocked(e);
                }
                else
                {
                    Trace.TraceError(@"Error saving file: {0}",e);
                }
            }
            catch (Exception e)
            {
                Trace.TraceError(@"Error saving file: {0}", e);
            }
        }

        #endregion

        #region Workflows

        /// <summary>
        /// Replaces the configurations and clears the image cache, so icons are decoded again from
        /// the new list before the controls are re-queried.
        /// </summary>
        internal void OnDocumentBasicData(DocumentBasicData basicData)
        {
            _saveConfigurations = basicData.SaveConfigurations.ToArray();
            _cachedImages = null;
            RefreshRibbon();
        }

        /// <summary>
        /// Invalidating makes Office call the get-callbacks of both controls again, so visibility,
        /// label and image follow the current configurations and file state.
        /// </summary>
        private void RefreshRibbon()
        {
            RibbonUI.InvalidateControl("FileSave");
            RibbonUI.InvalidateControl("FileSaveOptions");
        }

        internal void OnDocumentAfterSave()
        {
            RefreshRibbon();
        }

        internal void InitHotKeys(HotkeyBindings hotkeyBindings)
        {
            // Reads the key combination Word binds to its FileSave command; the same combination
            // is registered only if it converts successfully.
            var (success, modifier, key) = Application.KeysBoundTo(WdKeyCategory.wdKeyCategoryCommand, @"FileSave").GetKeysFromBinding().ToWpfKeys();
            if (success)
            {
                hotkeyBindings.Add(key, modifier, OnSaveFileHotKey);
            }

        }

        /// <summary>
        /// With a file on disk or at most one configuration, this behaves like the single Save
        /// button; otherwise a chooser dialog asks which configuration to use.
        /// </summary>
        private async void OnSaveFileHotKey()
        {
            if (FileHasSaveLocation() || IsNoOrSingleSaveLocation)
            {
                OnSingleSave(null);
            }
            else
            {
                var messageBox = GenericMessageBox
                .ShowDialog<int>(WindowHandleHelper.GetWindowHandle(Document), Resource.GenericDMS_SaveChooserTitle, Resource.GenericDMS_SaveChooserText, FontAwesome.WPF.FontAwesomeIcon.None)
                .ArrangeAsChooser()
                .DefaultResult(-1);

                // Icons are decoded only when not cached yet, because each button below indexes
                // the cache directly.
                if (_cachedImages == null)
                {
                    InitImages();
                }

                // Each button's result value is its configuration index, so the chosen value goes
                // straight to SaveViaSaveLocation.
                int i = 0;
                foreach (var saveConfiguration in _saveConfigurations)
                {
                    messageBox = messageBox.WithButton(saveConfiguration.DisplayName, i, false, false, FontAwesome.WPF.FontAwesomeIcon.None, null, saveConfiguration.Description,true, _cachedImages[i].ConvertGdiToWpf() );
                    i++;
                }

                var result = await messageBox
                .ShowAsync();
                var resultState = result.Item1;

                // The default result -1 is returned when no button is chosen, and then nothing is
                // saved.
                if (resultState >= 0)
                {
                    SaveViaSaveLocation(resultState);
                }
            }
        }

        #endregion
    }
}
