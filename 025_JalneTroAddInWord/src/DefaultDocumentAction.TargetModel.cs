/*
 * Supplies the Word-specific behaviour of the full document wrapper. It ties ribbon control ids to
 * callbacks that read or change the wrapped Target document, registers the input-field details
 * task pane and decides which Word range the shared editing code works on. Each callback lambda
 * reads document state only when Office calls it, not when it is registered. Ranges come from the
 * current selection (TargetSelection) first, then fall back to a section or to the whole document
 * content. BuildTextBlockMenu turns the text block list into a dynamic menu whose buttons insert a
 * block's caption into a content control, a section or the document body.
 */
using System;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using NetOffice.OfficeApi.Enums;
using NetOffice.WordApi;
using NetOffice.WordApi.Enums;
using JalneTro.AddIn.Shared;
using JalneTro.AddIn.Shared.Binding;
using JalneTro.AddIn.Shared.Helper;
using JalneTro.AddIn.Shared.Ipc;
using JalneTro.AddIn.Shared.ProfileContextService;
using JalneTro.AddIn.Shared.RibbonFactory;
using JalneTro.AddIn.Shared.Settings;
using JalneTro.AddIn.Shared.Snippets;
using JalneTro.AddIn.Shared.Snippets.ViewModel;
using JalneTro.AddIn.Shared.Word;
using JalneTro.Core.Helper;
using JalneTro.Core.MessageBox;
using JalneTro.Core.Settings;
using JalneTro.Core.Settings.Validation;
using JalneTro.Core.TextProcessing;
using JalneTro.Core.Utilities;
using JalneTro.Core.WaitDialog;
using JalneTro.Dms.ArchiveNode;
using JalneTro.Dms.ArchiveNode.Convert;
using JalneTro.DocumentEngine;
using JalneTro.Extensions.AddressProvider;
using JalneTro.Shared.Transaction;
using JalneTro.UI.Components.StateHolder;
using JalneTro.AddIn.Word.Misc;
using Document = NetOffice.WordApi.Document;
using FileMode = System.IO.FileMode;
using IDataObject = System.Windows.IDataObject;

namespace JalneTro.AddIn.Word
{
    public partial class DefaultDocumentAction : DocumentWrapper, IRibbonViewModel, IRegisterRibbonViewModel
    {
        /// <summary>
        /// Returns the add-in singleton's dispatcher, so every wrapper hands its UI work to the
        /// same dispatcher.
        /// </summary>
        public override Dispatcher GetUiDispatcher()
        {
            return JalneTroWordAddIn.Singleton.UiDispatcher;
        }

        protected sealed override void RefreshTransaction()
        {
            base.RefreshTransaction();
            // These delegates read the active document name and the open document names each time
            // the transaction calls them, not once here, so later document switches are picked up.
            transaction.GetDocumentManager = () => ((_Document)WordApplication.ActiveDocument).Name;
            transaction.GetOpenDocumentNames = () => WordApplication.Documents.Select(d => ((_Document)d).Name);
        }

        private void SelectCurrentSection()
        {
            var section = ((Document)Target).SelectSection();
            // When SelectSection yields null, nothing is selected and the method does nothing.
            if (section != null)
            {
                switch (WordApplication.Version)
                {
                    // On Word 2007 the range is selected directly, and the view value read
                    // beforehand is written back in the finally block, so it is restored even if
                    // Select throws.
                    case WordVersion.Version2007:
                        var currentView = view.View.Value;
                        try
                        {
                            section.Range.Select();
                        }
                        finally
                        {
                            view.View.Value = currentView;
                        }
                        break;
                    default:
                        section.Range.ShowSelectionInWordAndMoveToFirstSelectionPosition();
                        break;
                }
            }
        }

