/*
 * Pairs a template id with its meta template, its configuration and its content. The content is
 * either given up front or loaded on first access through a factory called with the id, and it is
 * kept after that.
 */
using System;

namespace JalneTro.DocumentEngine.Pipeline.TemplatePipeline
{
    public class TemplateData
    {
        private ContentContainer _cachedData;
        private readonly Func<string, ContentContainer> _dataFactory;

        public TemplateData(IMetaTemplate metaTemplate, IMetaTemplateConfiguration metaTemplateConfiguration, string id, ContentContainer data)
        {
            this.MetaTemplate = metaTemplate;
            this.MetaTemplateConfiguration = metaTemplateConfiguration;
            this.Id = id;
            _cachedData = data;
        }

        public TemplateData(IMetaTemplate metaTemplate, IMetaTemplateConfiguration metaTemplateConfiguration, string id, Func<string, ContentContainer> dataFactory)
        {
            this.MetaTemplate = metaTemplate;
            this.MetaTemplateConfiguration = metaTemplateConfiguration;
            this.Id = id;
            _cachedData = null;
            _dataFactory = dataFactory;
        }

        public IMetaTemplate MetaTemplate { get; }

        public IMetaTemplateConfiguration MetaTemplateConfiguration { get; }

        public string Id { get; }

        /// <summary>
        /// Lets callers learn whether content is loaded without triggering the factory.
        /// </summary>
        public bool IsDataCached => _cachedData != null;

        public ContentContainer Data
        {
            get
            {
                // The factory runs on first read and its result is kept; if it returns null, the
                // next read calls it again.
                if (_cachedData == null)
                {
                    _cachedData = _dataFactory.Invoke(Id);
                }
                return _cachedData;
            }
        }
    }
}
