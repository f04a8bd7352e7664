using System;
using System.IO;
using System.Xml;
using JalneTro.Shared.Stylesheet;

namespace JalneTro.Shared.Helper
{
    /// <summary>
    /// Resolves xsl:import and xsl:include to the stylesheets embedded in this assembly
    /// (JalneTro.Shared.Stylesheet.*), by the file name at the end of the href. Nothing is read
    /// from disk or network.
    /// </summary>
    public class EmbeddedResourceResolver : XmlUrlResolver
    {
        public override object GetEntity(Uri absoluteUri, string role, Type ofObjectToReturn)
        {
            var fileName = Path.GetFileName(absoluteUri.IsAbsoluteUri ? absoluteUri.LocalPath : absoluteUri.OriginalString);
            var stream = ContentInStylesheetLoader.GetStreamFor(fileName);
            if (stream == null)
            {
                throw new FileNotFoundException($"No embedded stylesheet '{fileName}' for '{absoluteUri}'.", fileName);
            }

            return stream;
        }
    }
}
