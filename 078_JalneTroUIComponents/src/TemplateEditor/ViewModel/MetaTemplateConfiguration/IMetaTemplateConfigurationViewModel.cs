/*
 * A view model that reports property changes and produces a meta-template configuration for the
 * template pipeline when asked.
 */
using System.ComponentModel;
using TemplatePipeline = JalneTro.DocumentEngine.Pipeline.TemplatePipeline;

namespace JalneTro.UI.Components.TemplateEditor.ViewModel.MetaTemplateConfiguration
{
    public interface IMetaTemplateConfigurationViewModel : INotifyPropertyChanged
    {
        TemplatePipeline.IMetaTemplateConfiguration GetResult();
    }
}
