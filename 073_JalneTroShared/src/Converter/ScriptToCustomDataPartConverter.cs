/*
 * Runs a stylesheet element through an embedded XSLT that is compiled once per type. It returns
 * the resulting custom data XML with a hash of the serialized output. Any exception becomes a
 * warning on a successful result that carries an empty CustomDataNode, so callers never see a
 * thrown error from Convert.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Xsl;

using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Infrastructure;

namespace JalneTro.Shared.Converter
{
    /// <summary>
    /// Converts script content stylesheets to data xml content that can be attached to the xml data part of the document.
    /// </summary>
    public class ScriptToCustomDataPartConverter
    {
        #region Private Fields

        private static readonly XslCompiledTransform Transformer;

        #endregion Private Fields

        #region Constructor and Destructor

        static ScriptToCustomDataPartConverter()
        {
            Transformer = new XslCompiledTransform();
            // The transform is read from the assembly's manifest resource, and its imports are
            // resolved from embedded files as well.
            Transformer.SafeLoadWithEmbeddedImportFiles(XmlReader.Create(typeof(ScriptToCustomDataPartConverter).Assembly.GetManifestResourceStream("JalneTro.Shared.Converter.ScriptToCustomDataPart.xsl")));
        }

        #endregion Constructor and Destructor

        #region Public Methods and Operators

        public ExecutionResult<XElement> Convert(XElement stylesheet, Dictionary<string, object> parameters, out string outputHash)
        {
            // The out value is assigned up front so it is set on the error path too, where it
            // stays empty.
            outputHash = string.Empty;
            try
            {
                var xslArg = new XsltArgumentList();
                xslArg.AddExtensionObject("urn:JalneTro.ScriptFunctions", new System.Xml.Xsl.CompiledQuery.Script1());
                if (parameters != null)
                {
                    parameters.ToList().ForEach(x => xslArg.AddParam(x.Key, string.Empty, x.Value));
                }

                using (var resultStream = new MemoryStream())
                {
                    var outputWriter = new XmlTextWriter(resultStream, Encoding.UTF8);
                    Transformer.Transform(stylesheet.CreateReader(), xslArg, outputWriter);

                    resultStream.Position = 0L;
                    // Hashing reads the stream to its end. That is why the position is reset again
                    // before the XML is loaded.
                    outputHash = resultStream.HashStream();
                    resultStream.Position = 0L;

                    return ExecutionResult.OK(XElement.Load(resultStream));
                }
            }
            catch (Exception exception)
            {
                var message = "ScriptToCustomDataPartConverter exception: " + exception.ToMessageStack();
                // The result is still OK, with a placeholder element and the message as a warning.
                // Callers therefore continue with empty data instead of failing.
                return ExecutionResult.OK(new XElement("CustomDataNode")).AddWarning(message, message);
            }
        }

        #endregion Public Methods and Operators
    }
}
