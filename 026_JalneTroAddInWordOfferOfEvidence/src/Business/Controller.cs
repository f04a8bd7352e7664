using JalneTro.AddIn.Shared.OfferOfEvidence.Localization;
using JalneTro.AddIn.Word.OfferOfEvidence.Data;
using JalneTro.AddIn.Word.OfferOfEvidence.FileSources;
using JalneTro.AddIn.Word.OfferOfEvidence.FileSources.FileSystem;
using JalneTro.AddIn.Word.OfferOfEvidence.ViewModel;
using JalneTro.Core.Diagnostics;
using JalneTro.Core.Settings;
using JalneTro.Core.WaitDialog;
using JalneTro.Shared.Document;
using JalneTro.Shared.Helper;
using NetOffice.OfficeApi.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Business
{
    /// <summary>
    /// The evidence list of one document: loads and saves its data part, numbers, inserts,
    /// imports, exports and publishes evidence, and serves the views of the pane.
    /// </summary>
    public class Controller : IViewModelController
    {
        #region Fields

        private readonly JalneTro.AddIn.Shared.Binding.Document document;
        private readonly DocumentController docController;
        private OfferOfEvidenceDataRoot data;
        private FileRepository.FileRepository fileRepository;
        private LawyerModulePaneViewModel lawyerModulePaneViewModel;
        private bool isOfferOfEvidenceDoc;

        #endregion

        /// <summary>
        /// Raised when the data's UI language changes, so the pane can be built anew.
        /// </summary>
        public event EventHandler UILanguageChanged;

        public Controller(JalneTro.AddIn.Shared.Binding.Document document, DocumentController docController)
        {
            this.document = document;
            this.docController = docController;
            Synchronizer = new Synchronizer(this, docController);
            ParagraphNumberingController = new ParagraphNumberingController(this, document.WordDocument,
                SingletonProvider.MarginStyleName, SingletonProvider.NumberingShapeNamePrefix, SingletonProvider.NumberingShapeBookmarkPrefix);
            docController.Init(this, document, Synchronizer);
            LoadData();
        }

        #region Properties

        public OfferOfEvidenceDataRoot Data => data;

        /// <summary>
        /// True once the document holds a data part.
        /// </summary>
        public bool IsOfferOfEvidenceDoc => isOfferOfEvidenceDoc;

        /// <summary>
        /// A template being edited, whose settings are edited through the client.
        /// </summary>
        public bool IsDesignMode => docController.GetJalneTroPart()?.BindingMode == JalneTroDocumentModeEnum.EditTemplate;

        public Synchronizer Synchronizer { get; }

        public ParagraphNumberingController ParagraphNumberingController { get; }

        public Dictionary<string, Evidence> BookmarkToEvidenceLookup { get; } = new Dictionary<string, Evidence>();

        public Dictionary<string, Table> BookmarkToTableLookup { get; } = new Dictionary<string, Table>();

        public IntPtr WindowHwnd => docController.GetDocumentWindowHwnd();

        /// <summary>
        /// Built on first use; later changes of the data update it in place.
        /// </summary>
        public LawyerModulePaneViewModel LawyerModulePaneViewModel
        {
            get
            {
                if (lawyerModulePaneViewModel == null)
                {
                    CreateUpdateViewModel();
                }
                return lawyerModulePaneViewModel;
            }
        }

        #endregion

        #region Data

        /// <summary>
        /// Reads the data part of the document (or default data) and indexes its bookmarks.
        /// </summary>
        public void LoadData()
        {
            if (data != null)
            {
                data.PropertyChanged -= Data_PropertyChanged;
            }
            data = docController.LoadData(out isOfferOfEvidenceDoc);
            data.PropertyChanged += Data_PropertyChanged;
            fileRepository = FileRepository.FileRepository.FromSerializableTable(data.FileRepositoryTable, data.DocumentPath);
            fileRepository.NamingFunction = GetRepositoryFileName;

            BookmarkToEvidenceLookup.Clear();
            BookmarkToTableLookup.Clear();
            foreach (var evidence in data.AllEvidence)
            {
                foreach (var bookmark in evidence.Occurrences.Concat(evidence.CrossReferences))
                {
                    BookmarkToEvidenceLookup[bookmark.BookmarkID] = evidence;
                }
            }
            foreach (var table in data.Tables)
            {
                BookmarkToTableLookup[table.BookmarkID] = table;
            }
        }

        private void Data_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(OfferOfEvidenceDataRoot.UILanguage))
            {
                UILanguageChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Writes the data part; from then on the document is an offer of evidence document.
        /// </summary>
        public void SaveData(bool markDocumentAsChanged)
        {
            data.FileRepositoryTable = fileRepository.GetSerializableTable(data.DocumentPath);
            docController.SaveCxml(XmlHelper.Serialize(Utilities.WrapIntoDataContainer(data)));
            isOfferOfEvidenceDoc = true;
            if (markDocumentAsChanged)
            {
                docController.SetDocumentAsUnsaved();
            }
        }

        /// <summary>
        /// Called before Word saves. On the second save the document has its final path, so the
        /// file repository is placed beside it and its files are copied there.
        /// </summary>
        public void SaveDocument(bool isAutoSave, bool isSecondSave, string fullName = null)
        {
            if (isSecondSave && !isAutoSave && fullName != null && data.AutoPlaceEvidenceFiles && fileRepository.Files.Any())
            {
                var directory = Path.GetDirectoryName(fullName);
                fileRepository.MoveTo(Utilities.GetAbsolutePathUnsafe(directory, fileRepository.RelativePath, true), directory);
            }
            if (fullName != null)
            {
                data.DocumentPath = fullName;
            }
            SaveData(false);
        }

        public string GetWordML()
        {
            return docController.GetWordML();
        }

        #endregion

        #region Evidence

        /// <summary>
        /// A copy of the evidence for the edit window, or a new evidence in the current tab's
        /// category. Previous and next are the neighbours in the current tab.
        /// </summary>
        public CreateEditEvidenceWindowViewModel GetCreateEditEvidenceWindowViewModel(Evidence evidence)
        {
            var viewModel = new CreateEditEvidenceWindowViewModel
            {
                AllLanguages = data.Languages,
                AllCategories = data.Categories,
                AllTypes = new ObservableCollection<string>(data.Types.Select(t => t.Name)),
                NameToTypeLookup = data.Types.ToLookup(t => t.Name),
                DefaultNumbering = data.DefaultStyle.Numbering,
                AvailableFileSources = FileSourcesManager.GetAvailableFileSources(document.WordDocument),
                WindowTitle = evidence == null ? Resources.CreateNewEvidenceWindowTitle : Resources.EditEvidenceWindowTitle
            };
            var tab = LawyerModulePaneViewModel.CurrentTab;
            if (evidence == null)
            {
                var category = string.IsNullOrEmpty(tab.Category) ? data.Categories.First() : tab.Category;
                var type = data.Types.First().Name;
                var now = DateTime.Now;
                viewModel.Evidence = new Evidence
                {
                    ID = Guid.NewGuid(),
                    Category = category,
                    Type = type,
                    Number = GetFreeNumber(type, category),
                    Text = new EvidenceText { Language = data.DefaultLanguage },
                    CreationTime = now,
                    LastEdited = now,
                    Creator = Utilities.GetCurrentUserName(),
                    LastEditedBy = Utilities.GetCurrentUserName(),
                    DatePrefix = data.DatePrefix,
                    Prefix = "",
                    Suffix = ""
                };
            }
            else
            {
                viewModel.Evidence = evidence.GetViewModelDataCopy();
                viewModel.NewFileName = evidence.File.Source?.ToString();
                var index = tab.FilteredView.IndexOf(evidence);
                if (index > -1)
                {
                    viewModel.LastEvidence = index > 0 ? tab.FilteredView[index - 1] : null;
                    viewModel.NextEvidence = index < tab.FilteredView.Count - 1 ? tab.FilteredView[index + 1] : null;
                }
            }
            viewModel.Changed = false;
            return viewModel;
        }

        /// <summary>
        /// Stores the evidence of the edit window: a new one is added, an existing one is updated
        /// and rewritten wherever the document shows it.
        /// </summary>
        public void CommitToData(CreateEditEvidenceWindowViewModel viewModel)
        {
            var evidence = viewModel.Evidence;
            evidence.LastEdited = DateTime.Now;
            evidence.LastEditedBy = Utilities.GetCurrentUserName();
            if (viewModel.NewFileName != evidence.File.Source?.ToString())
            {
                var replacedRepositoryFile = GetRepositoryGuid(evidence.File);
                if (replacedRepositoryFile != Guid.Empty)
                {
                    fileRepository.Delete(replacedRepositoryFile);
                }
                evidence.File = new EvidenceFile
                {
                    InheritsSettingsOfType = evidence.File.InheritsSettingsOfType,
                    PublishOption = evidence.File.PublishOption
                };
                AttachFile(evidence, string.IsNullOrEmpty(viewModel.NewFileName) ? null : new Uri(viewModel.NewFileName));
            }

            var existing = data.AllEvidence.FirstOrDefault(e => e.ID == evidence.ID);
            if (existing == null)
            {
                CheckNumber(evidence);
                data.AllEvidence.Add(evidence);
            }
            else
            {
                ViewModelController.Singleton.UpdateData(existing, evidence);
                CheckNumber(existing);
                Synchronizer.SynchronizeEvidence(existing, new Synchronizer.SynchronizationContext(1), true);
            }
            SaveData(true);
            viewModel.Changed = false;
        }

        /// <summary>
        /// Creates an evidence for a file of the file system and adds it to the list.
        /// </summary>
        public Evidence CreateEvidenceFromFile(string path)
        {
            var evidence = new FileSystemSource().CreateEvidenceFromFile(path);
            ImportEvidence(new[] { evidence }, null, true, true);
            return evidence;
        }

        /// <summary>
        /// Adds evidence from another document, an exported list or a file source. Evidence gets a
        /// new ID where its own is taken, and loses the bookmarks of its old document. Unknown
        /// categories, types and languages are added; missing ones get the first of this
        /// document. Files of source's repository are resolved through it.
        /// </summary>
        public void ImportEvidence(IEnumerable<Evidence> evidence, OfferOfEvidenceDataRoot source, bool assignNewNumbers, bool importFiles)
        {
            var sourceRepository = source == null ? null : FileRepository.FileRepository.FromSerializableTable(source.FileRepositoryTable, source.DocumentPath);
            foreach (var e in evidence)
            {
                if (e.ID == Guid.Empty || data.AllEvidence.Any(o => o.ID == e.ID))
                {
                    e.ID = Guid.NewGuid();
                }
                e.Occurrences.Clear();
                e.CrossReferences.Clear();
                if (string.IsNullOrEmpty(e.Category))
                    e.Category = data.Categories.First();
                else if (!data.Categories.Contains(e.Category))
                    data.Categories.Add(e.Category);
                if (string.IsNullOrEmpty(e.Type))
                    e.Type = data.Types.First().Name;
                else if (!data.Types.Any(t => t.Name == e.Type))
                    data.Types.Add(new EvidenceType(e.Type));
                if (e.Text.Language == null)
                    e.Text.Language = data.DefaultLanguage;
                else if (!data.Languages.Any(l => l.LCID == e.Text.LCID))
                    data.Languages.Add(e.Text.Language);

                var file = e.File ?? new EvidenceFile();
                e.File = new EvidenceFile { InheritsSettingsOfType = file.InheritsSettingsOfType, PublishOption = file.PublishOption };
                if (importFiles && file.Source != null)
                {
                    var repositoryGuid = GetRepositoryGuid(file);
                    var path = repositoryGuid == Guid.Empty ? null : sourceRepository?.GetFile(repositoryGuid)?.FileName;
                    AttachFile(e, path != null ? new Uri(new FileSystemSource().Protocol + ":" + Uri.EscapeDataString(path)) : repositoryGuid == Guid.Empty ? file.Source : null);
                }
                if (assignNewNumbers || e.Number < data.StartNumber)
                {
                    e.Number = GetFreeNumber(e.Type, e.Category);
                }
                data.AllEvidence.Add(e);
            }
            SaveData(true);
            UpdateViewModel();
        }

        /// <summary>
        /// Removes the evidence, its marks in the document and its repository file. Unless
        /// withoutConfirmation, the user is asked first.
        /// </summary>
        public void Delete(Evidence evidence, bool withoutConfirmation = false)
        {
            var bookmarks = evidence.Occurrences.Concat(evidence.CrossReferences).ToList();
            if (!withoutConfirmation && MessageBox.Show(bookmarks.Count > 0 ? Resources.DeleteEvidenceWithOccurences : Resources.DeleteEvidenceWithoutOccurences,
                Resources.Delete, MessageBoxButton.YesNo) != MessageBoxResult.Yes)
            {
                return;
            }

            docController.StartCustomUndoRecord();
            try
            {
                foreach (var bookmark in bookmarks)
                {
                    docController.DeleteBookmark(bookmark);
                    BookmarkToEvidenceLookup.Remove(bookmark.BookmarkID);
                }
            }
            finally
            {
                docController.EndCustomUndoRecord();
            }
            var repositoryGuid = GetRepositoryGuid(evidence.File);
            if (repositoryGuid != Guid.Empty)
            {
                fileRepository.Delete(repositoryGuid);
            }
            data.AllEvidence.Remove(evidence);
            foreach (var table in data.Tables.Where(t => IsListed(t, evidence)).ToList())
            {
                Synchronizer.SynchronizeTable(table, new Synchronizer.SynchronizationContext(0), false);
            }
            SaveData(true);
        }

        #endregion

        #region Numbering

        /// <summary>
        /// The lowest number from the start number on that no evidence of the same category (and,
        /// when numbering per type, the same type) holds.
        /// </summary>
        public int GetFreeNumber(string type, string category)
        {
            return GetFreeNumber(type, category, Guid.Empty);
        }

        private int GetFreeNumber(string type, string category, Guid except)
        {
            var used = new HashSet<int>(GetNumberingGroup(type, category).Where(e => e.ID != except).Select(e => e.Number));
            var number = data.StartNumber;
            while (used.Contains(number))
            {
                number++;
            }
            return number;
        }

        private IEnumerable<Evidence> GetNumberingGroup(string type, string category)
        {
            return data.AllEvidence.Where(e => e.Category == category && (!data.NumberPerType || e.Type == type));
        }

        /// <summary>
        /// Gives the evidence a free number when its own lies below the start number or is held by
        /// another evidence of its group. Fixed numbers are kept.
        /// </summary>
        public void CheckNumber(Evidence evidence)
        {
            if (!evidence.IsFixed && (evidence.Number < data.StartNumber ||
                GetNumberingGroup(evidence.Type, evidence.Category).Any(e => e.ID != evidence.ID && e.Number == evidence.Number)))
            {
                evidence.Number = GetFreeNumber(evidence.Type, evidence.Category, evidence.ID);
            }
        }

        /// <summary>
        /// Numbers every group anew from the start number in the order of the sort method; fixed
        /// numbers stay and are skipped.
        /// </summary>
        public void SortAndNumber()
        {
            Synchronizer.CompleteSynchronize();
            IEnumerable<Evidence> sorted;
            switch (data.SortMethod)
            {
                case SortMethod.OrderByCreationDate:
                    sorted = data.AllEvidence.OrderBy(e => e.CreationTime);
                    break;
                case SortMethod.OrderByEvidenceDate:
                    sorted = data.AllEvidence.OrderBy(e => e.Date ?? DateTime.MaxValue);
                    break;
                default:
                    sorted = data.AllEvidence.OrderBy(e => e.Occurrences.Count > 0 ? e.Occurrences.Min(o => o.StartIndex) : int.MaxValue);
                    break;
            }
            foreach (var group in sorted.GroupBy(e => Tuple.Create(e.Category, data.NumberPerType ? e.Type : null)))
            {
                var taken = new HashSet<int>(group.Where(e => e.IsFixed).Select(e => e.Number));
                var number = data.StartNumber;
                foreach (var evidence in group.Where(e => !e.IsFixed))
                {
                    while (taken.Contains(number))
                    {
                        number++;
                    }
                    evidence.Number = number++;
                }
            }
            SaveData(true);
            Synchronizer.CompleteSynchronize();
        }

        #endregion

        #region Document

        public bool InsertIntoDocument(Evidence evidence)
        {
            return evidence != null && SaveIf(docController.InsertIntoDocument(evidence));
        }

        public bool InsertIntoDocument(Table table)
        {
            return table != null && SaveIf(docController.InsertIntoDocument(table));
        }

        public bool InsertCrossReference(Evidence evidence)
        {
            return SaveIf(docController.InsertCrossReference(evidence));
        }

        public bool DoDragAndDrop(DependencyObject sender, Evidence evidence)
        {
            return SaveIf(docController.DoDragAndDrop(sender, evidence));
        }

        private bool SaveIf(bool changed)
        {
            if (changed)
            {
                SaveData(true);
            }
            return changed;
        }

        /// <summary>
        /// Brings evidence, tables and fields of the document up to date.
        /// </summary>
        public void CompleteSync()
        {
            Synchronizer.CompleteSynchronize();
            docController.UpdateFields();
            SaveData(false);
        }

        /// <summary>
        /// True when the ranges overlap or touch.
        /// </summary>
        public bool CheckCollision(int start1, int end1, int start2, int end2)
        {
            return start1 <= end2 && start2 <= end1;
        }

        /// <summary>
        /// The evidence a table lists: per filter of the table, the evidence of its type and
        /// categories by number.
        /// </summary>
        public List<Evidence> GetTableElements(Table table)
        {
            return table.ListCriterias.SelectMany(filter => data.AllEvidence
                .Where(e => e.Type == filter.Type && filter.Categories.Contains(e.Category))
                .OrderBy(e => e.Number)).ToList();
        }

        private static bool IsListed(Table table, Evidence evidence)
        {
            return table.ListCriterias.Any(f => f.Type == evidence.Type || f.Categories.Contains(evidence.Category));
        }

        /// <summary>
        /// Patterns for an evidence line: the first occurrence uses the primary pattern, later
        /// ones the secondary pattern when the style has it switched on. The style is the type's
        /// own or the default one.
        /// </summary>
        public void GetCorrectPattern(Evidence evidence, bool isFirstOccurrence, out string linePrefix, out string textPattern, out string suffixPattern, out string crossReferencePattern)
        {
            var type = data.Types.FirstOrDefault(t => t.Name == evidence.Type);
            var style = type != null && type.HasOwnSettings ? type.Style : data.DefaultStyle;
            var pattern = !isFirstOccurrence && style.UseSecondaryStyle ? style.SecondaryPattern : style.PrimaryPattern;
            linePrefix = pattern.EvidenceLinePrefix;
            textPattern = pattern.TextEvidencePattern;
            suffixPattern = pattern.SuffixEvidencePattern;
            crossReferencePattern = style.CRefEvidencePattern;
        }

        #endregion

        #region Files

        /// <summary>
        /// Sets the evidence's file. A file that its source allows to be imported goes into the
        /// repository when files are placed automatically; any other is referenced where it is.
        /// </summary>
        private void AttachFile(Evidence evidence, Uri uri)
        {
            if (uri == null)
            {
                return;
            }
            var source = FileSourcesManager.GetSource(uri);
            var path = source == null ? GetFilePath(uri) : source.GetFilePath(uri, document.WordDocument);
            evidence.File.DisplayName = Path.GetFileName(path);
            if (source != null && data.AutoPlaceEvidenceFiles && source.ImportIntoRepository(uri))
            {
                fileRepository.ImportFile(path, guid => evidence.File.Source = new Uri(FileSourcesManager.RepositoryProtocol + "://" + guid));
            }
            else
            {
                evidence.File.Source = uri;
            }
        }

        private static Guid GetRepositoryGuid(EvidenceFile file)
        {
            Guid guid;
            return file?.Source != null && file.Source.Scheme == FileSourcesManager.RepositoryProtocol && Guid.TryParse(file.Source.Host, out guid) ? guid : Guid.Empty;
        }

        /// <summary>
        /// Repository files are named after the output naming of their evidence.
        /// </summary>
        private string GetRepositoryFileName(string originalFileName, Guid fileIdentifier)
        {
            var evidence = data.AllEvidence.FirstOrDefault(e => GetRepositoryGuid(e.File) == fileIdentifier);
            return evidence == null ? originalFileName : Utilities.GetString(evidence, data.OutputNaming, data);
        }

        private string GetFilePath(Uri uri)
        {
            if (uri == null)
            {
                return null;
            }
            if (uri.Scheme == FileSourcesManager.RepositoryProtocol)
            {
                Guid guid;
                return Guid.TryParse(uri.Host, out guid) ? fileRepository.GetFile(guid)?.FileName : null;
            }
            return FileSourcesManager.GetFilePath(uri, document.WordDocument);
        }

        public string GetFilePath(EvidenceFile file)
        {
            return GetFilePath(file?.Source);
        }

        public string GetFilePath(string fileIdentifier)
        {
            return string.IsNullOrEmpty(fileIdentifier) ? null : GetFilePath(new Uri(fileIdentifier));
        }

        /// <summary>
        /// Hyperlink address of the evidence's file; a file in a created repository is linked
        /// relative to the document, so the link survives moving both together.
        /// </summary>
        public string GetFileLink(Evidence evidence)
        {
            var repositoryGuid = GetRepositoryGuid(evidence.File);
            var repositoryFile = repositoryGuid == Guid.Empty ? null : fileRepository.GetFile(repositoryGuid);
            if (repositoryFile != null && fileRepository.IsCreated)
            {
                return Path.Combine(fileRepository.RelativePath, repositoryFile.RepositoryName);
            }
            return GetFilePath(evidence.File);
        }

        #endregion

        #region Import and export

        /// <summary>
        /// Imports evidence from a data file, another document, an exported list or a single file.
        /// </summary>
        public void ImportData()
        {
            OfferOfEvidenceDataRoot importedData;
            IEnumerable<Evidence> importedEvidence;
            string fileToImport;
            ViewModelController.Singleton.ImportData(data, false, out importedData, out importedEvidence, out fileToImport);
            if (importedEvidence != null)
            {
                ImportEvidence(importedEvidence.ToList(), importedData, false, true);
            }
            else if (fileToImport != null)
            {
                CreateEvidenceFromFile(fileToImport);
            }
        }

        /// <summary>
        /// Writes the data as a data file (.xml) or the evidence as a list (.csv).
        /// </summary>
        public void ExportData()
        {
            var dialog = new Microsoft.Win32.SaveFileDialog
            {
                Title = Resources.Export,
                Filter = Resources.OfferOfEvidenceFile + "|*.xml|" + Resources.ExportCSVFile + "|*.csv"
            };
            if (dialog.ShowDialog() == true)
            {
                using (var stream = File.Create(dialog.FileName))
                {
                    if (string.Equals(Path.GetExtension(dialog.FileName), ".csv", StringComparison.OrdinalIgnoreCase))
                        Exporter.ExportCSV(data, stream);
                    else
                        XmlHelper.Serialize(stream, Utilities.WrapIntoDataContainer(data));
                }
            }
        }

        #endregion

        #region Publish

        public PublishWindowViewModel GetPublishWindowViewModel()
        {
            var settings = JalneTroSettingsProvider<UserSettings>.Settings;
            var documentPath = document.WordDocument.FullName;
            return new PublishWindowViewModel
            {
                OutputDirectory = Path.Combine(Path.GetDirectoryName(documentPath) ?? "",
                    string.Format(data.StampedFilesRepository, Path.GetFileNameWithoutExtension(documentPath))),
                FixNumbers = settings.PublishFixNumbers,
                Stamp = data.StampInfo.IsEnabled,
                IncludeLinks = settings.PublishIncludeLinks,
                OutputFormat = settings.PublishOutputFormat,
                CreateSinglePdf = settings.PublishCreateSinglePdf
            };
        }

        public void SavePublishWindowViewModel(PublishWindowViewModel viewModel)
        {
            var settings = JalneTroSettingsProvider<UserSettings>.Settings;
            settings.PublishFixNumbers = viewModel.FixNumbers;
            settings.PublishIncludeLinks = viewModel.IncludeLinks;
            settings.PublishOutputFormat = viewModel.OutputFormat;
            settings.PublishCreateSinglePdf = viewModel.CreateSinglePdf;
            JalneTroSettingsProvider<UserSettings>.SaveSettings();
        }

        /// <summary>
        /// Copies the files of the evidence to publish into the output folder under their output
        /// names (Word and Excel files as PDF), stamps those to stamp, exports the document and,
        /// when asked, appends the PDFs to it. File names longer than maxFileNameLength (when
        /// above 0) are cut.
        /// </summary>
        public void Publish(PublishWindowViewModel viewModel, Window window, int maxFileNameLength)
        {
            if (string.IsNullOrEmpty(document.WordDocument.Path))
            {
                MessageBox.Show(window, Resources.PleaseSaveBeforePublish, Resources.Publish);
                return;
            }
            viewModel.IsWorking = true;
            viewModel.StateString = Resources.Publishing;
            StartWaitDialog(Resources.Publishing, false);
            var failed = new List<Evidence>();
            var notIncluded = new List<string>();
            try
            {
                Directory.CreateDirectory(viewModel.OutputDirectory);
                if (viewModel.FixNumbers)
                {
                    foreach (var evidence in data.AllEvidence)
                        evidence.IsFixed = true;
                    SaveData(true);
                }

                var files = new Dictionary<Evidence, string>();
                var filesToStamp = new Dictionary<Evidence, string>();
                foreach (var evidence in data.AllEvidence.OrderBy(e => data.Categories.IndexOf(e.Category)).ThenBy(e => e.Number))
                {
                    var option = evidence.File.InheritsSettingsOfType
                        ? data.Types.FirstOrDefault(t => t.Name == evidence.Type)?.PublishOption ?? PublishOption.ExportAndStamp
                        : evidence.File.PublishOption;
                    var source = GetFilePath(evidence.File);
                    if (option == PublishOption.DoNotExport || source == null || !File.Exists(source))
                        continue;

                    var name = Utilities.MakeValidFilename(Utilities.GetString(evidence, data.OutputNaming, data));
                    if (maxFileNameLength > 0 && name.Length > maxFileNameLength)
                    {
                        var extension = Path.GetExtension(name);
                        name = name.Substring(0, Math.Max(1, maxFileNameLength - extension.Length)) + extension;
                    }
                    var target = Path.Combine(viewModel.OutputDirectory, name);
                    File.Copy(source, target, true);
                    files[evidence] = Exporter.MakePdf(target);
                    if (viewModel.Stamp && option == PublishOption.ExportAndStamp)
                        filesToStamp[evidence] = files[evidence];
                }
                Stamper.StampAllAttachements(data, filesToStamp, failed);
                foreach (var stamped in filesToStamp)
                    files[stamped.Key] = stamped.Value;

                var documentFile = docController.Export(viewModel.OutputDirectory, viewModel.OutputFormat, false);
                if (viewModel.CreateSinglePdf && documentFile != null)
                {
                    WaitDialogController.SetMessage(Resources.PublishMergingPdfs);
                    PdfMerger.AppendDocuments(documentFile, files.Values.Where(f => StampingUtilities.GetFileType(f) == StampFileType.Pdf).ToList(), notIncluded);
                }
                viewModel.StateIcon = failed.Count + notIncluded.Count == 0 ? SingletonProvider.InfoIcon : SingletonProvider.ExclamationIcon;
                viewModel.StateString = failed.Count + notIncluded.Count == 0 ? Resources.PublishSuccessfully
                    : Resources.PublishFailed + Environment.NewLine + string.Join(Environment.NewLine, failed.Select(e => e.Text.Text).Concat(notIncluded));
            }
            catch (Exception ex)
            {
                ExceptionDumper.DumpException(ex, false);
                viewModel.StateIcon = SingletonProvider.ErrorIcon;
                viewModel.StateString = Resources.PublishFailed + Environment.NewLine + ex.Message;
            }
            finally
            {
                StopWaitDialog(true);
                viewModel.IsWorking = false;
            }
        }

        #endregion

        #region Paragraph numbering

        private int GetIntProperty(string name, int defaultValue)
        {
            object value;
            return docController.TryGetDocumentProperty(name, out value) && value != null ? Convert.ToInt32(value, CultureInfo.InvariantCulture) : defaultValue;
        }

        private void SetIntProperty(string name, int value)
        {
            docController.SetDocumentProperty(name, value, MsoDocProperties.msoPropertyTypeNumber);
        }

        public int GetParagraphNumberingStart()
        {
            return GetIntProperty(SingletonProvider.OfferOfEvidenceStartNumberDocProperty, 1);
        }

        /// <summary>
        /// The number the next new margin number gets; at first the start number.
        /// </summary>
        public int GetNextParagraphNumber()
        {
            return GetIntProperty(SingletonProvider.OfferOfEvidenceNextParagraphNumberDocProperty, GetParagraphNumberingStart());
        }

        public void SetNextParagraphNumber(int number)
        {
            SetIntProperty(SingletonProvider.OfferOfEvidenceNextParagraphNumberDocProperty, number);
        }

        public int GetParagraphNumberHorizontalMargin()
        {
            return GetIntProperty(SingletonProvider.OfferOfEvidenceParagraphHorizontalDocProperty, 0);
        }

        public int GetParagraphNumberVerticalMargin()
        {
            return GetIntProperty(SingletonProvider.OfferOfEvidenceParagraphVerticalDocProperty, 0);
        }

        public string GetPRefPattern()
        {
            object value;
            return docController.TryGetDocumentProperty(SingletonProvider.OfferOfEvidencePRefPattern, out value) && value is string ? (string)value : Resources.PRefPatternDefault;
        }

        public void SetPRefPattern(string pattern)
        {
            docController.SetDocumentProperty(SingletonProvider.OfferOfEvidencePRefPattern, pattern, MsoDocProperties.msoPropertyTypeString);
        }

        public bool GetPRefIncludeAllParagraphs()
        {
            object value;
            return docController.TryGetDocumentProperty(SingletonProvider.OfferOfEvidencePRefSearchAll, out value) && value is bool && (bool)value;
        }

        public void SetPRefIncludeAllParagraphs(bool includeAllParagraphs)
        {
            docController.SetDocumentProperty(SingletonProvider.OfferOfEvidencePRefSearchAll, includeAllParagraphs, MsoDocProperties.msoPropertyTypeBoolean);
        }

        public ParagraphNumberingSettingsViewModel GetParagraphNumberingSettignsViewModel()
        {
            var settings = JalneTroSettingsProvider<UserSettings>.Settings;
            return new ParagraphNumberingSettingsViewModel
            {
                StartNumber = GetParagraphNumberingStart(),
                HorizontalMargin = GetParagraphNumberHorizontalMargin(),
                VerticalMargin = GetParagraphNumberVerticalMargin(),
                ShowHugeDocumentsWarnings = settings.ShowHugeDocWarnings,
                EnableHotkeys = settings.ParagraphNumberingHotkeysEnabled
            };
        }

        public void SaveParagraphNumberingSettignsViewModel(ParagraphNumberingSettingsViewModel viewModel)
        {
            SetIntProperty(SingletonProvider.OfferOfEvidenceStartNumberDocProperty, viewModel.StartNumber);
            SetIntProperty(SingletonProvider.OfferOfEvidenceParagraphHorizontalDocProperty, viewModel.HorizontalMargin);
            SetIntProperty(SingletonProvider.OfferOfEvidenceParagraphVerticalDocProperty, viewModel.VerticalMargin);
            var settings = JalneTroSettingsProvider<UserSettings>.Settings;
            settings.ShowHugeDocWarnings = viewModel.ShowHugeDocumentsWarnings;
            settings.ParagraphNumberingHotkeysEnabled = viewModel.EnableHotkeys;
            JalneTroSettingsProvider<UserSettings>.SaveSettings();
        }

        #endregion

        #region Wait dialog

        public void StartWaitDialog(string message, bool showProgress)
        {
            WaitDialogController.Start(message, WindowHwnd, showProgress);
        }

        public void StopWaitDialog(bool force)
        {
            WaitDialogController.Stop(force);
        }

        #endregion

        #region View models

        /// <summary>
        /// One tab per category over the whole evidence list, with every type and language
        /// checked in the filters.
        /// </summary>
        public void CreateUpdateViewModel()
        {
            var viewModel = lawyerModulePaneViewModel ?? (lawyerModulePaneViewModel = new LawyerModulePaneViewModel(this));
            viewModel.NameToTypeLookup = data.Types.GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.First());
            viewModel.DefaultNumbering = data.DefaultStyle.Numbering;
            viewModel.DefaultNumberVisibility = data.DefaultStyle.ShowNumberInTaskPane;
            viewModel.Tables = data.Tables;
            viewModel.AvailableFileSources = FileSourcesManager.GetAvailableFileSources(document.WordDocument);
            viewModel.Tabs = new ObservableCollection<LawyerModulePaneViewModel.CategoryTabViewModel>(data.Categories.Select(
                c => new LawyerModulePaneViewModel.CategoryTabViewModel(viewModel) { Category = c, AllEvidence = data.AllEvidence }));
            viewModel.CurrentTab = viewModel.Tabs.FirstOrDefault() ?? new LawyerModulePaneViewModel.CategoryTabViewModel(viewModel);
            viewModel.TypeFilter = new ObservableCollection<CheckedItemViewModel<string>>(data.Types.Select(t => new CheckedItemViewModel<string> { Item = t.Name, IsChecked = true }));
            viewModel.LanguageFilter = new ObservableCollection<CheckedItemViewModel<CultureInfo>>(data.Languages.Select(l => new CheckedItemViewModel<CultureInfo> { Item = l, IsChecked = true }));
        }

        private void UpdateViewModel()
        {
            if (lawyerModulePaneViewModel != null)
            {
                CreateUpdateViewModel();
            }
        }

        #endregion

        #region IViewModelController

        public SettingsWindowViewModel GetSettingsWindowViewModel(OfferOfEvidenceDataRoot data)
        {
            return ViewModelController.Singleton.GetSettingsWindowViewModel(data, fileRepository,
                docController.GetAllCharacterStyleNames(), docController.GetAllParagraphStyleNames(), docController.GetStyleName);
        }

        public TableViewModel CreateNewTable(OfferOfEvidenceDataRoot data)
        {
            return ViewModelController.Singleton.CreateNewTable(data, docController.GetStyleName);
        }

        public void ImportData(OfferOfEvidenceDataRoot data, bool importSettings)
        {
            ViewModelController.Singleton.ImportData(data, importSettings);
        }

        public void CorrectPattern(OfferOfEvidenceDataRoot data)
        {
            ViewModelController.Singleton.CorrectPattern(data);
        }

        /// <summary>
        /// Stores the settings, removes what was deleted from the document, and rewrites the
        /// document with the new settings.
        /// </summary>
        public void CommitToData(SettingsWindowViewModel viewModel, OfferOfEvidenceDataRoot data)
        {
            ViewModelController.Singleton.CommitToData(viewModel, data, fileRepository, docController.GetStyleRef,
                (evidence, withoutConfirmation) => Delete(evidence, withoutConfirmation), docController.DeleteBookmark);
            SaveData(true);
            UpdateViewModel();
            Synchronizer.CompleteSynchronize();
        }

        #endregion
    }
}
