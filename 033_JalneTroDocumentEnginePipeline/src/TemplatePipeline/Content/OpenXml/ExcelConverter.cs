/*
 * Converts Excel template content between raw bytes and an open ExcelDocContainer, and hands that
 * container out unchanged when an ICustomXmlStore or ISystemIOPackageContainer is wanted, since it
 * implements both. Convert first checks the exact runtime source type and the target type against
 * the supported lists, then picks a branch by the source type and the target.
 */
using System;
using System.Linq;

namespace JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml
{
    public class ExcelConverter : IContentConverter
    {
        private readonly Type[] _sourceTypes = new Type[] {
            typeof(byte[]),
            typeof(ExcelDocContainer)
        };

        private readonly Type[] _targetTypes = new Type[] {
            typeof(byte[]),
            typeof(ExcelDocContainer),
            typeof(ICustomXmlStore),
            typeof(ISystemIOPackageContainer)
        };

        private readonly string[] _contentTypes = new string[]
        {
            "Excel Template"
        };

        public Type[] SupportedSourceTypes => _sourceTypes;
        public Type[] SupportedTargetTypes => _targetTypes;
        public string[] SupportedContentTypes => _contentTypes;

        public object Convert(object source, Type targetType)
        {
            Type sourceType = source.GetType();
            // Types are compared for exact equality, so a subclass of ExcelDocContainer is
            // rejected here.
            CheckTypes(sourceType, targetType);

            if (sourceType == typeof(byte[]))
            {
                // Any byte[] source becomes a new editable container, whichever accepted target
                // was asked for.
                return new ExcelDocContainer((byte[])source);
            }

            if (sourceType == typeof(ExcelDocContainer) && targetType == typeof(byte[]))
            {
                ExcelDocContainer container = (ExcelDocContainer)source;
                // ToArray closes and disposes the container, so the source cannot be used after
                // this conversion.
                return container.ToArray();
            }

            if (sourceType == typeof(ExcelDocContainer) &&
                (targetType == typeof(ICustomXmlStore) || targetType == typeof(ISystemIOPackageContainer)))
            {
                // The same instance is returned as the requested interface.
                return source;
            }

            // Reached by ExcelDocContainer to ExcelDocContainer, which passes CheckTypes but
            // matches no branch above.
            throw new InvalidOperationException(
                $"{nameof(ExcelConverter)} cannot convert from {sourceType} to {targetType}.");
        }

        private void CheckTypes(Type sourceType, Type targetType)
        {
            if (!_sourceTypes.Contains(sourceType) || !SupportedTargetTypes.Contains(targetType))
                throw new InvalidOperationException(
                    $"{nameof(ExcelConverter)} cannot convert from {sourceType} to {targetType}.");
        }
    }
}
