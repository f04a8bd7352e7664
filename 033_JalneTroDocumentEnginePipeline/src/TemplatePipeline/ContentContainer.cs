/*
 * Holds the content that flows through a creation chain, together with a content-type label, and
 * converts it on demand. GetCurrentTemplateData asks for a target type. A converter is then looked
 * up by content type, source type and target type, and the stored object is replaced with the
 * converted one, so later reads see the converted form. Word, Excel and PowerPoint converters,
 * plus a null converter for "Outlook Content", are registered at construction.
 * SetCurrentTemplateData replaces the stored object without converting it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using JalneTro.Shared.NetStandard.Collections.Extensions;

using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;

namespace JalneTro.DocumentEngine.Pipeline.TemplatePipeline
{
    public class ContentContainer
    {
        /// <summary>
        /// Keyed by (content type, source type, target type); a converter is entered once for every
        /// combination it supports.
        /// </summary>
        private readonly Dictionary<Tuple<string, Type, Type>, IContentConverter> _registeredConverters = new Dictionary<Tuple<string, Type, Type>, IContentConverter>();
        private object _data;

        public ContentContainer(object initialData, string contentType)
        {
            _data = initialData;
            ContentType = contentType ?? throw new ArgumentNullException(nameof(contentType));

            RegisterContentConverter(new WordConverter());
            RegisterContentConverter(new ExcelConverter());
            RegisterContentConverter(new PowerPointConverter());
            RegisterContentConverter(new NullXmlStoreConverter(new[] { "Outlook Content" }));
        }

        public string ContentType { get; set; }

        /// <summary>
        /// Returns default(T) both when conversion fails without throwing and when the content is
        /// null, so a default result can mean either case.
        /// </summary>
        public T GetCurrentTemplateData<T>(bool throwOnConversionError = true)
        {
            if (!ConvertInto<T>(throwOnConversionError))
            {
                return default(T);
            }

            if (_data == null)
            {
                return default(T);
            }

            return (T)_data;
        }


        public bool IsNull()
        {
            return _data == null;
        }


        public void RegisterContentConverter(IContentConverter converter)
        {
            // Combinations whose source and target types are equal are skipped, since they need no
            // conversion. Dictionary.Add throws on a duplicate key, so two converters covering the
            // same combination cannot both be registered.
            foreach (var key in converter.SupportedContentTypes.Cartesian(converter.SupportedSourceTypes, converter.SupportedTargetTypes).Where(t => t.Item2 != t.Item3).Distinct())
            {
                _registeredConverters.Add(key, converter);
            }
        }

        /// <summary>
        /// Returns true when the content already fits T or has been converted into it. Otherwise it
        /// throws or returns false, depending on the flag.
        /// </summary>
        private bool ConvertInto<T>(bool throwOnConversionError)
        {
            var targetType = typeof(T);
            IContentConverter converter;

            var sourceType = _data?.GetType();
            if (_data == null)
            {
                // Null content is looked up with NullType as its source type, which lets a
                // registered converter produce content from null.
                var nullcheck = Tuple.Create(ContentType, typeof(NullType), targetType);

                // special handling for converting null values
                if (!_registeredConverters.TryGetValue(nullcheck, out converter))
                {
                    // Without a null converter, null is acceptable only for reference types and
                    // Nullable<T>. For example, T = int fails, while T = int? or string succeeds
                    // with no conversion.
                    if (targetType.IsValueType && Nullable.GetUnderlyingType(targetType) == null)
                    {
                        // conversion not possible
                        // => failed
                        if (throwOnConversionError)
                            throw new NotSupportedException($"The content is null but the expected type {targetType} cannot be set to null.");
                        return false;
                    }
                    else // conversion generally possible for nullable types etc.
                    {
                        // => nulls can be mapped to another null (or an conversion is registered specificly)
                        return true;
                    }
                }
            }
            else
            {
                // it already is the correct type -> do nothing
                if (targetType.IsAssignableFrom(sourceType))
                {
                    return true;
                }

                var key = Tuple.Create(ContentType, sourceType, targetType);
                if (!_registeredConverters.TryGetValue(key, out converter))
                {
                    if (throwOnConversionError)
                    {
                        throw new InvalidOperationException($"{targetType} cannot be obtained from {sourceType} (Content Type: {ContentType}). Supported data conversions: {string.Join(",", _registeredConverters.Keys)}.");
                    }

                    return false;
                }
            }
 
            // The stored object is replaced before the type check below. The converter's output
            // therefore stays in place even when that check fails.
            _data = converter.Convert(_data, targetType);

            if (!targetType.IsAssignableFrom(_data.GetType()))
            {
                if (throwOnConversionError)
                {
                    throw new InvalidOperationException($"{converter.GetType()} failed to correctly convert from {sourceType} to {targetType}! (Content Type: {ContentType})");
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stores the object as given, without conversion. A null contentType keeps the current
        /// label.
        /// </summary>
        public void SetCurrentTemplateData<T>(T data, string contentType = null)
        {
            _data = data;
            if (contentType != null)
            {
                ContentType = contentType;
            }
       }
    }

    /// <summary>
    /// Marker type used as the source-type key for null content; its private constructor keeps it
    /// from being created elsewhere.
    /// </summary>
    public sealed class NullType
    {
        NullType() { }
    }
}
