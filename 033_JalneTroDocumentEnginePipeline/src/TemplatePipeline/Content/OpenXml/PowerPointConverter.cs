/*
 * Converts PowerPoint template content between raw bytes and an open PowerPointDocContainer.
 * Convert first rejects pairs outside the supported source and target lists. Bytes then open into
 * a new container, and a container turns back into bytes, which closes and disposes it. A
 * container asked for as ICustomXmlStore or ISystemIOPackageContainer is returned as is, since it
 * implements both.
 */
using System;
using System.Linq;

using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Presentation;

namespace JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml
{
	public class PowerPointConverter : IContentConverter
	{
		private readonly Type[] _sourceTypes = new[] { typeof(byte[]), typeof(PowerPointDocContainer) };
		private readonly Type[] _targetTypes = new[] { typeof(byte[]), typeof(PowerPointDocContainer),
			typeof(ICustomXmlStore), typeof(ISystemIOPackageContainer) };
		private readonly string[] _contentTypes = new[] { "PowerPoint Template" };


		public Type[] SupportedSourceTypes { get { return _sourceTypes; } }


		public Type[] SupportedTargetTypes { get { return _targetTypes; } }

		public string[] SupportedContentTypes => _contentTypes;

		public object Convert(object source, Type targetType)
		{
			var sourceType = source.GetType();

			CheckTypes(sourceType, targetType);

			// A byte array source opens a new container for whatever target passed the check.
			if (sourceType == typeof(byte[]))
			{
				return new PowerPointDocContainer((byte[])source);
			}
			else if (sourceType == typeof(PowerPointDocContainer) && targetType == typeof(byte[]))
			{
				// ToArray closes and disposes the source container, so the caller must not use it
				// afterwards.
				return ((PowerPointDocContainer)source).ToArray();
			}
			else if (sourceType == typeof(PowerPointDocContainer) &&
				(targetType == typeof(ICustomXmlStore) || targetType == typeof(ISystemIOPackageContainer)))
			{
				return source;
			}

			throw new InvalidOperationException($"{nameof(PowerPointConverter)} cannot convert from {sourceType} to {targetType}.");
		}

		private void CheckTypes(Type sourceType, Type targetType)
		{
			if (!_sourceTypes.Contains(sourceType) || !SupportedTargetTypes.Contains(targetType))
				throw new InvalidOperationException($"{nameof(PowerPointConverter)} cannot convert from {sourceType} to {targetType}.");
		}
	}
}
