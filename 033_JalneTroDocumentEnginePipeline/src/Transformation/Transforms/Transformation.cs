/*
 * Performs the same XML-Document-Transform as Transformator but reports the outcome only through
 * its return value. It returns the indented result string, or null when Apply fails or when the
 * input or transform cannot be parsed. Null stands for every one of these failures, and no error
 * text is kept.
 */
using System.IO;
using System.Text;
using System.Xml;
using Microsoft.Web.XmlTransform;

namespace JalneTro.DocumentEngine.Pipeline.Transformation.Transforms
{
    public class Transformation
    {
        public string Transform(string config, string transformationXml)
        {
            try
            {
                using (var document = new XmlTransformableDocument())
                {
                    // Loads without a resolver and with whitespace preserved, the same settings
                    // Transformator uses.
                    document.XmlResolver = null;
                    document.PreserveWhitespace = true;
                    document.LoadXml(config);

                    // The transform is read from the given string, not from a file.
                    using (var transform = new XmlTransformation(transformationXml, false, null))
                    {
                        if (transform.Apply(document))
                        {
                            var strBuilder = new StringBuilder();
                            var settings = new XmlWriterSettings
                            {
                                Indent = true,
                                IndentChars = "    "
                            };

                            using (var writer = XmlWriter.Create(strBuilder, settings))
                            {
                                document.WriteTo(writer);
                            }

                            return strBuilder.ToString();
                        }

                        return null;
                    }
                }
            }
            catch (XmlTransformationException) // also XmlException is documented but unknown new exceptions are not expected
            {
                return null;
            }
            catch (XmlException) // if input is invalid
            {
                return null;
            }
        }
    }
}
