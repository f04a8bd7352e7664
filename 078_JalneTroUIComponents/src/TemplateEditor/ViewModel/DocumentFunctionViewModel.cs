using System;
using System.Collections.Generic;
using System.Windows.Media;
using FontAwesome.WPF;
using JalneTro.Core.Interfaces;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Wpf;
using JalneTro.UI.Components.Infrastructure;

namespace JalneTro.UI.Components.TemplateEditor.ViewModel
{
    /// <summary>
    /// One document function in the editor's list: whether and where it is attached to the
    /// template, its configuration, and the commands the controller gives it.
    /// </summary>
    public class DocumentFunctionViewModel : ChangeViewModel
    {
        private string name;
        private string displayName;
        private string description;
        private FontAwesomeIcon icon;
        private string config;
        private string defaultConfig;
        private bool useDefaultConfig;
        private bool isAssignedToTemplate;
        private int sort;
        private bool isActive = true;
        private bool isInCustomUiMode;
        private ImageSource previewImage;

        public DocumentFunctionViewModel()
        {
            // Display state only; switching views or the preview does not edit the template.
            Untrack(nameof(IsInCustomUiMode));
            Untrack(nameof(PreviewImage));
        }

        public Guid Id { get; set; }

        public string Name
        {
            get => name;
            set => RaisePropertyChanged(ref name, value);
        }

        public string DisplayName
        {
            get => displayName;
            set => RaisePropertyChanged(ref displayName, value);
        }

        public string Description
        {
            get => description;
            set => RaisePropertyChanged(ref description, value);
        }

        public FontAwesomeIcon Icon
        {
            get => icon;
            set => RaisePropertyChanged(ref icon, value);
        }

        /// <summary>
        /// The template's own configuration of the function.
        /// </summary>
        public string Config
        {
            get => config;
            set
            {
                RaisePropertyChanged(ref config, value);
                RaisePropertyChanged(nameof(MergedConfig));
            }
        }

        /// <summary>
        /// The global configuration of the function, else its built-in default.
        /// </summary>
        public string DefaultConfig
        {
            get => defaultConfig;
            set
            {
                RaisePropertyChanged(ref defaultConfig, value);
                RaisePropertyChanged(nameof(MergedConfig));
            }
        }

        public bool UseDefaultConfig
        {
            get => useDefaultConfig;
            set
            {
                RaisePropertyChanged(ref useDefaultConfig, value);
                RaisePropertyChanged(nameof(MergedConfig));
            }
        }

        /// <summary>
        /// The configuration the function runs with: the default one while the template uses it
        /// or has none of its own.
        /// </summary>
        public string MergedConfig => UseDefaultConfig || string.IsNullOrEmpty(Config) ? DefaultConfig : Config;

        public string Schema { get; set; }

        public bool IsAssignedToTemplate
        {
            get => isAssignedToTemplate;
            set => RaisePropertyChanged(ref isAssignedToTemplate, value);
        }

        public int Sort
        {
            get => sort;
            set => RaisePropertyChanged(ref sort, value);
        }

        public bool IsActive
        {
            get => isActive;
            set => RaisePropertyChanged(ref isActive, value);
        }

        /// <summary>
        /// Whether the function is switched on in the repository.
        /// </summary>
        public bool IsDocumentFunctionActive { get; set; }

        /// <summary>
        /// Global functions are shown but not configured per template.
        /// </summary>
        public bool IsReadonly { get; set; }

        public IHaveCustomUI CustomUi { get; set; }

        public bool HasCustomUi => CustomUi != null;

        public bool IsInCustomUiMode
        {
            get => isInCustomUiMode;
            set => RaisePropertyChanged(ref isInCustomUiMode, value);
        }

        public ImageSource PreviewImage
        {
            get => previewImage;
            set => RaisePropertyChanged(ref previewImage, value);
        }

        /// <summary>
        /// Renders the custom UI's picture of the configuration; functions without a custom UI, or
        /// not attached, have none.
        /// </summary>
        public void RefreshPreviewImage()
        {
            PreviewImage = HasCustomUi && IsAssignedToTemplate ? CustomUi.RenderPreview(MergedConfig) : null;
        }

        public IDialogHelper DialogHelper { get; set; }

        public ConfigurationCommand[] CustomConfigCommands { get; set; }

        public List<UiCommand<string>> ConvertedCustomConfigCommands { get; set; }

        public List<UiCommand<string>> CustomCommands { get; set; }

        public UiCommand<object> ConfigurationUiCommand { get; set; }

        public UiCommand<object> OpenCustomUICommand { get; set; }

        public UiCommand<string> ToggleCustomUiCommand { get; set; }

        public UiCommand<string> ToggleViewCommand { get; set; }

        public UiCommand<object> MoveToGlobalCommand { get; set; }
    }
}
