/*
 * Holds the state of an XML configuration dialog: the configuration text, a default text, tab
 * names, a schema string and module data. It also provides validation, autocompletion and
 * encryption of selected text. Configuration and UseDefaultConfig depend on each other. Turning
 * the default on copies DefaultConfiguration into Configuration, and storing any other text turns
 * it off. CanClose accepts empty text or well-formed XML. GetCompletionData chooses keyword lists
 * from the module register, resolved through the service locator at construction, by the
 * placeholder opener that ends the typed line.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.CodeCompletion;
using JalneTro.Controls.XmlEditor;
using JalneTro.Core.DialogService;
using JalneTro.Security.Cryptography;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Helper;
using JalneTro.UI.Components.Infrastructure;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.ServiceLocation;

namespace JalneTro.Setting.Functions
{
    public class DocumentFunctionConfigurationViewModel : NotificationObject, IDialogViewModel, IConfigurationViewModel
    {
        private string configuration;
        private string tabNameSelected;
        private string tabNameConfig;
        private string tabNameTranslation;
        private bool useDefaultConfig;
        private readonly IDocumentFunctionModuleRegister moduleRegister;

        public UiCommand<string> ChangeControlCommand;

        public string Configuration
        {
            get
            {
                return configuration;
            }

            set
            {
                // Repeated equal values are skipped. Null always passes, so assigning null raises
                // a notification even when the field is already null.
                if (value != null && value.Equals(configuration))
                {
                    return;
                }

                configuration = value;

                // For example, reloading text equal to the default leaves UseDefaultConfig
                // unchanged, while any edit that differs from it clears the flag.
                if (configuration != DefaultConfiguration)
                {
                    UseDefaultConfig = false;
                }

                RaisePropertyChanged(() => Configuration);
            }
        }

        public string TabNameSelected
        {
            get
            {
                return tabNameSelected;
            }

            set
            {
                if (value != null && value.Equals(tabNameSelected))
                {
                    return;
                }

                tabNameSelected = value;
                RaisePropertyChanged(() => TabNameSelected);
            }
        }

        public string TabNameConfig
        {
            get
            {
                return tabNameConfig;
            }

            set
            {
                if (value != null && value.Equals(tabNameConfig))
                {
                    return;
                }

                tabNameConfig = value;
                RaisePropertyChanged(() => TabNameConfig);
            }
        }

        public string TabNameTranslation
        {
            get
            {
                return tabNameTranslation;
            }

            set
            {
                if (value != null && value.Equals(tabNameTranslation))
                {
                    return;
                }

                tabNameTranslation = value;
                RaisePropertyChanged(() => TabNameTranslation);
            }
        }

        /// <summary>
        /// Set in the constructor, so it stays fixed for the dialog unless a subclass changes it.
        /// </summary>
        public string DefaultConfiguration { get; protected set; }

        public bool UseDefaultConfig
        {
            get
            {
                return useDefaultConfig;
            }

            set
            {
                if (useDefaultConfig == value)
                {
                    return;
                }

                useDefaultConfig = value;
                // The flag is stored before Configuration is assigned. The Configuration setter
                // then sees text equal to the default and does not clear the flag again. Turning
                // the flag off leaves the current text untouched.
                if (value && Configuration != DefaultConfiguration)
                {
                    Configuration = DefaultConfiguration;
                }

                RaisePropertyChanged(() => UseDefaultConfig);
            }
        }

        public List<UiCommand<string>> CustomCommands { get; set; }

        public string ConfigurationSchema { get; set; }

        /// <summary>
        /// Both delegates are static, so the command acts on the editor passed as its parameter,
        /// not on this instance.
        /// </summary>
        public UiCommand<object> EncryptCommand { get; } = new UiCommand<object>(EncryptCustomToolbarCommand, EncryptCustomToolbarCommand_CanExecute);

        public DocumentFunctionConfigurationViewModel(string defaultConfiguration)
        {
            this.DefaultConfiguration = defaultConfiguration;
            this.moduleRegister = ServiceLocator.Current.GetInstance<IDocumentFunctionModuleRegister>();
        }

        public IFunctionModule Module
        {
            get
            {
                return myModule;
            }

            set
            {
                myModule = value;
            }
        }

        public bool IsDocumentFunctionActive
        {
            get
            {
                return isDocumentFunctionActive;
            }

            set
            {
                isDocumentFunctionActive = value;
                this.RaisePropertyChanged("IsDocumentFunctionActive");
            }
        }

        public SubscriptionToken ConfigUpdatedSubscriptionToken { get; internal set; }

        /// <summary>
        /// Shares the backing field with Configuration but skips the equality check and the
        /// UseDefaultConfig reset. It raises "Config", which the view also listens for.
        /// </summary>
        public string Config
        {
            get
            {
                return this.configuration;
            }

            set
            {
                this.configuration = value;
                this.RaisePropertyChanged("configuration");
                this.RaisePropertyChanged("Config");
            }
        }
        private bool isDocumentFunctionActive;
        IFunctionModule myModule;

        private static bool EncryptCustomToolbarCommand_CanExecute(object arg)
        {
            return KeyContainerEx.IsAvailable(KeyContainerEx.SymmetricKey);
        }

        private static void EncryptCustomToolbarCommand(object arg)
        {
            // The command parameter has to be the TextEditor itself; any other object makes this
            // cast throw.
            var editor = (TextEditor)arg;
            if (KeyContainerEx.IsAvailable(KeyContainerEx.SymmetricKey) == false || String.IsNullOrEmpty(editor.SelectedText))
            {
                return;
            }

            // The unprotected key exists only for this using block and is disposed right after the
            // selection is replaced.
            using (PinnedArray unprotectedKey = KeyContainerEx.SymmetricKey.GetUnprotected())
            {
                editor.SelectedText = Secure.EncryptSecretString(unprotectedKey, editor.SelectedText).Value;
            }
        }

        /// <summary>
        /// Only XML well-formedness is checked here. For example, "&lt;a&gt;&lt;b/&gt;&lt;/a&gt;"
        /// passes, while "&lt;a&gt;" fails and the parse error goes to the trace output.
        /// </summary>
        public bool CanClose()
        {
            if (String.IsNullOrEmpty(Configuration))
            {
                return true;
            }

            try
            {
                var configElement = XDocument.Parse(Configuration);
                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Xml configuration is not valid: " + ex.Message);
            }

            return false;
        }

        public void Close()
        {
        }

        /// <summary>
        /// The input is the current editor line. A line ending in "{[" yields configuration
        /// provider keywords, and one ending in "{D[" or "{U[" yields translation keywords.
        /// Anything else, blank input or a missing register gives null, and a missing keyword list
        /// gives an empty list.
        /// </summary>
        public List<ICompletionData> GetCompletionData(string input)
        {
            if (this.moduleRegister == null || String.IsNullOrWhiteSpace(input))
            {
                return null;
            }

            // "{D[" and "{U[" do not end with "{[", so the checks cannot overlap.
            if (input.EndsWith("{["))
            {
                List<ICompletionData> completionData = new List<ICompletionData>();
                this.moduleRegister.ConfigurationProviderKeywords?.ForEach(x => completionData.Add(new PlaceholderCompletionData(x)));
                return completionData;
            }

            if (input.EndsWith("{D[") || input.EndsWith("{U["))
            {
                List<ICompletionData> completionData = new List<ICompletionData>();
                this.moduleRegister.TranslationProviderKeywords?.ForEach(x => completionData.Add(new PlaceholderCompletionData(x)));
                return completionData;
            }

            return null;
        }
    }
}