        public override void RegisterTaskPanes(Register register)
        {
            base.RegisterTaskPanes(register);
            // The control is created outside the try so the catch can dispose it when registration
            // fails.
            var control = new InputFieldDetailsPane.InputFieldDetailsPane();
            try
            {
                // The pane is docked at the bottom with 300 by 300 as its size values, and the
                // returned pane is kept in _inputFieldsDetailsPane.
                _inputFieldsDetailsPane = register(
                    () => control,
                    Resource.InputFieldDetails,
                    typeof(WordPanelHost),
                    MsoCTPDockPosition.msoCTPDockPositionBottom,
                    300, 300
                );
                // The saved pane state is applied only when the setting has a value; otherwise the
                // pane keeps the visibility it was registered with.
                if (JalneTroSettingsProvider<JalneTroAddInSettings>.Settings.WordAssistantPaneActivated.HasValue)
                {
                    InputFieldDetailsVisible = JalneTroSettingsProvider<JalneTroAddInSettings>.Settings.WordAssistantPaneActivated.Value;
                }
            }
            catch (Exception exception)
            {
                // A failure is traced and the control is disposed, but the exception is not
                // rethrown to the caller.
                System.Diagnostics.Trace.TraceError("Error in RegisterTaskPanes: {0}", exception.ToString());
                control.Dispose();
            }
        }

        public override void RegisterCallback(Invoker invoker)
        {
            base.RegisterCallback(invoker);

            invoker().AddCallback("InputFieldsDetailsPane", "GetPressed", IsInputFieldDetailsVisible);
            invoker().AddCallback("InputFieldsDetailsPane", "PressedOnAction", ToggleInputFieldDetails);

            invoker().AddCallback("SelectSnippetSection", "GetLabel", GetSelectedSnippetForButton);
            invoker().AddCallback("SelectSnippetSection", "GetSupertip", GetSelectedSnippetForButton);

            // These groups take their visibility from the callback of "tabJalneTroWord", so they
            // show and hide together with that tab.
            invoker().AddCallback("FinalizerGroup", "GetVisible", "tabJalneTroWord", "GetVisible");
            invoker().AddCallback("tabJalneTroWordDesign", "GetVisible", "tabJalneTroWord", "GetVisible");

            invoker().AddCallback("SelectCurrentSection", "OnAction", args =>
            {
                SelectCurrentSection();
                return true;
            });
            invoker().AddCallback("SelectCurrentSection", "GetScreentip", GetSelectedSectionForScreentip);

            invoker().AddCallback("SelectCurrentSection", "GetLabel", GetSelectedSectionForButton);
            invoker().AddCallback("SelectCurrentSection", "GetSupertip", GetSelectedSectionForButton);

            // The menu is visible only when the list exists and has entries, because a null list
            // makes the lifted comparison false.
            invoker().AddCallback("MenuTextblocks", "GetVisible", args => TextBlockList?.Count > 0);
            // The menu is rebuilt from the current list each time this delegate is called.
            invoker().AddDynamicMenu("MenuTextblocks", () => BuildTextBlockMenu(TextBlockList));

            invoker().AddCallback("FileSave", "OnAction", (args) =>
            {
                // Save, print and spelling are handled by this wrapper's own methods, each given
                // the current UI language id.
                OnWordSave(currentUiLanguageId);
                return true;
            });
            invoker().AddCallback("PrintDocument", "OnAction", (args) =>
            {
                OnPrintDocument(currentUiLanguageId);
                return true;
            });
            invoker().AddCallback("SpellingAndGrammar", "OnAction", (args) =>
            {
                OnSpellingAndGrammar(currentUiLanguageId);
                return true;
            });

            invoker().AddCallback("SendDocument", "GetEnabled", (args) =>
            {
                bool enabled;
                // The enabled state comes from CanCheckIn's out parameter, and its return value is
                // not used.
                Target.CanCheckIn(out enabled);
                return enabled;
            });

            invoker().AddCallback("IsInputFieldReadOnly", "GetPressed", (arg) =>
            {
                // Only a selection holding exactly one content control can report read-only; no
                // selection, or zero or several controls, gives false.
                if (TargetSelection == null || TargetSelection.ContentControls.Count != 1)
                {
                    return false;
                }
                // Word collections are 1-based, so index 1 is that single control.
                return TargetSelection.ContentControls[1].LockContentControl();
            });

            invoker().AddCallback("Finalize", "OnAction", (args) =>
            {
                return FinalizeDocumentOnUserInteraction(); // The Finalize(UI)Action
            });

            invoker().AddCallback("DeFinalize", "OnAction", (args) =>
            {
                DeFinalizeDocumentManual(); // The DeFinalize(A)Action
                return true;
            });
           
            invoker().AddCallback("IsDocumentFinalized", "GetVisible", arg =>
            {
                bool flagSet = DocumentActionFlagList.IsSet(3);

                return flagSet;
            });

            invoker().AddCallback("IsDocumentFinalized", "GetLabel", arg =>
            {
                // The label, screentip and supertip first call the control's GetVisible callback
                // and return an empty string while the indicator is hidden.
                return !(bool)arg.ControlId.GetVisible() ? "" : Resource.Finalized;
            });

            invoker().AddCallback("IsDocumentFinalized", "GetScreentip", arg =>
            {
                return !(bool)arg.ControlId.GetVisible() ? "" : Target.GetFinalizeReasonText();
            });

            invoker().AddCallback("IsDocumentFinalized", "GetSupertip", arg =>
            {
                return !(bool)arg.ControlId.GetVisible() ? "" : Target.GetFinalizeReasonText();
            });
        }


