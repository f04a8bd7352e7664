/*
 * Connects Word ribbon callbacks and keyboard shortcuts for one open document to the add-in's
 * document operations. The constructor builds the snippet connector, the shape state holder and a
 * formatting controller from the document's own formatting part, then registers the task panes.
 * The theme color gallery, the document function gallery, the profile menu and the subtemplate
 * menu read shared fields (profile list and selected index, enabled document functions, flattened
 * user commands, assigned subtemplates) and return what the ribbon shows.
 * BuildDocumentFunctionGallery flattens the user commands that gallery indices and hotkeys both
 * rely on, then rebuilds the hotkey table.
 */
using NetOffice.OfficeApi.Enums;
using NetOffice.WordApi.Enums;
using JalneTro.AddIn.Shared;
using JalneTro.AddIn.Shared.Extensions;
using JalneTro.AddIn.Shared.Helper;
using JalneTro.AddIn.Shared.RibbonFactory;
using JalneTro.AddIn.Shared.Snippets;
using JalneTro.AddIn.Shared.Word;
using JalneTro.AddIn.Word.DocumentActions;
using JalneTro.Core.Helper;
using JalneTro.Core.Interfaces;
using JalneTro.Core.IPC;
using JalneTro.Core.Settings;
using JalneTro.Core.Utilities;
using JalneTro.DocumentEngine.Documents;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Windows.Input;
using ImageConverter = JalneTro.AddIn.Shared.ImageConverter;
using Resource = JalneTro.AddIn.Shared.Resource;

namespace JalneTro.AddIn.Word
{
    /// <summary>
    /// This is the Default implementation of a Wrapper between the concrete DocumentHandler and the VSTO Addin
    /// It implements all actions that the Addin may provide for the user
    /// It Provides a mapping of all actions to the ribbon, that shows them to the user
    /// </summary>
    public partial class DefaultDocumentAction : DocumentWrapper, IRibbonViewModel, IRegisterRibbonViewModel
    {
        /// <summary>
        /// Reinitializes the snippets for the current document language on every call, then tries
        /// to expand the selection; a failed expansion is reported in Word's status bar, not
        /// thrown. The snippet hotkey in InitHotkeys binds this method.
        /// </summary>
        private async void ExpandSelectionToSnippet()
        {
            await _snippets.Initialize(_snippetAppConnector, JalneTroSettingsProvider<JalneTroSettings>.Settings.CurrentDocumentLanguageId);
            if (!_snippets.ExpandSelectionToSnippet())
            {
                Document.WordDocument.Application.StatusBar = JalneTro.AddIn.Shared.Resource.ExpandSelectionToSnippetFailed;
            }
        }

        #region C: Initialization

        /// <summary>
        /// The base wrapper receives the add-in's UI dispatcher; GetLcid is handed over as a
        /// delegate, so the shape state holder asks for the language when it needs it.
        /// </summary>
        public DefaultDocumentAction(NetOffice.WordApi.Document doc, NetOffice.WordApi.Window view)
            : base(doc, JalneTroWordAddIn.Singleton.UiDispatcher)
        {
            this.view = view;
            _snippetAppConnector = new SnippetAppConnector(this);
            shapeStateHolder = new ShapeStateHolder(doc, SenderType.Word, GetLcid);
            // Because the controller reads this document's formatting part, which autoformat
            // hotkeys InitHotkeys binds can differ from document to document.
            formatCtrl = new FormattingController(Document.GetJalneTroCustomXmlPart<JalneTroFormattingPart>());

            // Registering the panes also hands the ribbon callbacks of this document to the add-in.
            JalneTroWordAddIn.Singleton.RegisterCustomTaskPanes(this, view);
        }

        #region M: -

        #region ThemeColorMenu

        /// <summary>
        /// Returns -1 when the selected text color is not a theme color, so no gallery item is
        /// marked; otherwise the Word theme index is mapped through the Office scheme index to a
        /// gallery position.
        /// </summary>
        private object ThemeColorMenu_GetSelectedIndex(RibbonFactoryActionArgs arg)
        {
            var color = Document.WordDocument.Application.Selection.Font.TextColor.ObjectThemeColor;
            if (color == WdThemeColorIndex.wdNotThemeColor)
                return -1;

