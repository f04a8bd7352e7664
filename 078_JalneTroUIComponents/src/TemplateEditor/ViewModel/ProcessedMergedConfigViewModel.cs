/*
 * Holds what a preview window shows after a configuration merge: the merged configuration text, a
 * title built from the preview resource text and a name, and the error, warning and information
 * messages of the ExecutionResult, copied into lists once at construction. The Has... flags are
 * read from those lists, and CloseWindowCommand closes whatever Window it receives as its
 * parameter.
 */
namespace JalneTro.UI.Components.TemplateEditor.ViewModel
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using JalneTro.Shared;
    using JalneTro.UI.Components.Infrastructure;
    using JalneTro.Shared.NetStandard.Infrastructure;
    using JalneTro.Shared.Wpf;
    using JalneTro.Controls;

    public class ProcessedMergedConfigViewModel : BaseViewModel
    {
        private ICommand closeWindowCommand;
        private string configuration;

        public ICommand CloseWindowCommand
        {
            get => this.closeWindowCommand;
            set
            {
                this.closeWindowCommand = value;
                this.RaisePropertyChanged(nameof(this.CloseWindowCommand));
            }
        }

        public string Title { get; }

        public string Configuration
        {
            get => this.configuration;
            set
            {
                this.configuration = value;
                RaisePropertyChanged(nameof(this.Configuration));
            }
        }

        public ProcessedMergedConfigViewModel(ExecutionResult result, string config, string name)
        {
            this.Configuration = config;
            this.Warnings = result.GetMessages(LogMessageType.Warning).ToList();
            this.InfoMessages = result.GetMessages(LogMessageType.Information).ToList();
            this.Errors = result.GetMessages(LogMessageType.Error).ToList();

            // The result counts as failed when its result type is Error, even if it carries no
            // error messages, or when any error message exists.
            this.HasErrors = result.GetResultType() == ExecutionResultType.Error || this.Errors.Any();

            this.Title = Resources.PreviewText + ": " + name;

            this.CloseWindowCommand = new RelayCommand(this.Close, val => true);
        }

        public ICollection<LogMessage> Errors { get; }

        public ICollection<LogMessage> Warnings { get; }

        public ICollection<LogMessage> InfoMessages { get; }

        public bool HasErrors { get; }

        /// <summary>
        /// These flags are computed from the lists fixed in the constructor, and they raise no
        /// change notifications.
        /// </summary>
        public bool HasWarnings => this.Warnings.Count > 0;

        public bool HasInfo => this.InfoMessages.Count > 0;

        public bool HasErrorsOrWarnings => this.HasErrors || this.HasWarnings;

        public void Close(object window)
        {
            // Any parameter that is not a Window, including null, is ignored.
            if (window is Window w)
                w.Close();
        }
    }
}