        public override object GetSelectedLanguage(RibbonFactoryActionArgs arg)
        {
            // The language of the current selection wins; with no selection,
            // PreviousDocumentLanguage is returned.
            var languageId = (int?)TargetSelection?.LanguageID ?? PreviousDocumentLanguage;
            return languageId;
        }

        protected override void ProcessWordBeforeDocumentSaveCommand(Action action, string command)
        {
            // Before the base save handling runs, the after-opened event is raised with the full
            // path, built from the directory, a backslash and the name, so Docs and a.docx give
            // Docs\a.docx; this happens only when both parts are known.
            if (TargetDirectory != null && TargetName != null)
            {
                this.RaiseTargetAfterSupportedDocumentWasOpened(TargetDirectory + '\\' + TargetName, ReadOnly);
            }

            base.ProcessWordBeforeDocumentSaveCommand(action, command);
        }

        protected override void OnDocumentOpen()
        {
            base.OnDocumentOpen();

            // Basic data, the combo box and the date-time picker are refreshed only when
            // SelectedProfileIndex is not -1, and each refresh runs through TryExecuteFunction
            // with the locale heuristic.
            if (SelectedProfileIndex != -1)
            {
                DocumentLocaleUtility.TryExecuteFunction(new[] { Target }, () => LoadDocumentBasicData(), documentLocaleHeuristic);
                DocumentLocaleUtility.TryExecuteFunction(new[] { Target }, () => RequestRefreshDeCombobox(), documentLocaleHeuristic);
                DocumentLocaleUtility.TryExecuteFunction(new[] { Target }, () => RequestRefreshDateTimePicker(), documentLocaleHeuristic);
            }
            // The document is marked as existing whether or not a profile was selected.
            Target.Kind = TargetKind.Existing;
        }

        protected override void OnCustomDocumentXmlPartChanged(CustomXMLPart xmlPart)
        {
            base.OnCustomDocumentXmlPartChanged(xmlPart);
            // When a custom XML part changes, the ribbon is reloaded so its callbacks are queried
            // again.
            ReloadRibbon();
        }

        public override Range GetRange()
        {
            // The selection has priority. Without one, a document of type JalneTro with at least
            // one section yields the section from SelectSection, and any other document yields its
            // whole content.
            return
                (TargetSelection ??
                (Target.Type == DocumentType.JalneTro && Target.Sections.Count > 0
                ? ((Document)Target).SelectSection()
                : Target.Content));
        }

        public override Range GetAutoExpandRange()
        {
            // Without a selection, the snippet section is looked up, and the UI dispatcher is
            // passed to that lookup.
            return (TargetSelection ?? ((Document)Target).GetSnippetSection(GetUiDispatcher()));
        }

        public override JalneTro.AddIn.Shared.Binding.Document GetActiveDocument()
        {
            // The binding document is created on the first call and reused afterwards, so every
            // caller gets the same instance for this wrapper.
            return cachedDocument ?? (cachedDocument = new JalneTro.AddIn.Shared.Binding.Document(Target));
        }

