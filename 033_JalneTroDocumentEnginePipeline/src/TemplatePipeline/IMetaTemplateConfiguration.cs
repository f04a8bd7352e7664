namespace JalneTro.DocumentEngine.Pipeline.TemplatePipeline
{
    /// <summary>
    /// Marks the configuration object of a meta template, as returned by
    /// <see cref="IMetaTemplate.ConfigurationToObject(string)"/> and kept in <see cref="TemplateData"/>.
    /// </summary>
    public interface IMetaTemplateConfiguration
    {
    }
}
