/*
 * Drives the dialog that creates and edits one piece of evidence, along with a converter and a
 * validation rule for its number field. Whenever the window's DataContext changes, the new view
 * model is handed to the FormattedNumberConverter resource and to the validation rule, the
 * PropertyChanged subscription moves to it, and the file preview is refreshed. Both helpers use
 * the evidence type's own numbering if it has one, and the model's default otherwise. Navigation,
 * save-and-new and closing go through CheckChanges and Save, which commit through the Controller.
 */
using JalneTro.AddIn.Word.OfferOfEvidence.Business;
using JalneTro.AddIn.Word.OfferOfEvidence.Data;
using JalneTro.AddIn.Word.OfferOfEvidence.FileSources;
using JalneTro.AddIn.Word.OfferOfEvidence.ViewModel;
using JalneTro.Core.Helper;
using JalneTro.Core.Settings;
using JalneTro.Shared.Helper;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;


namespace JalneTro.AddIn.Word.OfferOfEvidence.View
{
    /// <summary>
    /// FormattedNumberConverter.
    /// </summary>
    [ValueConversion(typeof(int), typeof(string))]
    public class FormattedNumberConverter : IValueConverter
    {
        /// <summary>
        /// Set by CreateEditEvidenceWindow on every DataContext change; until it is set, both
        /// conversions return null.
        /// </summary>
        private CreateEditEvidenceWindowViewModel viewModel;

        /// <summary>
        /// Gets or sets the view model.
        /// </summary>
        public CreateEditEvidenceWindowViewModel ViewModel
        {
            get
            {
                return viewModel;
            }
            set
            {
                viewModel = value;
            }
        }

        /// <summary>
        /// Converts the specified value.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (viewModel == null)
            {
                return null;
            }

            // In this model NameToTypeLookup yields a sequence for each type name, and the first
            // entry decides between that type's numbering and DefaultNumbering. The bound value
            // must be a boxed int.
            var evidenceType = viewModel.NameToTypeLookup[viewModel.Evidence.Type].First();
            return EvidenceNumberingFormatter.Format((int)value, evidenceType.HasOwnSettings ? evidenceType.Style.Numbering : viewModel.DefaultNumbering);
        }

        /// <summary>
        /// Converts the back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (viewModel == null)
            {
                return null;
            }

