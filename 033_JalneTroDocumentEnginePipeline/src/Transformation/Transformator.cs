/*
 * Applies an XML-Document-Transform to an XML configuration using Microsoft.Web.XmlTransform and
 * returns the transformed XML, indented with four spaces, inside an ExecutionResult. If Apply
 * reports failure, or the input or transform cannot be parsed, an error result under the class
 * name is returned instead of an exception; other exception types still propagate. ChainBuilder
 * calls this in V2 when a higher-level configuration declares the transform namespace.
 */
using System.IO;
using System.Text;
using System.Xml;
using Microsoft.Web.XmlTransform;
using JalneTro.Shared.NetStandard.Infrastructure;

namespace JalneTro.DocumentEngine.Pipeline.Transformation
{
    public class Transformator
    {
        public ExecutionResult<string> Transform(string config, string transformationXml)
        {
            try
            {
                using (var document = new XmlTransformableDocument())
                {
                    // With no resolver, external resources that the document refers to are not
                    // fetched while it loads.
                    document.XmlResolver = null;
                    // Keeps the original whitespace, so parts of the configuration the transform
                    // does not touch keep their layout apart from the re-indentation on output.
                    document.PreserveWhitespace = true;
                    document.LoadXml(config);

                    // False means the string holds the transform XML itself rather than a file
                    // path; no logger is supplied.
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

                            var transformed = strBuilder.ToString();
                            // The output is read from the StringBuilder only after the writer is
                            // disposed, which flushes everything written.
                            return ExecutionResult.OK(transformed);
                        }

                        return ExecutionResult<string>.Error(
                            "JalneTro.DocumentEngine.Pipeline.Transformation.Transformator",
                            "Transformation failed");
                    }
                }
            }
            catch (XmlTransformationException ex) // of cause also XmlException is documented but unknown new exceptions are not expected.
            {
                return ExecutionResult<string>.Error(
                    "JalneTro.DocumentEngine.Pipeline.Transformation.Transformator",
                    "Transformation failed.",
                    exception: ex);
            }
            catch (XmlException ex) // if input is invalid
            {
                return ExecutionResult<string>.Error(
                    "JalneTro.DocumentEngine.Pipeline.Transformation.Transformator",
                    "Transformation failed.",
                    exception: ex);
            }
        }
    }
}