        public override nint GetActiveOfficeWindow()
        {
            return WindowHandleHelper.GetWindowHandle(Target);
        }

        private async Task OpenAdditionalDocument()
        {
            // The directory is derived from Target, the wrapper's Version and the target
            // directory, and it may be null.
            var extenalDocumentDirectory = Target.GetAdditionalDocumentDirectory(Version, TargetDirectory);

            // A prompt appears only if the directory exists and holds exactly one file matching
            // *.doc?; with no match or several matches, nothing happens.
            if (extenalDocumentDirectory != null && Directory.Exists(extenalDocumentDirectory) &&
                Directory.GetFiles(extenalDocumentDirectory, "*.doc?").Length == 1)
            {
                var documentFilePath = Directory.GetFiles(extenalDocumentDirectory, "*.doc?")[0];
                var processOpenAdditionalDocument = await MessageBoxForm.ShowAsync(Resource.ProcessOpenAdditionalDocument, Resource.AfterDocumentSave,
                    MessageBoxButtons.YesNoNever);

                // Only Yes opens the file; No and Never both leave it unopened.
                if (processOpenAdditionalDocument == DialogResult.Yes)
                {
                    try
                    {
                        WordApplication.Documents.Open(documentFilePath);
                    }
                    catch (Exception e)
                    {
                        // Open failures are traced with their message and not shown to the user.
                        System.Diagnostics.Trace.TraceError("Error while opening additional document. Message: {0}", e.Message);
                    }
                }
            }
        }

#region Code From Presentation
        protected static RibbonFactoryActionControl BuildTextBlockMenu(TextBlockList textBlockList)
        {
            var menu = new RibbonFactoryActionControl()
                .SetType("Menu")
                .SetShowLabel(false);

            // Text blocks are grouped by GroupName, and each group becomes a labelled menu group,
            // in the order in which its key first appears.
            var groups = textBlockList.GroupBy(_ => _.GroupName);
            foreach (var group in groups)
            {
                var groupControl = new RibbonFactoryActionControl("TextBlockGroup" + group.Key)
                    .SetType("Group")
                    .SetLabel(group.Key);

                // The counter tracks the buttons in a group. On the 10th it sets wrap on the group
                // and restarts at 0, so wrap is set again at the 20th, 30th and so on, and a group
                // of 9 or fewer never gets it.
                var counter = 0;
                foreach (var textblock in group)
                {
                    counter++;

                    if (counter >= 10)
                    {
                        groupControl.SetWrap(true);
                        counter = 0;
                    }

                    // Button ids are built from ElementId and labels from PickerCaption, and
                    // PickerCaption is also the text the button inserts.
                    groupControl.AddControl(
                        new RibbonFactoryActionControl("Textblock" + textblock.ElementId)
                            .SetType("Button")
                            .SetLabel(textblock.PickerCaption)
                            .AddAction<ExecuteRibbonActionArgs>((actionArgs) =>
                                (Document)actionArgs.DocumentWrapper, (sender, arg) =>
                                {
                                    var target = sender;
                                    // Text goes into the first target that exists: the content
                                    // control of xdtObject, then the section from SelectSection,
                                    // then the whole document body.
                                    if (xdtObject?.ContentControl != null)
                                    {
                                        var range = xdtObject.ContentControl.Range;
                                        range.InsertText(textblock.PickerCaption);
                                    }
                                    else if (target?.Sections.Count > 0)
                                    {
                                        var range = target.SelectSection();

                                        // text already set ..
                                        if (range?.Range.Text == textblock.PickerCaption)
                                        {
                                            return;
                                        }

                                        range?.Range.InsertText(textblock.PickerCaption);
                                    }
                                    else if (target != null)
                                    {
                                        // The body is emptied first, so the caption replaces the
                                        // whole content.
                                        target.Content.Text = "";
                                        target.Content.InsertText(textblock.PickerCaption);
                                    }
                                })
                    );
                }

                menu.AddControl(groupControl);
            }
            return menu;
        }

        #endregion Code From Presentation
    }
}
