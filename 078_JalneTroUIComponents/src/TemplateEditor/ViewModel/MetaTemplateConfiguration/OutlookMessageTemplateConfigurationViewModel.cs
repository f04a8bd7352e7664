/*
 * Edits the Outlook message settings of a meta template, which here is only whether the signature
 * is disabled. The view model is filled from an existing configuration, and GetResult turns the
 * edited state into a new configuration object.
 */
using System.Runtime.CompilerServices;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.UI.Components.Infrastructure;
using JalneTro.DocumentEngine.Documents.MetaTemplateConfiguration;

namespace JalneTro.UI.Components.TemplateEditor.ViewModel.MetaTemplateConfiguration
{
    public class OutlookMessageTemplateConfigurationViewModel : ChangeViewModel, IMetaTemplateConfigurationViewModel
    {
        private bool _disableSignature;

        public OutlookMessageTemplateConfigurationViewModel(OutlookMessageTemplateConfiguration inputConfiguration)
        {
            DisableSignature = inputConfiguration.DisableSignature;
            // ResetChanged runs after the initial value is copied in, so change tracking starts
            // from the loaded configuration.
            ResetChanged();
        }

        public bool DisableSignature
        {
            get => _disableSignature;
            set => RaisePropertyChanged(ref _disableSignature, value, nameof(DisableSignature));
        }

        /// <summary>
        /// Builds a new configuration object on each call from the current DisableSignature value.
        /// </summary>
        public IMetaTemplateConfiguration GetResult()
        {
            return new OutlookMessageTemplateConfiguration
            {
                DisableSignature = DisableSignature
            };
        }
    }
}
