/*
 * Turns profile XML into data sections of a document part. A shared XSLT, compiled once,
 * transforms the input using parameters built from the call. Each top-level element of the output
 * then replaces any same-named element already in the part's content, and the part's sections are
 * rebuilt.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Xsl;

using JalneTro.Shared.Document;

namespace JalneTro.Shared.Converter
{
    /// <summary>
    /// Transforms profile data into the resources xml data part of the document.
    /// </summary>
    public class ProfileToCustomXmlConverter
    {
        #region Private Fields

        /// <summary>
        /// The transformer instance.
        /// </summary>
        private static readonly XslCompiledTransform Transformer;

        #endregion Private Fields

        #region Constructor and Destructor

        /// <summary>
        /// Initializes static members of the <see cref="ProfileToCustomXmlConverter"/> class.
        /// </summary>
        static ProfileToCustomXmlConverter()
        {
            // The static constructor runs once per type. If the stylesheet fails to load here,
            // every later use of the type throws TypeInitializationException.
            Transformer = new XslCompiledTransform();
            Transformer.Load(XmlReader.Create(JalneTro.Shared.Stylesheet.ContentInStylesheetLoader.GetStreamFor("JalneTroProfilesToCustomXmlPart.xsl")));
        }

        #endregion Constructor and Destructor

        #region Public Methods and Operators

        /// <summary>
        /// Transforms the profile.
        /// </summary>
        /// <param name="documentPart">The document part.</param>
        /// <param name="input">The input.</param>
        /// <param name="cmdstr">The Cmd parameter.</param>
        /// <param name="configuration">Connect interface configuration (needed for includeImageIDs parameter).</param>
        /// <param name="withSignerImage">if set to <c>true</c> [with signer image]; otherwise <c>false</c>.</param>
        public static void TransformProfile(JalneTroDocumentPart documentPart, XDocument input, string cmdstr, string configuration, bool withSignerImage)
        {
            // The instance is created only to reach Convert. The transformer itself is static and
            // shared.
            var profiles = new ProfileToCustomXmlConverter();
            // Each entry is passed as an XSLT parameter with an empty namespace. IncludeImageIDs
            // is a semicolon-joined list of ids.
            var parameters = new Dictionary<string, object>
            {
                { "Cmd", cmdstr },
                { "LCID", documentPart.LCID },
                { "Prefix", string.Empty },
                { "IncludeImageIDs", GetIncludeImages(configuration) },
                { "WithSignerImage", withSignerImage }
            };

            // Disposing the returned writer at the end of this block releases its memory stream
            // only after the output has been loaded.
            using (var output = profiles.Convert(input, parameters))
            {
                var stream = output.BaseStream;
                // Convert leaves the stream positioned at the end, so it must be rewound before
                // reading.
                stream.Seek(0, SeekOrigin.Begin);

                var outputDocument = XElement.Load(new StreamReader(stream, Encoding.UTF8));
                if (documentPart.Content == null)
                {
                    // When the part has no content yet, an empty DataModel root with an empty
                    // default namespace is created so that sections can be added.
                    documentPart.Content = XElement.Parse("<DataModel xmlns=\"\"></DataModel>");
                }

                // Replaces sections instead of duplicating them. For example, if the output
                // contains Author and Signer, all existing direct Author and Signer children are
                // removed first.
                outputDocument.Elements().Select(x => x.Name.LocalName).ToList().ForEach(name => RemoveProfileSection(documentPart, name));
                if (outputDocument.HasElements)
                {
                    documentPart.Content.Add(outputDocument.Elements());
                }

                // Runs after the content has been updated.
                documentPart.CreateSections();
            }
        }

        /// <summary>
        /// Converts the input.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns>The ProfilesXml.</returns>
        public XmlTextWriter Convert(XDocument input, ICollection<KeyValuePair<string, object>> parameter)
        {
            // A null parameter collection means the stylesheet runs with no parameters.
            var xslArg = new XsltArgumentList();
            if (parameter != null)
            {
                parameter.ToList().ForEach(x => xslArg.AddParam(x.Key, string.Empty, x.Value));
            }

            var xmlPreCleanup = input.CreateReader();
            // The caller owns the returned writer. It must rewind the writer's BaseStream before
            // reading and dispose the writer afterwards.
            var resultStream = new XmlTextWriter(new MemoryStream(), Encoding.UTF8);
            Transformer.Transform(xmlPreCleanup, xslArg, resultStream);
            return resultStream;
        }
        #endregion Public Methods and Operators

        /// <summary>
        /// A null or malformed configuration throws from XDocument.Parse. For example, Image
        /// elements with ids "a" and "b" plus one without an id give "a;b". No matching images give
        /// an empty string.
        /// </summary>
        private static string GetIncludeImages(string configuration)
        {
            var doc = XDocument.Parse(configuration);
            // ReSharper disable once PossibleNullReferenceException
            return string.Join(";",
                doc.Descendants("IncludeImages").Descendants("Image").Where(x => (string)x.Attribute("id") != null).Select(x => (string)x.Attribute("id")));
        }

        private static void RemoveProfileSection(JalneTroDocumentPart jalneTroDocumentPart, string profileSectionName)
        {
            // A missing part or empty content is skipped silently. Only direct children of the
            // content are removed.
            if (jalneTroDocumentPart == null || jalneTroDocumentPart.Content == null)
            {
                return;
            }

            // ReSharper disable once PossibleNullReferenceException
            jalneTroDocumentPart.Content.Elements(profileSectionName).Remove();
        }
    }
}
