/*
 * Opens files embedded as manifest resources of this assembly under the JalneTro.Shared.Stylesheet
 * prefix, as a stream or as text. The exact resource name is tried first; on a miss a warning is
 * traced and all names are searched case-insensitively, returning null if none match.
 * GetTextContentFor reads the stream to its end and disposes it, giving an empty string when
 * nothing was found.
 */
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace JalneTro.Shared.Stylesheet
{
    public static class ContentInStylesheetLoader
    {
        public static Stream GetStreamFor(string file)
        {
            var assembly = Assembly.GetAssembly(typeof(ContentInStylesheetLoader));
            var resourceName = "JalneTro.Shared.Stylesheet." + file;
            var textStream = assembly.GetManifestResourceStream(resourceName);

            if (textStream != null)
            {
                return textStream;
            }

            var resourceNames = assembly.GetManifestResourceNames();
            Trace.TraceWarning("Requested XSLT not found '{0}', but resources are case sensitive, make sure it it correctly spelled.", resourceName);
            // The first name matching ignoring case is returned.
            foreach (var name in resourceNames)
            {
                if (name.ToLowerInvariant() == resourceName.ToLowerInvariant())
                {
                    Trace.TraceInformation("Found '{0}' - XSLT should run without any problems.", name);
                    return assembly.GetManifestResourceStream(name);
                }
            }

            // textStream is null here, since no exact or case-insensitive match exists.
            return textStream;
        }

        public static string GetTextContentFor(string file)
        {
            using (var stream = GetStreamFor(file))
            {
                if (stream != null)
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }

            return string.Empty;
        }
    }
}
