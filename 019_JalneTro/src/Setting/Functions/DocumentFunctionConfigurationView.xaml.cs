/*
 * Keeps an XML editor's text in step with a configuration view model, feeds it autocompletion
 * lists and decides when the dialog may close. When the data context changes, the editor is loaded
 * from the view model, and the window subscribes to the view model's property changes. Each key
 * release copies the typed text back and marks the selected tab name with "*". OK copies the text
 * once more and asks for confirmation if a config or translation tab carries that mark. It then
 * closes only if the view model accepts the configuration.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using JalneTro.Controls.XmlEditor;
using JalneTro.Core.DialogService;
using Microsoft.Practices.Prism;


namespace JalneTro.Setting.Functions
{
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class DocumentFunctionConfigurationView : Window
    {
        private DocumentFunctionConfigurationViewModel ViewModel
        {
            get
            {
                // Yields null when the data context is of another type; the handlers below, apart
                // from OnDataContextChanged, use the result without a null check.
                return DataContext as DocumentFunctionConfigurationViewModel;
            }
        }

        public DocumentFunctionConfigurationView()
        {
            InitializeComponent();
            // Wired once in the constructor; each request reads ViewModel at that moment, so
            // completion always comes from the current data context.
            XmlEditor.TextEntered += XmlEditor_OnTextEntered;
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// The editor's text is no binding target: it is loaded from the view model and follows its
        /// configuration when that changes (default turned on, a command, a change made elsewhere).
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            XmlEditor.Text = ViewModel.Configuration;
            // Both property names are watched because the Config setter shares the backing field
            // but raises "Config". The text comparison keeps the editor from being reset, and its
            // caret moved, when the change came from the editor itself through PreviewKeyUp.
            ViewModel.PropertyChanged += (o, args) =>
            {
                if ((args.PropertyName == nameof(ViewModel.Configuration) || args.PropertyName == nameof(ViewModel.Config)) && XmlEditor.Text != ViewModel.Configuration)
                {
                    XmlEditor.Text = ViewModel.Configuration;
                }
            };
        }

        private void ButtonOk_OnClick(object sender, RoutedEventArgs e)
        {
            IDialogViewModel dialogViewModel = DataContext as IDialogViewModel;
            // Copied before the checks, so CanClose validates exactly what is in the editor.
            ViewModel.Configuration = XmlEditor.Text;
            if (dialogViewModel != null)
            {
                // A trailing "*" marks a tab as edited. If either tab is marked and the user
                // answers No, the method returns and the dialog stays open.
                if (ViewModel.TabNameConfig.EndsWith("*") || ViewModel.TabNameTranslation.EndsWith("*"))
                {
                    if (MessageBox.Show(Core.Resources.XmlEditorWarningGlobalText, Core.Resources.XmlEditorWarningGlobalTitle, MessageBoxButton.YesNo) == MessageBoxResult.No)
                    {
                        return;
                    }
                }

                e.Handled = true;
                if (dialogViewModel.CanClose())
                {
                    this.DialogResult = true;
                    dialogViewModel.Close();
                    this.Close();
                }
                else
                {
                    // The configuration is invalid, so the window stays open with the text kept
                    // for correction.
                    MessageBox.Show(Core.Resources.MessageBoxTextInvalidConfiguration, Core.Resources.MessageBoxTitleInvalidConfiguration, MessageBoxButton.OK);
                }
            }
        }

        private void XmlEditor_OnTextEntered(object sender, string currentLine)
        {
            XmlEditor.OpenAutoCompletionWindow(ViewModel.GetCompletionData(currentLine));
        }

        private void XmlEditor_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // The view model holds what is typed, so the commands act on it.
            ViewModel.Configuration = XmlEditor.Text;

            // The check keeps a single mark, so "Config" becomes "Config*" and later key releases
            // leave it as is.
            if (!ViewModel.TabNameSelected.EndsWith("*"))
            {
                ViewModel.TabNameSelected += "*";
            }
        }
    }
}
