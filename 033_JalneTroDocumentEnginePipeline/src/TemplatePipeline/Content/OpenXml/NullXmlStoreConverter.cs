/*
 * Supplies an empty InMemoryOpenXmlStore as the ICustomXmlStore for content that has no data, for
 * whatever content types are passed to the constructor.
 */
using System;
using System.Linq;

namespace JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml
{
    public class NullXmlStoreConverter : IContentConverter
    {
        private readonly Type[] sourceTypes = new[] { typeof(NullType) };
        private readonly Type[] targetTypes = new[] { typeof(ICustomXmlStore) };

        public NullXmlStoreConverter(params string[] contentTypes)
        {
            SupportedContentTypes = contentTypes;
        }

        public Type[] SupportedSourceTypes => sourceTypes;
        public Type[] SupportedTargetTypes => targetTypes;


        public string[] SupportedContentTypes { get; private set; }

        public object Convert(object source, Type targetType)
        {
            // Only a non-null source with ICustomXmlStore as target is rejected; every other call,
            // including a null source, gets a new empty store.
            if (source != null && targetType == typeof(ICustomXmlStore))
            {
                throw new InvalidOperationException($"{nameof(NullXmlStoreConverter)} can only convert from a NULL-value to {nameof(ICustomXmlStore)}");
            }

            return new InMemoryOpenXmlStore();
        }
    }
}
