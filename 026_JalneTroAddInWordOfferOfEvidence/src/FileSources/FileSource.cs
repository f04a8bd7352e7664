using System;
using System.Collections.Generic;
using System.Windows.Media;
using NetOffice.WordApi;
using JalneTro.AddIn.Word.OfferOfEvidence.Data;

namespace JalneTro.AddIn.Word.OfferOfEvidence.FileSources
{
    /// <summary>
    /// Interface for imported file sources, encapsulating operations available on files from these sources in a specific way 
    /// (e.g. create an exact copy of the file for putting it in the save folder)
    /// </summary>
    public abstract class FileSource
    {
        /// <summary>
        /// Checks if the file source is available in the current context
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        public abstract bool IsAvailable(NetOffice.WordApi.Document document);

        /// <summary>
        /// Opens an file import dialog which allows to select multiple evidences at once
        /// e.g. for importInto source by WinJur  
        /// if an identifier of already set evidences is given, it can be passed e.g. as "excludes"-parameter
        /// </summary>
        /// <param name="ownerWindow">The hwnd pointer to the owning window</param>
        /// <param name="target">The active document</param>
        /// <param name="caption">The ownerWindow caption</param>
        /// <returns>The identifier (URI) of the selected file(s)</returns>
        public abstract Evidence[] ImportMultipleFiles(IntPtr ownerWindow, Document target, string caption);

        /// <summary>
        /// Opens an file import dialog for selecting a single file
        /// </summary>
        /// <param name="ownerWindow">The hwnd pointer to the owning window</param>
        /// <param name="target">The target document for the file</param>
        /// <param name="caption">The ownerWindow caption</param>
        /// <returns>The identifier (URI) of the selected file</returns>
        public abstract Evidence ImportSingleFile(IntPtr ownerWindow, Document target, string caption);

        /// <summary>
        /// Returns the complete path of the file represented by the file identifier of the given document
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="document"></param>
        /// <returns></returns>
        public abstract string GetFilePath(Uri uri, Document document);

        /// <summary>
        /// Returns true if the file source is exclusive, meaning no other import source is available together with this file source in one document
        /// </summary>
        public abstract bool IsExclusive { get; }

        /// <summary>
        /// Icon shown for the source in the GUI.
        /// </summary>
        public abstract ImageSource Icon { get; }

        /// <summary>
        /// Returns the source for display in the Gui
        /// </summary>
        public abstract string DisplayName { get; }

        /// <summary>
        /// Label for the action that imports several files at once from this source.
        /// </summary>
        public abstract string ImportMultipleFilesDisplayName { get; }

        /// <summary>
        /// Returns the id for disinguishing the source
        /// </summary>
        public abstract string Id { get; }
        /// <summary>
        /// URI scheme that identifies files from this source; FileSourcesManager uses it as a key,
        /// so it must be unique among the sources.
        /// </summary>
        public abstract string Protocol { get; }
        public abstract bool IsAlwaysExternal { get; }
        /// <summary>
        /// Returns whether the given file was imported into the repository.
        /// </summary>
        public abstract bool ImportIntoRepository(Uri file);

        /// <summary>
        /// Splits a URI query into key/value pairs without URL-decoding them, so escaped characters
        /// stay as they are. Example: "?a=1&amp;b=2" gives {a:"1", b:"2"}; an empty query gives an
        /// empty dictionary.
        /// </summary>
        protected IDictionary<string, string> ParseQuery(Uri url)
        {
            string query = url.Query;
            int pos = 0;
            Dictionary<string, string> retval = new Dictionary<string, string>();

            if (url.Query.StartsWith("?")) pos = 1;
			
            while (pos < query.Length)
			{
                int equalsmarkpos = query.IndexOf('=', pos);
                // A segment without '=' makes the whole query invalid, rather than being skipped.
                if (equalsmarkpos < 0) throw new ArgumentException("Missing '=' after a query parameter name.");

                string key = query.Substring(pos, equalsmarkpos - pos);
                // Skips past the key and its '='.
                pos += key.Length + 1;

                int andmarkpos = query.IndexOf('&', pos);
                string value;
                // The value ends at the next '&', or at the end of the query for the last pair.
                if (andmarkpos > -1)
                {
                    value = query.Substring(pos, andmarkpos - pos);
                }
                else
                {
                    value = query.Substring(pos);
                }
                // Adding 1 steps over the '&'; after the last value pos goes past Length and the
                // loop ends.
                pos += value.Length + 1;

                // A repeated key throws ArgumentException from Dictionary.Add.
                retval.Add(key, value);
			}

            return retval;
        }
    }
}
