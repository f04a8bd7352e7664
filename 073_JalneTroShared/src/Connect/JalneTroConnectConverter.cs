using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Xml.Xsl;

using JalneTro.Shared.Helper;
using JalneTro.Shared.Stylesheet;

namespace JalneTro.Shared.Connect
{
    /// <summary>
    /// Transform an Interface Document into a JalneTroConnect Xml by using Stylesheets
    /// </summary>
    public class JalneTroConnectConverter
    {
        #region Private Fields

        /// <summary>
        /// The interfaceName
        /// </summary>
        private readonly string interfaceName;

        private readonly string interfaceVersion;

        /// <summary>
        /// The transformer
        /// </summary>
        private readonly XslCompiledTransform transformer = new XslCompiledTransform();

        #endregion Private Fields

        #region Constructor and Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="JalneTroConnectConverter" /> class.
        /// </summary>
        /// <param name="interfaceType">Name of the interface.</param>
        /// <param name="version">Version of the interface.</param>
        /// <param name="interfaceConfiguration">Interface configuration holding the stylesheets.</param>
        public JalneTroConnectConverter(string interfaceType, string version = null, string interfaceConfiguration = null)
        {
            this.interfaceName = interfaceType;
            this.interfaceVersion = version;
            this.CreateTransformer(interfaceConfiguration);
        }

        #endregion Constructor and Destructor

        #region Public Methods and Operators

        /// <summary>
        /// Converts the input with the interface stylesheet.
        /// </summary>
        /// <returns>The converted element, or the input itself if no interface is set.</returns>
        public XElement Convert(XElement input, Dictionary<string, object> parameters = null)
        {
            // With no interface or input, the input is passed through untouched.
            if (string.IsNullOrEmpty(this.interfaceName) || input == null)
            {
                return input;
            }

            try
            {
                var xslArg = new XsltArgumentList();
                if (parameters != null)
                {
                    parameters.ToList().ForEach(x => xslArg.AddParam(x.Key, string.Empty, x.Value));
                }

                using (var resultStream = new MemoryStream())
                {
                    var outputWriter = new XmlTextWriter(resultStream, Encoding.UTF8);
                    // If no stylesheet was loaded for a named interface, this transform fails and
                    // the exception is rethrown after tracing.
                    this.transformer.Transform(input.CreateReader(), xslArg, outputWriter);

                    resultStream.Position = 0L;
                    return XElement.Load(resultStream);
                }
            }
            catch (Exception e)
            {
                Trace.TraceError("JalneTroConnectConverter:\n{0}", e);
                throw;
            }
        }

        #endregion Public Methods and Operators

        #region Methods

        /// <summary>
        /// Creates the transformer.
        /// </summary>
        private void CreateTransformer(string interfaceConfiguration)
        {
            if (string.IsNullOrEmpty(this.interfaceName))
            {
                return;
            }

            try
            {
                XElement interfaceXslElement = null;

                if (!string.IsNullOrEmpty(interfaceConfiguration))
                {
                    // Interface entries are matched by exact name; the first child element inside
                    // the chosen entry is taken as the stylesheet.
                    var interfaceSettings =
                        XDocument.Parse(interfaceConfiguration).Descendants("Interface").Where(x => (string)x.Attribute("name") == this.interfaceName);

                    XElement setting;

                    // Without a version the first entry for the name wins, so order in the
                    // configuration matters.
                    if (string.IsNullOrEmpty(this.interfaceVersion))
                    {
                        // Take the first match (no version given)
                        setting = interfaceSettings.FirstOrDefault();
                    }
                    else
                    {
                        // Version is given
                        setting = interfaceSettings.FirstOrDefault(x => (string)(x.Attribute("version")) == this.interfaceVersion);
                    }

                    if (setting != null)
                    {
                        // Extract stylesheet from selected interface setting node
                        interfaceXslElement = setting.Descendants().FirstOrDefault();
                    }
                }

                // Stop if no stylesheet found
                if (interfaceXslElement == null)
                {
                    Trace.TraceWarning("JalneTroConnectConverter: No stylesheet found for interface {0}, version {1}", this.interfaceName, this.interfaceVersion);
                    return;
                }

                this.transformer.SafeLoadWithEmbeddedImportFiles(interfaceXslElement.CreateReader());
            }
            catch (Exception e)
            {
                // Load errors are only traced; the converter stays usable but unloaded, so Convert
                // will throw later.
                Trace.TraceError("JalneTroConnectConverter error:\n{0}", e);
            }
        }

        #endregion Methods
    }
}