            var evidenceType = viewModel.NameToTypeLookup[viewModel.Evidence.Type].First();
            // Parses the edited text with the same numbering choice as Convert, so the formatting
            // round-trips. FormattedNumberValidation runs the same parse on the raw text.
            return EvidenceNumberingFormatter.Unformat((string)value, evidenceType.HasOwnSettings ? evidenceType.Style.Numbering : viewModel.DefaultNumbering); ;
        }
    }

    /// <summary>
    /// FormattedNumberValidation.
    /// </summary>
    public class FormattedNumberValidation : ValidationRule
    {
        private CreateEditEvidenceWindowViewModel viewModel;

        /// <summary>
        /// The view model.
        /// </summary>
        public CreateEditEvidenceWindowViewModel ViewModel
        {
            get
            {
                return viewModel;
            }
            set
            {
                viewModel = value;
            }
        }

        /// <summary>
        /// Validates the specified value.
        /// </summary>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            ValidationResult result = null;
            try
            {
                // A valid result means only that Unformat accepts the text. Any exception,
                // including one from a null view model or an unknown type name, becomes an invalid
                // result that carries the exception as its error content.
                var evidenceType = viewModel.NameToTypeLookup[viewModel.Evidence.Type].First();
                EvidenceNumberingFormatter.Unformat((string)value, evidenceType.HasOwnSettings ? evidenceType.Style.Numbering : viewModel.DefaultNumbering);
                result = new ValidationResult(true, null);
            }
            catch (Exception exp)
            {
                result = new ValidationResult(false, exp);
            }
            return result;
        }
    }

    /// <summary>
    /// Create edit evidence window.
    /// </summary>
    public partial class CreateEditEvidenceWindow : System.Windows.Window
    {
        private Controller controller;
        private DocumentController docController;
        private CreateEditEvidenceWindowViewModel viewModel;
        /// <summary>
        /// Cleared by the OK and Cancel buttons so the next Closing skips the unsaved-changes
        /// prompt.
        /// </summary>
        private bool checkChangesOnClose = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="CreateEditEvidenceWindow"/> class.
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <param name="docController">The current document controller.</param>
        /// <param name="viewModel">The view model.</param>
        public CreateEditEvidenceWindow(Controller controller, DocumentController docController, CreateEditEvidenceWindowViewModel viewModel)
        {
            InitializeComponent();
            // The handler is attached before DataContext is set, so it also runs for the first
            // model. The controller is assigned first because that handler calls
            // controller.GetFilePath.
            this.DataContextChanged += CreateEditEvidenceWindow_DataContextChanged;
            this.controller = controller;
            this.docController = docController;
            this.DataContext = viewModel;
            this.Loaded += OnLoaded;
        }

        private void CreateEditEvidenceWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unsubscribing stops a replaced model from updating the preview after navigating to
            // other evidence.
            var oldModel = e.OldValue as CreateEditEvidenceWindowViewModel;
            if (oldModel != null)
            {
                oldModel.PropertyChanged -= viewModel_PropertyChanged;
            }

            var newModel = e.NewValue as CreateEditEvidenceWindowViewModel;
            this.viewModel = newModel;

            // The converter and the rule each hold their own model reference, so both must follow
            // every change or they would format with the previous evidence's type.
            var converter = this.Resources["FormattedNumberConverter"] as FormattedNumberConverter;
            converter.ViewModel = newModel;
            this.FormattedNumberConverterValidationRule.ViewModel = newModel;

            if (newModel != null)
            {
                newModel.PropertyChanged += viewModel_PropertyChanged;

                this.FilePreview.FileName = this.controller.GetFilePath(newModel.NewFileName);
            }

        }

        private void viewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only NewFileName affects the preview; it changes after an external import or when
            // the file link is cleared.
            if (e.PropertyName == "NewFileName")
            {
                this.FilePreview.FileName = this.controller.GetFilePath(this.viewModel.NewFileName);
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Briefly forcing Topmost raises the loaded window above the others, and restoring the
            // saved value keeps its configured state.
            var isTopmost = Topmost;
            Topmost = true;
            Topmost = isTopmost;
        }

        private void IncreaseNumber_Click(object sender, RoutedEventArgs e)
        {
            this.viewModel.Evidence.Number++;
        }

        private void DecreaseNumber_Click(object sender, RoutedEventArgs e)
        {
            // The number never drops below zero this way: at 3 a click gives 2, and at 0 it does
            // nothing.
            if (viewModel.Evidence.Number > 0)
            {
                this.viewModel.Evidence.Number--;
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // The close prompt is skipped only after Save below has committed; if the save
            // fails, the flag stays true so closing still asks about the changes.
            if (Save())
            {
                checkChangesOnClose = false;
                DialogResult = true;
            }
        }

        private bool Save()
        {
            try
            {
                // When CanSave is false nothing is committed, yet Save still reports success.
                if(viewModel.CanSave)
                    this.controller.CommitToData(viewModel);
                return true;
            }
            catch (Exception exp)
            {
                // A failed commit is shown as a warning titled with the window title and returns
                // false, so callers keep the window and its data.
                MessageBox.Show(exp.Message, viewModel.WindowTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
        }

        private void TypeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.controller.CheckNumber(viewModel.Evidence);
        }

        private void CategoryComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.controller.CheckNumber(viewModel.Evidence);
        }

        protected override void OnClosed(EventArgs e)
        {
            FilePreview.ReleasePreview();
            base.OnClosed(e);
        }

        private void LastButton_Click(object sender, RoutedEventArgs e)
        {
            // Navigation needs a previous evidence and CheckChanges' consent; assigning
            // DataContext triggers the rewiring handler.
            if (viewModel.LastEvidence != null && CheckChanges())
            {
                DataContext = this.controller.GetCreateEditEvidenceWindowViewModel(viewModel.LastEvidence);
            }
        }

        private bool CheckChanges()
        {
            var success = true;
            // With no changes, leaving is allowed without a prompt. Yes allows leaving only if
            // Save succeeds, No discards the changes, and Cancel blocks leaving.
            if (viewModel.Changed)
            {
                var result = MessageBoxProvider.SaveChanges(viewModel.WindowTitle);

                if (result == MessageBoxResult.Yes)
                {
                    success = Save();
                }
                else if (result == MessageBoxResult.Cancel)
                {
                    success = false;
                }
            }
            return success;
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            if (viewModel.NextEvidence != null && CheckChanges())
            {
                DataContext = this.controller.GetCreateEditEvidenceWindowViewModel(viewModel.NextEvidence);
            }
        }

        private void SaveAndNewButton_Click(object sender, RoutedEventArgs e)
        {
            // A model that cannot save is replaced without saving, while a failed Save keeps the
            // current one.
            if (!viewModel.CanSave || Save())
            {
                DataContext = this.controller.GetCreateEditEvidenceWindowViewModel(null);
            }
        }

        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs on every DataContext change, so each newly shown evidence starts with focus in
            // the text box.
            TextTextBox.Focus();
        }

        private void ExternalFileSource_Click(object sender, RoutedEventArgs e)
        {
            // The clicked element's Tag must hold the FileSource. It is stored and saved as the
            // last used source before importing, so the choice persists even if the import fails
            // or returns nothing.
            var fileSource = (FileSource)((FrameworkElement)sender).Tag;
            JalneTroSettingsProvider<UserSettings>.Settings.LastUsedExternalFileSource = fileSource.Id;
            JalneTroSettingsProvider<UserSettings>.SaveSettings();

            try
            {
                var import = fileSource.ImportSingleFile(WindowHandleHelper.GetActiveWpfWindow(), docController.Document, "LAW Import");
                if (import != null)
                {
                    // The file link and display name are always replaced. Text, date, keywords and
                    // notes are filled only where still empty, which keeps values the user
                    // entered.
                    this.viewModel.NewFileName = import.File.Source.ToString();
                    this.viewModel.Evidence.File.DisplayName = import.File.DisplayName;
                    if (string.IsNullOrWhiteSpace(this.viewModel.Evidence.Text.Text))
                    {
                        this.viewModel.Evidence.Text.Text = import.Text.Text;
                    }
                    if (!this.viewModel.Evidence.Date.HasValue)
                    {
                        this.viewModel.Evidence.Date = import.Date;
                    }
                    if (string.IsNullOrWhiteSpace(this.viewModel.Evidence.Keywords))
                    {
                        this.viewModel.Evidence.Keywords = import.Keywords;
                    }
                    if (string.IsNullOrWhiteSpace(this.viewModel.Evidence.Notes))
                    {
                        this.viewModel.Evidence.Notes = import.Notes;
                    }
                }
            }
            catch (Exception exp)
            {
                // A failed import is only traced; the dialog stays as it was and shows no message.
                Trace.TraceWarning("LAW: import single file from external file source {0} failed with {1}", fileSource.Id, exp.ToMessageStack());
            }
        }

        private void Root_Closing(object sender, CancelEventArgs e)
        {
            if (checkChangesOnClose)
            {
                // A Cancel answer or a failed save keeps the window open.
                e.Cancel = !CheckChanges();
            }
            // Reset after every attempt, so a later close asks again.
            checkChangesOnClose = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            checkChangesOnClose = false;
        }

        private void ClearFileLink_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The preview follows this through viewModel_PropertyChanged when the model reports
            // the change.
            viewModel.NewFileName = null;
        }
    }
}