            return AddInThemeHelper.GetThemeColorSchmeIndex(color.ToMsoThemeColorSchemeIndex());
        }

        private object ThemeColorMenu_GetItemSupertip(RibbonFactoryActionArgs arg)
        {
            return AddInThemeHelper.GetThemeColorSchmeIndex(arg).GetResourceString();
        }

        /// <summary>
        /// Turns the clicked gallery position back into a Word theme color index and applies it to
        /// the document through FormattingController.
        /// </summary>
        private object ThemeColorMenu_GalleryOnAction(RibbonFactoryActionArgs arg)
        {
            var index = AddInThemeHelper.GetThemeColorSchmeIndex(arg);
            FormattingController.SetColor(Document.WordDocument, index.ToWdThemeColorIndex());

            return null;
        }

        /// <summary>
        /// Draws a 16x16 swatch of the current theme's color for this item; Word's RGB value is
        /// converted with WordRGBToARGB before drawing.
        /// </summary>
        private object ThemeColorMenu_GetItemImage(RibbonFactoryActionArgs arg)
        {
            var index = AddInThemeHelper.GetThemeColorSchmeIndex(arg);
            var color = Document.WordDocument.DocumentTheme.ThemeColorScheme.Colors(index);
            var img = _addinColorHelper.GetColorImage(AddInThemeHelper.WordRGBToARGB(color.RGB), 16, 16, 1);

            return ImageConverter.Convert(img);
        }

        /// <summary>
        /// One gallery item per member of MsoThemeColorSchemeIndex.
        /// </summary>
        private object ThemeColorMenu_GetItemCount(RibbonFactoryActionArgs arg)
        {
            return Enum.GetValues(typeof(MsoThemeColorSchemeIndex)).Length;
        }

        /// <summary>
        /// Disabled whenever IsProtected reports protection.
        /// </summary>
        private object ThemeColorMenu_GetEnabled(RibbonFactoryActionArgs arg)
        {
            return !IsProtected();
        }

        #endregion

        /// <summary>
        /// Throttle: rejects a call less than one second after the last accepted one, and only
        /// accepted calls move lastAction. Example: accepted at 10.0 s, a call at 10.4 s returns
        /// false, a call at 11.0 s (difference exactly one second, not less) returns true.
        /// </summary>
        private bool PrepareAction()
        {
            if ((DateTime.Now - lastAction) < new TimeSpan(0, 0, 0, 1))
            {
                return false;
            }

            lastAction = DateTime.Now;
            return true;
        }

        /// <summary>
        /// Gallery index i means the i-th command in this flattened list, in the order of
        /// documentFunctionsEnabled, so the list must be rebuilt before the ribbon asks for items;
        /// hotkeys are rebuilt right after because they bind commands taken from this list.
        /// </summary>
        private void BuildDocumentFunctionGallery()
        {
            documentFunctionsUserCommands.Clear();
            foreach (var metaData in documentFunctionsEnabled)
            {
                documentFunctionsUserCommands.AddRange(metaData.UserCommands);
            }

            InitHotkeys();
        }

        /// <summary>
        /// Commands without image bytes get no picture. Each image is decoded once and cached per
        /// command object.
        /// </summary>
        private object DocumentFunctionsGalleryItemImage(RibbonFactoryActionArgs arg)
        {
            var userCmd = documentFunctionsUserCommands[(int)arg.Parameter.Index];
            if (userCmd.Image == null)
            {
                return null;
            }

            if (!documentFunctionsUserCommandsImageCache.ContainsKey(userCmd))
            {
                Image image;
                using (var ms = new MemoryStream(userCmd.Image))
                using (var source = Image.FromStream(ms))
                {
                    // The decoded image is copied into a new Bitmap because an image from
                    // Image.FromStream depends on its stream, which is disposed when the using
                    // blocks end.
                    image = new Bitmap(source);
                }

                documentFunctionsUserCommandsImageCache.Add(userCmd, image);
            }

