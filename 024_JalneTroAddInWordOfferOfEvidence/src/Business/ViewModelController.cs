/*
 * Moves offer-of-evidence settings between the stored data root and the settings window's view
 * model, in both directions, and imports settings or evidence from a file the user picks.
 * GetSettingsWindowViewModel builds a SettingsWindowViewModel from the data, unformatting stored
 * patterns through the shared pattern maps so they can be edited. CommitToData writes an edited
 * view model back and formats those patterns again. It also applies the renames and deletions
 * recorded in the list view models to evidence and tables, then commits the lists with Perform.
 * ImportData opens a file dialog and, depending on the extension and the importSettings flag,
 * either merges settings into the data or hands back evidence, a data root or a file path through
 * out parameters. The one shared instance is reached through Singleton, and the class keeps no
 * other state.
 */
using JalneTro.AddIn.Shared.OfferOfEvidence.Localization;
using JalneTro.AddIn.Word.OfferOfEvidence.Data;
using JalneTro.AddIn.Word.OfferOfEvidence.Data.Migration;
using JalneTro.AddIn.Word.OfferOfEvidence.FileRepository;
using JalneTro.AddIn.Word.OfferOfEvidence.ViewModel;
using JalneTro.Core.Diagnostics;
using JalneTro.Core.Helper;
using JalneTro.Shared.Document;
using JalneTro.Shared.Helper;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Media;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Business
{
    /// <summary>
    /// Holds no instance fields: every method works only on its arguments and on the pattern maps
    /// and language lists from SingletonProvider. Any number of callers can therefore share the one
    /// instance.
    /// </summary>
    public class ViewModelController : IViewModelController
    {
        /// <summary>
        /// Created lazily on the first read of Singleton and never replaced after that.
        /// </summary>
        private static ViewModelController _singleton;
        /// <summary>
        /// Lock object that guards only the first creation of _singleton.
        /// </summary>
        private static object _syncRoot = new object();

        public static ViewModelController Singleton
        {
            get
            {
                // Double-checked locking. The outer check skips the lock once the instance exists.
                // The inner check stops two threads that both saw null from each creating an
                // instance.
                if (_singleton == null)
                {
                    lock (_syncRoot)
                    {
                        if (_singleton == null)
                        {
                            _singleton = new ViewModelController();
                        }
                    }
                }

                return _singleton;
            }
        }

        /// <summary>
        /// Private, so the only way to get an instance is through Singleton.
        /// </summary>
        private ViewModelController()
        {
        }

        /// <summary>
        /// Builds the view model with isDFMode set to true and with no file repository, so the
        /// repository path comes from data.FileRepositoryTable. The style lists are null. Built-in
        /// styles are named by their display name from BuiltInStyleDictionary, and all other styles
        /// by NameLocal.
        /// </summary>
        public SettingsWindowViewModel GetSettingsWindowViewModel(OfferOfEvidenceDataRoot data)
        {
            return GetSettingsWindowViewModel(data, true, null, null, null, sref => sref.IsBuiltInStyle ? BuiltInStyleDictionary.GetDisplayName(sref.BuiltInStyle) : sref.NameLocal);
        }

        /// <summary>
        /// Builds the view model with isDFMode set to false, taking the repository path from the
        /// live fileRepository. The caller supplies the style lists and the function that turns a
        /// StyleRef into a name.
        /// </summary>
        public SettingsWindowViewModel GetSettingsWindowViewModel(OfferOfEvidenceDataRoot data, FileRepository.FileRepository fileRepository, IEnumerable<string> allCharacterStrings, IEnumerable<string> allParagraphStyles, Func<StyleRef, string> styleNames)
        {
            return GetSettingsWindowViewModel(data, false, fileRepository, allCharacterStrings, allParagraphStyles, styleNames);
        }

        /// <summary>
        /// Every ListViewModel receives its items together with a parallel list of flags, one per
        /// item and in the same order. For categories, languages and types a flag is true when no
        /// evidence uses that item. For example, categories A and B with evidence only in A give
        /// [false, true].
        /// </summary>
        private SettingsWindowViewModel GetSettingsWindowViewModel(OfferOfEvidenceDataRoot data, bool isDFMode, FileRepository.FileRepository fileRepository, IEnumerable<string> allCharacterStrings, IEnumerable<string> allParagraphStyles, Func<StyleRef, string> styleNames)
        {
            SettingsWindowViewModel viewModel = new SettingsWindowViewModel();
            viewModel.Categories = new SettingsWindowViewModel.ListViewModel<string>(data.Categories,
                data.Categories.Select(s => !data.AllEvidence.Any(e => e.Category == s)).ToList(), s => s);
            // Languages are matched to evidence by LCID rather than by CultureInfo reference, so
            // two CultureInfo objects with the same LCID count as the same language.
            viewModel.Languages = new SettingsWindowViewModel.ListViewModel<CultureInfo>(data.Languages,
                data.Languages.Select(l => !data.AllEvidence.Any(e => e.Text.Language.LCID == l.LCID)).ToList(), ci => ci.DisplayName);
            // Each table view is built by GetTableViewModel, and each table's flag is false
            // whether or not evidence lists it.
            viewModel.Tables = new SettingsWindowViewModel.ListViewModel<TableViewModel>(new System.Collections.ObjectModel.ObservableCollection<TableViewModel>(data.Tables.Select(t => GetTableViewModel(data, t, styleNames))),
                data.Tables.Select(t => false).ToList(), tvm => tvm.Title);
            viewModel.GroupEvidence = data.GroupEvidence;
            viewModel.AutoPlaceEvidenceFiles = data.AutoPlaceEvidenceFiles;
            // Takes the CultureInfo object from data.Languages whose LCID matches the default
            // language. If no list entry matches, it falls back to data.DefaultLanguage itself.
            viewModel.DefaultLanguage = data.Languages.FirstOrDefault(ci => ci.LCID == data.DefaultLanguage.LCID) ?? data.DefaultLanguage;
            viewModel.IsJalneTroDFMode = isDFMode;
            viewModel.DateFormat = data.DateFormat;
            viewModel.InsertionBehaviour = data.InsertionBehaviour;
            viewModel.AllCharacterStyles = allCharacterStrings;
            viewModel.AllParagraphStyles = allParagraphStyles;
            viewModel.EvidenceBaseStyle = styleNames(data.EvidenceBaseStyle);
            // With a live repository its RelativePath is used. Otherwise the path stored in the
            // serialized FileRepositoryTable is used.
            viewModel.EvidenceFileRepository = fileRepository == null ? data.FileRepositoryTable.RelativePath : fileRepository.RelativePath;
            // Stored patterns are kept in formatted form. Unformat turns them into the editable
            // form, and CommitToData turns them back with Format.
            viewModel.StampedFilesRepository = SingletonProvider.StampedFilesPatternMap.Unformat(data.StampedFilesRepository);
            viewModel.EvidenceIntroStyle = styleNames(data.EvidenceIntroStyle);
            viewModel.EvidenceNumberStyle = styleNames(data.EvidenceNumberStyle);
            viewModel.EvidenceTextStyle = styleNames(data.EvidenceTextStyle);
            viewModel.OutputNaming = SingletonProvider.EvidencePatternMap.Unformat(data.OutputNaming);
            // The default type is a new EvidenceType whose style is copied from data.DefaultStyle
            // and unformatted. It is marked as the default with its own settings and is
            // preselected in the format view.
            viewModel.DefaultEvidenceType = new EvidenceType(Resources.DefaultEvidenceAllTypes);
            Utilities.CopyAndUnformatStyle(data.DefaultStyle, viewModel.DefaultEvidenceType.Style, null);
            viewModel.DefaultEvidenceType.IsDefaultSetting = true;
            viewModel.DefaultEvidenceType.HasOwnSettings = true;
            viewModel.OfferOfEvidenceFormatSelectedType = viewModel.DefaultEvidenceType;
            // Source and target are the same style object here, so whatever conversion
            // CopyAndUnformatStyle performs lands on the stored types themselves. CorrectPattern,
            // called at the end of CommitToData, formats them again.
            foreach (var evidenceType in data.Types)
            {
                Utilities.CopyAndUnformatStyle(evidenceType.Style, evidenceType.Style, data.DefaultStyle);
            }
            // A type's flag is true when no evidence has a Type string equal to that type's Name.
            viewModel.Types = new SettingsWindowViewModel.ListViewModel<EvidenceType>(data.Types, data.Types.Select(s => !data.AllEvidence.Any(e => e.Type == s.Name)).ToList(), et => et.Name);
            viewModel.SortMethod = data.SortMethod;
            viewModel.NumberPerType = data.NumberPerType;
            viewModel.StartNumber = data.StartNumber;
            viewModel.DatePrefix = data.DatePrefix;
            // Picks the first available UI language whose LCID appears in the LCID tree generated
            // from data.UILanguage. If none matches, it falls back to the first available
            // language, and First throws if that list is empty.
            var cultureInfoTree = Utilities.GeneratedFlattenLCIDTree(data.UILanguage);
            viewModel.UILanguage = SingletonProvider.AvailableUILanguages.FirstOrDefault(ci => cultureInfoTree.Contains(ci.LCID)) ?? SingletonProvider.AvailableUILanguages.First();
            // Copies the stamp settings into the stamp window view model. The text pattern is
            // unformatted, and the font colour is wrapped in a WPF SolidColorBrush.
            viewModel.StampWindowViewModel = new StampSettingsWindowViewModel
            {
                ImageFileName = data.StampInfo.ImagePath,
                StampImageType = data.StampInfo.StampImageType,
                ImageRectangle = data.StampInfo.ImageRectangle,
                TextRectangle = data.StampInfo.TextRectangle,
                PositionOrigin = data.StampInfo.PositionOrigin,
                StampFirstPageOnly = data.StampInfo.StampFirstPageOnly,
                IsEnabled = data.StampInfo.IsEnabled,
                LeftSideSpacing = data.StampInfo.LeftSideSpacing,
                RightSideSpacing = data.StampInfo.RightSideSpacing,
                BottomSideSpacing = data.StampInfo.BottomSideSpacing,
                TopSideSpacing = data.StampInfo.TopSideSpacing,
                StampText = SingletonProvider.EvidencePatternMap.Unformat(data.StampInfo.TextPattern),
                FontColor = new SolidColorBrush(StampingUtilities.GetFontColor(data.StampInfo)),
                FontFamily = data.StampInfo.FontFamily,
                FontStyle = StampingUtilities.GetFontStyle(data.StampInfo),
                FontWeight = StampingUtilities.GetFontWeight(data.StampInfo),
                FontSize = data.StampInfo.FontSize,
                IsJalneTroDFMode = viewModel.IsJalneTroDFMode
            };
            // An embedded stamp takes its image from the stored stamp data. A profile stamp with a
            // path loads the image from that path and fits ImageRectangle to the image's aspect
            // ratio.
            if (data.StampInfo.StampImageType == StampImageType.Embedded)
            {
                viewModel.StampWindowViewModel.StampImage = data.StampInfo.GetStampInfoImageSource();
            }
            else
            {
                if (data.StampInfo.ImagePath != null)
                {
                    viewModel.StampWindowViewModel.StampImage = Utilities.GetCurrentProfileImage(data.StampInfo.ImagePath);
                    viewModel.StampWindowViewModel.ImageFileName = data.StampInfo.ImagePath;
                    viewModel.StampWindowViewModel.ImageRectangle = Utilities.CorrectAspectRatio(viewModel.StampWindowViewModel.ImageRectangle,
                        viewModel.StampWindowViewModel.StampImage);
                }
                else
                {
                    // A profile stamp without an image path is shown as Embedded. Only the view
                    // model changes here; the data keeps its type until CommitToData writes it
                    // back.
                    viewModel.StampWindowViewModel.StampImageType = StampImageType.Embedded;
                }
            }

            return viewModel;
        }

        /// <summary>
        /// Formats the primary patterns and the CRef pattern from source into target. Secondary
        /// patterns are copied only when UseSecondaryStyle is set. Otherwise each blank secondary
        /// field of target is filled from target's primary field, which has just been written,
        /// while non-blank secondary fields are left as they are. CorrectPattern passes the same
        /// object as source and target.
        /// </summary>
        private void CopyAndFormatStyle(EvidenceStyle source, EvidenceStyle target)
        {
            // The primary patterns must be written before the branch below, because the else
            // branch reads target.PrimaryPattern, which is already formatted by then.
            target.CRefEvidencePattern = SingletonProvider.EvidencePatternMap.Format(source.CRefEvidencePattern);
            target.PrimaryPattern.EvidenceLinePrefix = SingletonProvider.EvidencePatternMap.Format(source.PrimaryPattern.EvidenceLinePrefix);
            target.PrimaryPattern.SuffixEvidencePattern = SingletonProvider.EvidencePatternMap.Format(source.PrimaryPattern.SuffixEvidencePattern);
            target.PrimaryPattern.TextEvidencePattern = SingletonProvider.EvidencePatternMap.Format(source.PrimaryPattern.TextEvidencePattern);
            target.UseSecondaryStyle = source.UseSecondaryStyle;
            if (source.UseSecondaryStyle)
            {
                target.SecondaryPattern.EvidenceLinePrefix = SingletonProvider.EvidencePatternMap.Format(source.SecondaryPattern.EvidenceLinePrefix);
                target.SecondaryPattern.SuffixEvidencePattern = SingletonProvider.EvidencePatternMap.Format(source.SecondaryPattern.SuffixEvidencePattern);
                target.SecondaryPattern.TextEvidencePattern = SingletonProvider.EvidencePatternMap.Format(source.SecondaryPattern.TextEvidencePattern);
            }
            else
            {
                // Example: with UseSecondaryStyle false, a primary prefix of "X" and a
                // whitespace-only secondary prefix, the secondary prefix becomes the formatted
                // "X". A non-blank secondary prefix is kept unchanged.
                if (string.IsNullOrWhiteSpace(target.SecondaryPattern.EvidenceLinePrefix))
                {
                    target.SecondaryPattern.EvidenceLinePrefix = target.PrimaryPattern.EvidenceLinePrefix;
                }
                if (string.IsNullOrWhiteSpace(target.SecondaryPattern.SuffixEvidencePattern))
                {
                    target.SecondaryPattern.SuffixEvidencePattern = target.PrimaryPattern.SuffixEvidencePattern;
                }
                if (string.IsNullOrWhiteSpace(target.SecondaryPattern.TextEvidencePattern))
                {
                    target.SecondaryPattern.TextEvidencePattern = target.PrimaryPattern.TextEvidencePattern;
                }
            }
            target.Numbering = source.Numbering;
            target.ShowNumberInTaskPane = source.ShowNumberInTaskPane;
        }

        /// <summary>
        /// Builds one checked item for each type in data.Types, and each item lists every category
        /// in data.Categories. A type is checked when the table has a saved criterion with that
        /// type name. Its categories are then checked only if that criterion contains them. Saved
        /// criteria whose type name no longer appears in data.Types are not shown.
        /// </summary>
        private TableViewModel GetTableViewModel(OfferOfEvidenceDataRoot data, Table table, Func<StyleRef, string> styleNames)
        {
            TableViewModel viewModel = new TableViewModel();
            viewModel.ID = table.ID;
            viewModel.PostTableText = table.PostTableText;
            viewModel.PostTableTextStyle = styleNames(table.PostTableTextStyle);
            viewModel.PreTableText = table.PreTableText;
            viewModel.PreTableTextStyle = styleNames(table.PreTableTextStyle);
            viewModel.TableStyle = styleNames(table.TableStyle);
            viewModel.Title = table.Title;
            viewModel.TitleStyle = styleNames(table.TitleStyle);
            viewModel.TableEntryPattern = SingletonProvider.EvidencePatternMap.Unformat(table.TableEntryPattern);
            foreach (EvidenceType type in data.Types)
            {
                var checkedItem = new CheckedItemViewModel<TableViewModel.TypeCategoryFilterViewModel>();
                checkedItem.Item = new TableViewModel.TypeCategoryFilterViewModel();
                checkedItem.Item.Type = type.Name;
                var categories = new System.Collections.ObjectModel.ObservableCollection<CheckedItemViewModel<string>>(data.Categories.Select(
                    cat => new CheckedItemViewModel<string>() { Item = cat }));
                // If a table holds two criteria with the same type name, only the first one is
                // used.
                var savedCriteria = table.ListCriterias.FirstOrDefault(f => f.Type == type.Name);
                checkedItem.IsChecked = savedCriteria != null;
                if (checkedItem.IsChecked)
                {
                    foreach (var category in categories)
                    {
                        // Category matching is an exact string comparison against the saved
                        // criterion's list.
                        category.IsChecked = savedCriteria.Categories.Contains(category.Item);
                    }
                }
                checkedItem.Item.Categories = categories;
                viewModel.ListCriterias.Add(checkedItem);
            }
            return viewModel;
        }

        /// <summary>
        /// A new table gets a fresh Guid, and every type and every category starts checked, so at
        /// first it covers all evidence. Styles are named through styleNames, and the entry pattern
        /// is unformatted for editing, just like the patterns of stored tables.
        /// </summary>
        public TableViewModel CreateNewTable(OfferOfEvidenceDataRoot data, Func<StyleRef, string> styleNames)
        {
            return new TableViewModel
            {
                ID = Guid.NewGuid(),
                ListCriterias = new System.Collections.ObjectModel.ObservableCollection<CheckedItemViewModel<TableViewModel.TypeCategoryFilterViewModel>>(data.Types.Select(
                    t => new CheckedItemViewModel<TableViewModel.TypeCategoryFilterViewModel>()
                    {
                        IsChecked = true,
                        Item = new TableViewModel.TypeCategoryFilterViewModel()
                        {
                            Type = t.Name,
                            Categories = new System.Collections.ObjectModel.ObservableCollection<CheckedItemViewModel<string>>(data.Categories.Select(
                                cat => new CheckedItemViewModel<string>()
                                {
                                    IsChecked = true,
                                    Item = cat
                                }))
                        }
                    })),
                Title = "New table",
                PostTableTextStyle = styleNames(new StyleRef(-1)),
                PreTableTextStyle = styleNames(new StyleRef(-1)),
                TitleStyle = styleNames(new StyleRef(-2)),
                TableStyle = "JalneTroLAW.TableStyle",
                TableEntryPattern = SingletonProvider.EvidencePatternMap.Unformat("{1} {2}{6}{3}\t{7}")
            };
        }

        /// <summary>
        /// Every out parameter is set to null first, so a cancelled dialog or an early return
        /// leaves all three as null. When importSettings is true the dialog offers only .xml and
        /// .docx. Otherwise it also offers .csv, .pdf and image files.
        /// </summary>
        public void ImportData(OfferOfEvidenceDataRoot data, bool importSettings, out OfferOfEvidenceDataRoot importedData, out IEnumerable<Evidence> importedEvidence, out string fileToImport)
        {
            importedData = null;
            fileToImport = null;
            importedEvidence = null;
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Title = Resources.ImportData;
            if (importSettings)
            {
                dlg.Filter = String.Format(Resources.SupportedFileTypes, "*.xml;*.docx;") + "|*.xml;*.docx|" + Resources.OfferOfEvidenceFile + "|*.xml|" + Resources.Document + "|*.docx";
            }
            else
            {
                dlg.Filter = String.Format(Resources.SupportedFileTypes, "*.xml;*.docx;*.csv;*.pdf;*.png;*.bmp;*.jpeg;*.jpg")
                    + "|*.xml;*.docx;*.csv;*.pdf;*.png;*.bmp;*.jpeg;*.jpg|"
                    + Resources.AllImageFiles + "|*.png;*.bmp;*.jpeg;*.jpg|"
                    + Resources.OfferOfEvidenceFile + "|*.xml|"
                    + Resources.Document + "|*.docx|"
                    + Resources.ExportCSVFile + "|*.csv";
            }
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                bool fileIsOpen = false;
                try
                {
                    // Opens the file once with FileShare.ReadWrite and closes it, to check that it
                    // can be read. fileIsOpen then lets the catch block tell an access failure
                    // apart from a failure while parsing.
                    var file = System.IO.File.Open(dlg.FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    file.Close();
                    fileIsOpen = true;
                    // The extension comparison is exact and case-sensitive. For example, "a.XML"
                    // skips this branch; with importSettings false it ends up returned as
                    // fileToImport.
                    if (Path.GetExtension(dlg.FileName) == ".xml")
                    {
                        Stream stream = dlg.OpenFile();
                        // The stream is deserialized non-strictly into a DataContainer and
                        // converted to a data root.
                        importedData = Utilities.LoadFromDataContainer(XmlHelper.DeserializeNotStrict<DataContainer>(stream), null, IntPtr.Zero);
                        stream.Close();
                        if (importSettings)
                        {
                            // When importing settings, the imported data is merged into data, and
                            // importedData is still returned to the caller.
                            ImportSettings(data, importedData);
                            ImportTables(data, importedData);
                        }
                        else
                        {
                            importedEvidence = importedData.AllEvidence;
                        }
                    }
                    else if (Path.GetExtension(dlg.FileName) == ".docx")
                    {
                        Exception ex = null;
                        // Reads the data stored inside the .docx. On failure the reason arrives in
                        // ex and is not thrown.
                        if (Importer.LoadCustomXMLPartFromDOCX(dlg.FileName, IntPtr.Zero, out importedData, out ex))
                        {
                            if (importSettings)
                            {
                                ImportSettings(data, importedData);
                                ImportTables(data, importedData);
                            }
                            else
                            {
                                importedEvidence = importedData.AllEvidence;
                            }
                        }
                        else
                        {
                            MigrationException mEx = ex as MigrationException;
                            // A MigrationException with VersionToNew shows the file's version next
                            // to DataContainer.CurrentDataVersion. Any other failure shows a
                            // generic message.
                            if(mEx != null 
                                && mEx.Detail == MigrationExcetptionDetail.VersionToNew)
                            {
                                MessageBox.Show(string.Format(Resources.ImportMigrationExceptionNewerVersion, mEx.From, DataContainer.CurrentDataVersion));
                            }
                            else
                            {
                                MessageBox.Show(Resources.DOCXImportFailedMessage);
                            }
                            return;
                        }
                    }
                    else if (!importSettings && Path.GetExtension(dlg.FileName) == ".csv")
                    {
                        importedEvidence = Importer.ImportCSV(dlg.FileName);
                    }
                    else if (!importSettings)
                    {
                        fileToImport = dlg.FileName;
                    }
                    else
                    {
                        MessageBox.Show(Resources.ImportFailed_UnknownFileExtension);
                    }
                }
                catch (Exception ex)
                {
                    // If the file could be opened, the exception is logged and all outputs are
                    // reset to null. Changes that ImportSettings had already merged into data
                    // before the failure stay in place.
                    if (fileIsOpen)
                    {
                        ExceptionDumper.DumpException(ex, false);
                        importedData = null;
                        fileToImport = null;
                        importedEvidence = null;
                        if (ex is MigrationException && ((MigrationException)ex).Detail == MigrationExcetptionDetail.VersionToNew)
                        {
                            MessageBox.Show(Resources.DataRootLoadDataException, string.Format(Resources.DataRootLoadDataExceptionNewerVersion, ((MigrationException)ex).From, DataContainer.CurrentDataVersion));
                        }
                        else
                        {
                            MessageBox.Show(Resources.SettingsImport, Resources.DataRootLoadDataExceptionDetail);
                        }
                    }
                    else
                    {
                        MessageBox.Show(Resources.ImportFailedCannotAccessFile);
                    }
                }
            }
        }

        private void ImportTables(OfferOfEvidenceDataRoot data, OfferOfEvidenceDataRoot importData)
        {
            foreach (var newTable in importData.Tables)
            {
                data.Tables.FirstOrDefault(t => t.ID == newTable.ID);
            }
        }

        /// <summary>
        /// Merges the imported settings. Categories are added when missing, types when no existing
        /// type has the same name (so an existing type keeps its own style), and languages when
        /// their LCID is not yet in data.LanguageIDs. The scalar settings and StampInfo are
        /// overwritten by the imported values, and the default style is formatted into
        /// data.DefaultStyle. The base, intro, number and text styles and InsertionBehaviour are
        /// not touched.
        /// </summary>
        private void ImportSettings(OfferOfEvidenceDataRoot data, OfferOfEvidenceDataRoot importData)
        {
            foreach (string category in importData.Categories)
            {
                if (!data.Categories.Contains(category))
                {
                    data.Categories.Add(category);
                }
            }
            foreach (EvidenceType newType in importData.Types)
            {
                if (!data.Types.Any(t => t.Name == newType.Name))
                {
                    data.Types.Add(newType);
                }
            }
            foreach (int langID in importData.LanguageIDs)
            {
                if (!data.LanguageIDs.Contains(langID))
                {
                    data.Languages.Add(new CultureInfo(langID));
                }
            }
            data.AutoPlaceEvidenceFiles = importData.AutoPlaceEvidenceFiles;
            data.DateFormat = importData.DateFormat;
            data.DefaultLanguage = importData.DefaultLanguage;
            data.GroupEvidence = importData.GroupEvidence;
            data.NumberPerType = importData.NumberPerType;
            data.DatePrefix = importData.DatePrefix;
            data.StartNumber = importData.StartNumber;
            data.OutputNaming = importData.OutputNaming;
            data.SortMethod = importData.SortMethod;
            data.StampInfo = importData.StampInfo;
            CopyAndFormatStyle(importData.DefaultStyle, data.DefaultStyle);
        }

        /// <summary>
        /// Runs CopyAndFormatStyle with the same object as source and target, first for the default
        /// style and then for every type's style. This formats their patterns in place and fills
        /// blank secondary patterns from the primary ones when no secondary style is used.
        /// </summary>
        public void CorrectPattern(OfferOfEvidenceDataRoot data)
        {
            CopyAndFormatStyle(data.DefaultStyle, data.DefaultStyle);
            foreach(var evidenceType in data.Types)
            {
                CopyAndFormatStyle(evidenceType.Style, evidenceType.Style);
            }
        }

        /// <summary>
        /// Names styles by casting each one to StyleRef and reading NameLocal.
        /// </summary>
        public TableViewModel CreateNewTable(OfferOfEvidenceDataRoot data)
        {
            return CreateNewTable(data, s => ((StyleRef)s).NameLocal);
        }

        /// <summary>
        /// Discards all three outputs. Only the settings merge into data, done when importSettings
        /// is true, has any lasting effect.
        /// </summary>
        public void ImportData(OfferOfEvidenceDataRoot data, bool importSettings)
        {
            OfferOfEvidenceDataRoot importedData;
            IEnumerable<Evidence> importedEvidence;
            string fileToImport;
            ImportData(data, importSettings, out importedData, out importedEvidence, out fileToImport);
        }

        /// <summary>
        /// The order of steps matters. Category and type renames are applied to evidence and tables
        /// before deletions are worked out, so deletions compare against the new names. The list
        /// view models are committed with Perform only after their ReplacedItems and DeletedItems
        /// have been read. The callbacks let the caller remove evidence and table bookmarks from
        /// the document.
        /// </summary>
        public void CommitToData(SettingsWindowViewModel viewModel, OfferOfEvidenceDataRoot data, FileRepository.FileRepository fileRepository, Func<string, StyleRef> nameToStyleRef, Action<Evidence, bool> evidenceDeleter, Action<BookmarkIdentifier> bookmarkDeleter)
        {
            data.DefaultLanguage = viewModel.DefaultLanguage;
            data.GroupEvidence = viewModel.GroupEvidence;
            data.EvidenceBaseStyle = nameToStyleRef(viewModel.EvidenceBaseStyle);
            data.EvidenceIntroStyle = nameToStyleRef(viewModel.EvidenceIntroStyle);
            data.EvidenceNumberStyle = nameToStyleRef(viewModel.EvidenceNumberStyle);
            data.EvidenceTextStyle = nameToStyleRef(viewModel.EvidenceTextStyle);
            data.SortMethod = viewModel.SortMethod;
            data.DatePrefix = viewModel.DatePrefix;
            data.NumberPerType = viewModel.NumberPerType;
            data.StartNumber = viewModel.StartNumber;
            data.DateFormat = viewModel.DateFormat;
            data.InsertionBehaviour = viewModel.InsertionBehaviour;
            data.AutoPlaceEvidenceFiles = viewModel.AutoPlaceEvidenceFiles;
            // The new naming pattern is compared in its formatted form. The result is used below
            // only when the repository path itself has not changed.
            var newOutputNaming = SingletonProvider.EvidencePatternMap.Format(viewModel.OutputNaming);
            var outputNamingHasChanged = data.OutputNaming != newOutputNaming;
            data.OutputNaming = newOutputNaming;
            CopyAndFormatStyle(viewModel.DefaultEvidenceType.Style, data.DefaultStyle);
            // If the path changed and the repository already exists, it is moved to the new path
            // resolved against the document's directory. If it does not exist yet, only the
            // relative path is recorded. If the path is unchanged but the naming changed, the
            // existing file names are validated.
            if (fileRepository != null)
            {
                if (viewModel.EvidenceFileRepository != fileRepository.RelativePath)
                {
                    if (fileRepository.IsCreated)
                    {
                        var docPath = Path.GetDirectoryName(data.DocumentPath);
                        fileRepository.MoveTo(Utilities.GetAbsolutePathUnsafe(docPath, viewModel.EvidenceFileRepository, true), docPath);
                    }
                    else
                    {
                        fileRepository.SetRelativePath(viewModel.EvidenceFileRepository);
                    }
                }
                else if (outputNamingHasChanged)
                {
                    fileRepository.ValidateFileNames();
                }
            }
            else
            {
                // Without a live repository, only the path in the serialized table is updated.
                data.FileRepositoryTable.RelativePath = viewModel.EvidenceFileRepository;
            }
            data.StampedFilesRepository = SingletonProvider.StampedFilesPatternMap.Format(viewModel.StampedFilesRepository);

            // Replace categories
            foreach (var evidence in data.AllEvidence.Where(e => viewModel.Categories.ReplacedItems.ContainsKey(e.Category)))
            {
                evidence.Category = viewModel.Categories.ReplacedItems[evidence.Category];
            }

            // Replace types
            foreach (var evidence in data.AllEvidence)
            {
                // Type replacements are keyed by EvidenceType but matched by name. If several keys
                // share a name, the first one found wins.
                var replacedType = viewModel.Types.ReplacedItems.Keys.FirstOrDefault(t => t.Name == evidence.Type);
                if (replacedType != null)
                {
                    evidence.Type = viewModel.Types.ReplacedItems[replacedType].Name;
                }
            }

            // Replace and delete tables
            foreach (var table in data.Tables.Where(e => viewModel.Tables.DeletedItems.Any(t => t.ID == e.ID)).ToList())
            {
                bookmarkDeleter(table);
                data.Tables.Remove(table);
            }
            viewModel.Tables.Perform();
            // ActualList is read after Tables.Perform. A table view whose ID is not yet in data
            // gets a new Table with that ID, and then every matched table is overwritten from its
            // view.
            foreach (var table in viewModel.Tables.ActualList)
            {
                if (!data.Tables.Any(t => t.ID == table.ID))
                {
                    data.Tables.Add(new Table() { ID = table.ID });
                }
                UpdateData(data.Tables.First(oT => oT.ID == table.ID), table, nameToStyleRef);
            }
            // Runs after UpdateData, so ListCriterias holds only the checked types and categories.
            // Both loops run backwards, so RemoveAt never shifts an index that has not been
            // visited yet.
            foreach (var table in data.Tables.ToList())
            {
                for (int i = table.ListCriterias.Count - 1; i > -1; i--)
                {
                    var filter = table.ListCriterias[i];
                    var replacedType = viewModel.Types.ReplacedItems.Keys.FirstOrDefault(t => t.Name == filter.Type);
                    if (replacedType != null)
                    {
                        filter.Type = viewModel.Types.ReplacedItems[replacedType].Name;
                    }
                    // The rename above runs first, so this deletion check compares the new type
                    // name.
                    if (viewModel.Types.DeletedItems.Any(t => t.Name == filter.Type))
                    {
                        table.ListCriterias.RemoveAt(i);
                    }
                    else
                    {
                        for (int j = filter.Categories.Count - 1; j > -1; j--)
                        {
                            if (viewModel.Categories.ReplacedItems.ContainsKey(filter.Categories[j]))
                            {
                                filter.Categories[j] = viewModel.Categories.ReplacedItems[filter.Categories[j]];
                            }

                            // This check reads the category after the possible rename at the same
                            // index, so a category that is both renamed and deleted is judged by
                            // its new name.
                            if (viewModel.Categories.DeletedItems.Contains(filter.Categories[j]))
                            {
                                filter.Categories.RemoveAt(j);
                            }

                        }
                        // A filter left without any category matches nothing, so it is removed.
                        // For example, a type checked in the table view with no category checked
                        // ends here.
                        if (filter.Categories.Count == 0)
                        {
                            table.ListCriterias.RemoveAt(i);
                        }
                    }
                    // Once the last criterion is removed, the table and its bookmarks are deleted.
                    // A table whose ListCriterias was already empty never enters this loop and is
                    // kept.
                    if (table.ListCriterias.Count == 0)
                    {
                        bookmarkDeleter(table);
                        data.Tables.Remove(table);
                    }
                }
            }

            // Delete evidence
            var deletedEvidence = new List<Evidence>(data.AllEvidence
                .Where(e => viewModel.Categories.DeletedItems.Contains(e.Category) ||
                            viewModel.Types.DeletedItems.Any(et => et.Name == e.Type) ||
                            viewModel.Languages.DeletedItems.Select(c => c.LCID).Contains(e.Text.LCID)));
            foreach (var evidence in deletedEvidence)
            {
                evidenceDeleter(evidence, true);
            }

            // Perform edits
            viewModel.Categories.Perform();
            // Perform runs only now, after every read of ReplacedItems and DeletedItems above.
            viewModel.Languages.Perform();
            viewModel.Types.Perform();

            // StampInfo
            data.StampInfo.ImageRectangle = viewModel.StampWindowViewModel.MakeRelativeOrAbsolute(viewModel.StampWindowViewModel.PositionOrigin, viewModel.StampWindowViewModel.ImageRectangle);
            data.StampInfo.TextRectangle = viewModel.StampWindowViewModel.MakeRelativeOrAbsolute(viewModel.StampWindowViewModel.PositionOrigin, viewModel.StampWindowViewModel.TextRectangle);
            // A profile stamp stores only the image path. An embedded stamp re-reads the image
            // only when the file name differs from the stored path, and re-encodes it as PNG
            // bytes. If loading or saving fails, the stored bytes, path and type are left as they
            // were.
            if (viewModel.StampWindowViewModel.StampImageType == StampImageType.Profile)
            {
                data.StampInfo.ImagePath = viewModel.StampWindowViewModel.ImageFileName;
                data.StampInfo.StampImageType = StampImageType.Profile;
            }
            else
            {
                if (data.StampInfo.ImagePath != viewModel.StampWindowViewModel.ImageFileName)
                {
                    try
                    {
                        MemoryStream stream = new MemoryStream();
                        Bitmap imageBitMap = new Bitmap(viewModel.StampWindowViewModel.ImageFileName);
                        imageBitMap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                        imageBitMap.Dispose();
                        data.StampInfo.StampImageBytes = stream.ToArray();
                        stream.Dispose();
                        data.StampInfo.ImagePath = viewModel.StampWindowViewModel.ImageFileName;
                        data.StampInfo.StampImageType = StampImageType.Embedded;
                    }
                    catch
                    {
                        // The image was not saved, so do nothing.
                    }
                    GC.Collect();
                }
            }
            data.StampInfo.PositionOrigin = viewModel.StampWindowViewModel.PositionOrigin;
            data.StampInfo.StampFirstPageOnly = viewModel.StampWindowViewModel.StampFirstPageOnly;
            data.StampInfo.IsEnabled = viewModel.StampWindowViewModel.IsEnabled;
            data.StampInfo.LeftSideSpacing = viewModel.StampWindowViewModel.LeftSideSpacing;
            data.StampInfo.BottomSideSpacing = viewModel.StampWindowViewModel.BottomSideSpacing;
            data.StampInfo.RightSideSpacing = viewModel.StampWindowViewModel.RightSideSpacing;
            data.StampInfo.TopSideSpacing = viewModel.StampWindowViewModel.TopSideSpacing;
            data.StampInfo.TextPattern = SingletonProvider.EvidencePatternMap.Format(viewModel.StampWindowViewModel.StampText);
            // Copies the WPF colour channel by channel into a System.Drawing colour and stores it
            // as an ARGB integer.
            data.StampInfo.FontColor = System.Drawing.Color.FromArgb(viewModel.StampWindowViewModel.FontColor.Color.A,
                viewModel.StampWindowViewModel.FontColor.Color.R, viewModel.StampWindowViewModel.FontColor.Color.G, viewModel.StampWindowViewModel.FontColor.Color.B).ToArgb();
            data.StampInfo.FontFamily = viewModel.StampWindowViewModel.FontFamily;
            data.StampInfo.FontSize = viewModel.StampWindowViewModel.FontSize;
            // Reset first, then set as independent flags. Italic and bold give Italic | Bold,
            // while any other WPF style or weight maps to neither flag.
            data.StampInfo.FontStyle = 0;
            if (viewModel.StampWindowViewModel.FontStyle == System.Windows.FontStyles.Italic)
            {
                data.StampInfo.FontStyle = data.StampInfo.FontStyle | Data.StampFontStyle.Italic;
            }
            if (viewModel.StampWindowViewModel.FontWeight == System.Windows.FontWeights.Bold)
            {
                data.StampInfo.FontStyle = data.StampInfo.FontStyle | Data.StampFontStyle.Bold;
            }
            // Reformats the default style and every type's style in place. This also formats the
            // type styles that GetSettingsWindowViewModel unformatted.
            CorrectPattern(data);
        }

        /// <summary>
        /// Copies the listed fields from newEvidence onto the existing oldEvidence object, so code
        /// that holds a reference to oldEvidence sees the new values. Fields not listed here keep
        /// their old values.
        /// </summary>
        public void UpdateData(Evidence oldEvidence, Evidence newEvidence)
        {
            oldEvidence.Category = newEvidence.Category;
            oldEvidence.CreationTime = newEvidence.CreationTime;
            oldEvidence.Creator = newEvidence.Creator;
            oldEvidence.LastEdited = newEvidence.LastEdited;
            oldEvidence.LastEditedBy = newEvidence.LastEditedBy;
            oldEvidence.Number = newEvidence.Number;
            oldEvidence.IsFixed = newEvidence.IsFixed;
            oldEvidence.Prefix = newEvidence.Prefix;
            oldEvidence.Suffix = newEvidence.Suffix;
            oldEvidence.Text = newEvidence.Text;
            oldEvidence.Type = newEvidence.Type;
            oldEvidence.Date = newEvidence.Date;
            oldEvidence.DatePrefix = newEvidence.DatePrefix;
            oldEvidence.File = newEvidence.File;
            oldEvidence.UseDate = newEvidence.UseDate;
            oldEvidence.CourtNumber = newEvidence.CourtNumber;
            oldEvidence.CounterPartyNumber = newEvidence.CounterPartyNumber;
            oldEvidence.Notes = newEvidence.Notes;
            oldEvidence.Keywords = newEvidence.Keywords;
            
        }

        /// <summary>
        /// The table's ID is not changed. ListCriterias is rebuilt from the view: only checked
        /// types are kept, each with only its checked categories. A checked type with no checked
        /// categories gives a filter with an empty Categories list, and CommitToData then removes
        /// that filter.
        /// </summary>
        public void UpdateData(Table oldTable, TableViewModel view, Func<string, StyleRef> nameToStyleRef)
        {
            oldTable.PostTableText = view.PostTableText;
            oldTable.PostTableTextStyle = nameToStyleRef(view.PostTableTextStyle);
            oldTable.TableStyle = nameToStyleRef(view.TableStyle);
            oldTable.Title = view.Title;
            oldTable.TitleStyle = nameToStyleRef(view.TitleStyle);
            oldTable.ListCriterias = new System.Collections.ObjectModel.ObservableCollection<TypeCategoryFilter>(
                view.ListCriterias.Where(i => i.IsChecked).Select(c => new TypeCategoryFilter()
                {
                    Categories =  new System.Collections.ObjectModel.ObservableCollection<string>(c.Item.Categories.Where(i => i.IsChecked).Select(i => i.Item)),
                    Type = c.Item.Type
                }));

            oldTable.PreTableText = view.PreTableText;
            oldTable.PreTableTextStyle = nameToStyleRef(view.PreTableTextStyle);
            oldTable.TableEntryPattern = SingletonProvider.EvidencePatternMap.Format(view.TableEntryPattern);
        }

        /// <summary>
        /// The repository is rebuilt from data.FileRepositoryTable and the document path. Built-in
        /// style names become StyleRefs by their built-in style, and other names become StyleRefs
        /// by name. Both callbacks do nothing: deleted evidence is not removed from the document,
        /// and deleted tables are dropped from data.Tables without any bookmark work.
        /// </summary>
        public void CommitToData(SettingsWindowViewModel viewModel, OfferOfEvidenceDataRoot data)
        {
            CommitToData(viewModel, data, FileRepository.FileRepository.FromSerializableTable(data.FileRepositoryTable, data.DocumentPath), 
                name => !BuiltInStyleDictionary.IsBuiltInStyle(name, true) ? new StyleRef(name) : new StyleRef(BuiltInStyleDictionary.GetWdBuiltinStyleByLocalname(name, true)), (e, b) => { }, t => { });
        }
    }
}
