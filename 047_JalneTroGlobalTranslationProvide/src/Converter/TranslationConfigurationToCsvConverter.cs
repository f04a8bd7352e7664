/*
 * Converts a translation configuration held as an XML string into CSV text by running it through
 * an XSLT stylesheet that is embedded in the assembly. The static constructor compiles the
 * stylesheet once into a shared transform. Convert then pushes each input string through that
 * transform, passing any key/value collection as XSLT parameters. If the resource is missing or
 * fails to load, the error is only traced and the transform is left unloaded. Only the forward
 * direction is supported.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using System.Xml;
using System.Xml.Xsl;

namespace JalneTro.GlobalTranslationProvider.Converter
{
    public class TranslationConfigurationToCsvConverter : IValueConverter
    {
        private static readonly XslCompiledTransform Transformer = new XslCompiledTransform();

        static TranslationConfigurationToCsvConverter()
        {
            // The resource name is built from this type's namespace, so the .xsl must be embedded
            // under that same namespace prefix.
            using(Stream xslStream = Assembly.GetExecutingAssembly()
                                             .GetManifestResourceStream(
                                                 MethodBase.GetCurrentMethod().DeclaringType.Namespace +
                                                 ".OOTranslationsToCSV.xsl"))
            {
                if(xslStream == null)
                {
                    System.Diagnostics.Trace.TraceError("Cannot find OOTranslationsToCSV.xsl");
                    return;
                }

                using(var xslReader = new XmlTextReader(xslStream))
                {
                    try
                    {
                        Transformer.Load(xslReader);
                    }
                    catch(Exception ex)
                    {
                        System.Diagnostics.Trace.TraceError("Cannot load OOTranslationsToCSV.xsl: " + ex);
                    }
                }
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any non-string input yields an empty string instead of an exception.
            if(!(value is string config))
            {
                return string.Empty;
            }

            var xslArg = new XsltArgumentList();
            if(parameter is ICollection<KeyValuePair<string, object>> parameters)
            {
                // Each pair becomes an XSLT parameter in the empty namespace. A parameter of any
                // other type is ignored, so no parameters are passed.
                parameters.ToList().ForEach(x => { xslArg.AddParam(x.Key, string.Empty, x.Value); });
            }

            XmlReader xmlReader = XmlReader.Create(new StringReader(config));

            var stringWriter = new StringWriter();
            Transformer.Transform(xmlReader, xslArg, stringWriter);

            return stringWriter.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