            return ImageConverter.Convert(documentFunctionsUserCommandsImageCache[userCmd]);
        }

        /// <summary>
        /// The ribbon's gallery index selects the command at that position in the flattened list.
        /// </summary>
        private object DocumentFunctionsGalleryAction(RibbonFactoryActionArgs arg)
        {
            return ExecuteDocumentFunctionUserCommand(documentFunctionsUserCommands[(int)arg.Parameter.Index]);
        }

        /// <summary>
        /// Runs only if Unprotect(true, true, true) returns true. The arguments are filled by
        /// SetDocumentFunctionArgs, then Commands is narrowed to this single command before it is
        /// sent through the client service proxy. The ribbon result is always null.
        /// </summary>
        private object ExecuteDocumentFunctionUserCommand(DocumentFunctionUserCommand command)
        {
            if (Unprotect(true, true, true))
            {
                var cmd = command.Command;
                IDocumentFunctionArgs callBackArgs = new DocumentFunctionArgs();
                SetDocumentFunctionArgs(callBackArgs, false);
                callBackArgs.Commands = new[] { cmd };
                new JalneTroClientServiceProxy(this).CommandDelegate(callBackArgs);
            }

            return null;
        }

        private object ControlEnabled(RibbonFactoryActionArgs arg)
        {
            return !IsProtected();
        }

        /// <summary>
        /// Unlike ControlEnabled, other protection types keep snippet controls enabled; only
        /// read-only and comments-only protection disable them.
        /// </summary>
        private object SnippetControlEnabled(RibbonFactoryActionArgs arg)
        {
            return Document.WordDocument.ProtectionType != WdProtectionType.wdAllowOnlyReading &&
                   Document.WordDocument.ProtectionType != WdProtectionType.wdAllowOnlyComments;
        }

        /// <summary>
        /// Marks the current selection with the fixed bookmark name that GotoOpenAtBookmark looks
        /// for; Word moves an existing bookmark of the same name instead of adding a second one.
        /// </summary>
        private void CreateOpenAtBookmark()
        {
            var Bkm = Document.WordDocument.Bookmarks;
            var range = Document.WordDocument.Application.Selection.Range;
            Bkm.Add("_JalneTroOpenAt", range);
        }

        /// <summary>
        /// Selects the open-at bookmark if the document has one; otherwise runs whatever Word
        /// command is bound to F11. Any failure of these calls into Word is swallowed.
        /// </summary>
        private void GotoOpenAtBookmark()
        {
            try
            {
                if (Document.WordDocument.Bookmarks.Exists("_JalneTroOpenAt"))
                {
                    Document.WordDocument.Bookmarks["_JalneTroOpenAt"].Range.Select();
                }
                else
                {
                    var app = JalneTroWordAddIn.Singleton.WordApplication;
                    app.FindKey(app.BuildKeyCode(WdKey.wdKeyF11)).Execute();
                }
            }
            catch
            {
                //Invalid Call into application
            }
        }

