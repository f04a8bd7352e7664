/*
 * Converts Word template content between raw bytes and an open WordProcessingDocContainer, by the
 * same rules as the PowerPoint converter. CheckTypes rejects pairs outside the supported lists.
 * Bytes open into a new container, and a container becomes bytes by closing and disposing itself.
 * A container asked for as ICustomXmlStore or ISystemIOPackageContainer is returned unchanged.
 */
using System;
using System.Linq;

namespace JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml
{
	public class WordConverter : IContentConverter
	{
		public object Convert(object source, Type targetType)
		{
			var sourceType = source.GetType();

			CheckTypes(sourceType, targetType);

			if (sourceType == typeof(byte[]))
			{
				return new WordProcessingDocContainer((byte[])source);
			}
			else if (sourceType == typeof(WordProcessingDocContainer) && targetType == typeof(byte[]))
			{
				// The source container can't be used after this call, because ToArray disposes it.
				return ((WordProcessingDocContainer)source).ToArray();
			}
			else if (sourceType == typeof(WordProcessingDocContainer) &&
				(targetType == typeof(ICustomXmlStore) || targetType == typeof(ISystemIOPackageContainer)))
			{
				return source;
			}

			throw new InvalidOperationException($"{nameof(WordConverter)} cannot convert from {sourceType} to {targetType}.");
		}


		private void CheckTypes(Type sourceType, Type targetType)
		{
			if (!SupportedSourceTypes.Contains(sourceType) || !SupportedTargetTypes.Contains(targetType))
				throw new InvalidOperationException($"{nameof(WordConverter)} cannot convert from {sourceType} to {targetType}.");
		}

		public string[] SupportedContentTypes { get; } = new[] { "Word Template" };

		public Type[] SupportedSourceTypes { get; } = new[] { typeof(byte[]), typeof(WordProcessingDocContainer) };

		public Type[] SupportedTargetTypes { get; } = new[] { typeof(byte[]), typeof(WordProcessingDocContainer),
			typeof(ICustomXmlStore), typeof(ISystemIOPackageContainer) };
	}
}
