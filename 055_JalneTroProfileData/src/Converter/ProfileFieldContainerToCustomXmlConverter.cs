/*
 * Turns a ProfileFieldContainer into a CustomContentSection for a WPF binding by running two
 * compiled XSLT transforms. One runs over the serialized profile and one over the serialized
 * fields, and the fields result's data nodes are appended to the profile result. Both transforms
 * are loaded once in the static constructor and shared by every call. The same argument list,
 * built from the binding parameter, is passed to both.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Data;
using System.Xml;
using System.Xml.Xsl;
using JalneTro.Core.Repository;
using JalneTro.Shared.Document;
using JalneTro.Shared.Helper;

namespace JalneTro.ProfileData.Converter
{
    internal class ProfileFieldContainerToCustomXmlConverter : IValueConverter
    {
        /// <summary>
        /// Transformer1 handles the profile and Transformer2 the fields; both are read-only after
        /// the static constructor loads them.
        /// </summary>
        private static readonly XslCompiledTransform Transformer1;
        private static readonly XslCompiledTransform Transformer2;

        static ProfileFieldContainerToCustomXmlConverter()
        {
            Transformer1 = new XslCompiledTransform();
            Transformer2 = new XslCompiledTransform();

            Transformer1.Load(typeof(JalneTroProfileToCustomXmlPart));
            Transformer2.Load(typeof(JalneTroFieldsToCustomXmlPart));
        }

        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var profileFieldContainer = value as ProfileFieldContainer;
            // Any value that is not a container, including null, yields null instead of an error.
            if (profileFieldContainer == null)
            {
                return null;
            }

            XsltArgumentList xslArg = new XsltArgumentList();
            // Each pair becomes a stylesheet parameter with an empty namespace URI. AddParam
            // throws if a name repeats, so duplicate keys make the conversion fail.
            if (parameter is ICollection<KeyValuePair<string, object>> parameterList)
            {
                parameterList.ToList().ForEach(x => xslArg.AddParam(x.Key, string.Empty, x.Value));
            }

            using (var stream = new MemoryStream())
            {
                Trace.TraceInformation("Start Transformation JalneTroProfileToCustomXmlPart");
                XmlHelper.Serialize(stream, profileFieldContainer.Profile);
                // The stream is rewound so the reader starts at the serialized XML rather than at
                // its end.
                stream.Position = 0;
                var xmlReader = XmlReader.Create(stream);
                var transformationStruct = new StringWriter();
                Transformer1.Transform(xmlReader, xslArg, transformationStruct);
                var cuXmlStruct = XmlHelper.DeserializeNotStrict<CustomContentSection>(transformationStruct.ToString());
                Trace.TraceInformation("Finish Transformation");

                Trace.TraceInformation("Start Transformation JalneTroFieldsToCustomXmlPart");
                using (var stream2 = new MemoryStream())
                {
                    XmlHelper.Serialize(stream2, profileFieldContainer.Fields);
                    stream2.Position = 0;
                    var transformationContact = new StringWriter();
                    var xmlContactReader = XmlReader.Create(stream2);
                    Transformer2.Transform(xmlContactReader, xslArg, transformationContact);
                    var dataNodes = XmlHelper.DeserializeNotStrict<CustomContentSection>(transformationContact.ToString());
                    // The profile's nodes come first and the field nodes follow in transform
                    // order.
                    cuXmlStruct.DataNodes.AddRange(dataNodes.DataNodes);
                }

                Trace.TraceInformation("Finish Transformation");
                return cuXmlStruct;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The conversion is one way, so a binding that writes back gets an exception.
            throw new NotSupportedException();
        }

        #endregion
    }
}