        /// <summary>
        /// Rebuilds every binding from scratch: user command shortcuts first, then autoformat keys,
        /// the snippet key and the save action's keys, then RaiseRefresh notifies listeners.
        /// Commands without a shortcut are skipped.
        /// </summary>
        private void InitHotkeys()
        {
            HotkeyBindings.Clear();

            foreach (var cmd in documentFunctionsUserCommands)
            {
                if (cmd.Shortcut == null)
                {
                    continue;
                }
                // Each foreach iteration has its own cmd variable, so every lambda runs its own
                // command.
                HotkeyBindings.Add(cmd.Shortcut.Key, cmd.Shortcut.Modifiers, () => ExecuteDocumentFunctionUserCommand(cmd));
            }

            //Autoformat
            if (formatCtrl.HotkeysEnabled)
            {
                // Each autoformat key is bound only if the matching format is configured in this
                // document; underline gets two keys, and Ctrl+M and Ctrl+Shift+M split indent from
                // outdent.
                if (formatCtrl.StandardIsConfigured()) HotkeyBindings.Add(Key.N, ModifierKeys.Control | ModifierKeys.Shift, () => StandardAction());    // Strg + Shift + N
                if (formatCtrl.BoldIsConfigured()) HotkeyBindings.Add(Key.F, ModifierKeys.Control | ModifierKeys.Shift, () => BoldTextAction());     // Strg + Shift + F
                if (formatCtrl.ItalicIsConfigured()) HotkeyBindings.Add(Key.K, ModifierKeys.Control | ModifierKeys.Shift, () => ItalicTextAction());     // Strg + Shift + K
                if (formatCtrl.UnderlineIsConfigured())
                {
                    HotkeyBindings.Add(Key.U, ModifierKeys.Control | ModifierKeys.Shift, () => UnderlineTextAction());      // Strg + Shift + U
                    HotkeyBindings.Add(Key.W, ModifierKeys.Control | ModifierKeys.Shift, () => UnderlineTextAction());      // Strg + Shift + W
                }
                if (formatCtrl.IsHeadingConfigured(1)) HotkeyBindings.Add(Key.D1, ModifierKeys.Alt, () => Headline1Action());                     // Alt + 1
                if (formatCtrl.IsHeadingConfigured(2)) HotkeyBindings.Add(Key.D2, ModifierKeys.Alt, () => Headline2Action());                     // Alt + 2
                if (formatCtrl.IsHeadingConfigured(3)) HotkeyBindings.Add(Key.D3, ModifierKeys.Alt, () => Headline3Action());                     // Alt + 3
                if (formatCtrl.IsHeadingConfigured(4)) HotkeyBindings.Add(Key.D4, ModifierKeys.Alt, () => Headline4Action());                     // Alt + 4
                if (formatCtrl.IsIndentConfigured()) HotkeyBindings.Add(Key.M, ModifierKeys.Control, () => IndentAction());                     // Strg + M
                if (formatCtrl.IsOutdentConfigured()) HotkeyBindings.Add(Key.M, ModifierKeys.Control | ModifierKeys.Shift, () => OutdentAction());     // Strg + Shift + M
            }

            //Snippet-Trigger
            var local = JalneTroSettingsProvider<JalneTroSettings>.Settings;
            // The snippet key is parsed from the settings string using the UI language; if nothing
            // parses, no snippet key is bound.
            var hotKeyCombination = HotkeyStringParser.TryGetSelectedHotKey(local.SnippetHotKeyConfig, local.CurrentUiLanguageId);
            if (hotKeyCombination.HasValue)
            {
                var (modifierKeys, key) = hotKeyCombination.Value;
                HotkeyBindings.Add(key, modifierKeys, ExpandSelectionToSnippet);
            }

            // The save action adds its own keys only when it exists.
            _fileSaveAction?.InitHotKeys(HotkeyBindings);

            HotkeyBindings.RaiseRefresh();
        }

        #region ProfileSelectionMenu

        /// <summary>
        /// Profile buttons show no image.
        /// </summary>
        private object ProfileSelectionImage(RibbonFactoryActionArgs arg)
        {
            return null;
        }

        /// <summary>
        /// The tag holds the profile GUID written by ProfileSelectionMenuContent; Guid.Parse throws
        /// on any other text, and FindIndex gives -1 when no profile has that id. Protection
        /// settings are prepared before the change, and the menu is invalidated so its label is
        /// fetched again.
        /// </summary>
        private object ProfileSelectionAction(RibbonFactoryActionArgs arg)
        {
            InitDocumentProtectionSettings();
            var id = Guid.Parse(arg.Tag);
            SelectedProfileIndex = profiles.FindIndex(x => x.Id == id);
            RibbonUi.InvalidateControl("ProfileSelectionMenu");
            ChangeProfile();

            return null;
        }

        private object ProfileSelectionMenuSelectedItemIndex(RibbonFactoryActionArgs arg)
        {
            return SelectedProfileIndex;
        }

        private object ProfileSelectionMenuGetItemLabel(RibbonFactoryActionArgs arg)
        {
            // replace & with && (else it is not shown)
            return profiles[SelectedProfileIndex].Name.Replace("&", "&&");
        }

