/*
 * A WPF control that lets the user choose a file, either through an open-file dialog or by typing
 * a path, and stores the outcome in Result. A FileResultStrategy turns a picked file into the
 * Result string. Every assignment to Result raises PropertyChanged for Result and Display, then
 * ResultChanged. Only the three-argument constructor creates the dialog and sets the strategy; the
 * parameterless one leaves both null.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using JalneTro.DocumentParameter.Designer.Helpers;

namespace JalneTro.DocumentParameter.Controls
{
    /// <summary>
    ///     Interaction logic for FilePickerTextBox.xaml
    /// </summary>
    public partial class FilePickerTextBox : INotifyPropertyChanged
    {
        private string result;
        /// <summary>
        /// Created only by the three-argument constructor, which also applies a non-empty extension
        /// filter to it.
        /// </summary>
        private readonly OpenFileDialog dialog;
        private readonly FileResultStrategy resultStrategy;

        public event FilePickerResultChangedEventHandler ResultChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string Result
        {
            get => result;
            set
            {
                result = value;

                NotifyPropertyChanged();
                NotifyPropertyChanged(nameof(Display));

                ResultChanged?.Invoke(this, result);
            }
        }

        /// <summary>
        /// The ?? is evaluated before ?:, so a null strategy or DisplayContent false shows FileName
        /// and DisplayContent true shows the result text.
        /// </summary>
        public string Display => resultStrategy?.DisplayContent ?? false ? result : FileName;

        public bool Valid { get; set; }

        public string FileName { get; set; }

        public FilePickerTextBox()
        {
            InitializeComponent();
        }

        public FilePickerTextBox(string extensionFilter, FileResultStrategy resultStrategy, string initialResult)
            : this()
        {
            // Assigned before resultStrategy is set, so a Display read during these notifications
            // falls back to FileName.
            Result = initialResult;

            dialog = new OpenFileDialog();
            this.resultStrategy = resultStrategy;

            if (!string.IsNullOrEmpty(extensionFilter))
            {
                dialog.Filter = extensionFilter;
            }
        }

        private void OpenExplorerOnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (dialog.ShowDialog() == true)
            {
                FileName = dialog.FileName;
                ValidateFile();
            }
        }

        /// <summary>
        /// Result changes only when ReadFile succeeds; any exception just sets Valid to false and
        /// keeps the previous Result. Valid raises no notification.
        /// </summary>
        private void ValidateFile()
        {
            try
            {
                Result = resultStrategy.ReadFile(FileName);
                Valid = true;
            }
            catch (Exception)
            {
                Valid = false;
            }
        }

        /// <summary>
        /// Text equal to the current Display is ignored, so a change caused by showing a new value
        /// does not feed back into Result.
        /// </summary>
        private void OnTextBoxChanged(object sender, string text)
        {
            if (Equals(Display, text))
            {
                return;
            }

            // An existing directory path updates only FileName and leaves Result as it was.
            if (Directory.Exists(text))
            {
                FileName = text;
                return;
            }

            // Any other text becomes both FileName and Result without going through the strategy's
            // ReadFile.
            Result = FileName = text;
        }
    }
}