        private object IsProfileSelectionMenuEnabled(RibbonFactoryActionArgs arg)
        {
            // Enabled only with a non-null, non-empty profile list.
            return profiles != null && profiles.Count > 0;
        }

        /// <summary>
        /// Own profiles come first under one separator; the foreign separator and its buttons
        /// appear only if a foreign profile exists. The id counter runs across both groups so
        /// button ids stay unique, e.g. two own and one foreign profile give ProfileSelection-0, -1
        /// and -2.
        /// </summary>
        private object ProfileSelectionMenuContent(RibbonFactoryActionArgs arg)
        {
            // Prevent VSTOHelper error: A Dynamic Menus cannot contain a dynamic menu section
            // So we construct the menu manually.
            var id = 0;
            var ribbonXml = new StringBuilder("<menu xmlns=\"http://schemas.microsoft.com/office/2006/01/customui\">");
            ribbonXml.AppendFormat("<menuSeparator id=\"ownprofile\" title=\"{0}\"/>", Core.Resources.RibbonMenuButtonLabelOwnProfiles);
            foreach (var profileItem in profiles.Where(x => !x.IsForeignProfile))
            {
                // Ampersands are doubled before XML escaping, so the name A&B is written as
                // A&amp;&amp;B and shows as A&B; the tag carries the profile GUID.
                ribbonXml.AppendFormat("<button id=\"ProfileSelection-{0}\" label=\"{1}\" onAction=\"OnAction\" getImage=\"GetControlImage\" supertip=\"{3}\" screentip=\"{1}\" tag=\"{2}\"/>",
                    id++, SecurityElement.Escape(profileItem.Name.Replace("&", "&&")),
                    profileItem.Id, SecurityElement.Escape(profileItem.Tooltip.Replace("&", "&&")));
            }
            if (profiles.Any(x => x.IsForeignProfile))
            {
                ribbonXml.AppendFormat("<menuSeparator id=\"foreignprofile\" title=\"{0}\"/>", Core.Resources.RibbonMenuButtonLabelForeignProfiles);
                foreach (var profileItem in profiles.Where(x => x.IsForeignProfile))
                {
                    ribbonXml.AppendFormat("<button id=\"ProfileSelection-{0}\" label=\"{1}\" onAction=\"OnAction\" getImage=\"GetControlImage\" supertip=\"{3}\" screentip=\"{1}\" tag=\"{2}\"/>",
                        id++, SecurityElement.Escape(profileItem.Name.Replace("&", "&&")),
                        profileItem.Id, SecurityElement.Escape(profileItem.Tooltip.Replace("&", "&&")));
                }
            }

            ribbonXml.Append("</menu>");
            return ribbonXml.ToString();
        }

        #endregion

        #region SubTemplateMenu

        /// <summary>
        /// The clicked index picks the key/name pair at that position in the enumeration order of
        /// assignedSubTemplates. The inserter gets three callbacks: prepare protection, restore
        /// protection and tracking, and refresh the document's fields.
        /// </summary>
        private object SubTemplateAction(RibbonFactoryActionArgs arg)
        {
            var inserter = new SubTemplateInserter(Document.WordDocument, RibbonUi);

            var dataList = assignedSubTemplates.ToList();
            var guidKey = dataList[(int)arg.Parameter.Index].Key;
            var templateName = dataList[(int)arg.Parameter.Index].Value;
            RibbonUi.InvalidateControl("SubTemplateMenu");
            inserter.Insert(GetActiveOfficeWindow(), guidKey, templateName, InitDocumentProtectionSettings, RestoreProtectionAndResumeTracking, () => RefreshWordFields(Document.WordDocument));

            return true;
        }

        private object IsSubTemplateMenuEnabled(RibbonFactoryActionArgs arg)
        {
            // Enabled only when subtemplates are assigned and the collection is not empty.
            return assignedSubTemplates != null && assignedSubTemplates.Count > 0;
        }

        #endregion

        #endregion
        #endregion
    }
}
