/*
 * Keeps one shared instance of each external file source and routes evidence file identifiers to
 * them by URI scheme. The static constructor builds the list once and indexes it by each source's
 * Protocol. GetAvailableFileSources filters that list for a Word document, while GetFilePath and
 * GetSource look up a source from an identifier's scheme. The repository scheme is registered
 * without a source object, so a lookup for it finds a null entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NetOffice.WordApi;
using JalneTro.AddIn.Word.OfferOfEvidence.Data;
using JalneTro.AddIn.Word.OfferOfEvidence.FileSources.FileSystem;
using JalneTro.AddIn.Word.OfferOfEvidence.FileSources.Plato;

namespace JalneTro.AddIn.Word.OfferOfEvidence.FileSources
{
    public static class FileSourcesManager
    {
        public const string RepositoryProtocol = "rep";
        public const string FileProtocol = "file";
        private static readonly List<FileSource> allExternalFileSources;
        private static readonly Dictionary<string, FileSource> sourcesByFileSource;
        

        static FileSourcesManager()
        {
            allExternalFileSources = new List<FileSource>
                                         {
                                          new FileSystemSource(),
                                          new WinJur.WinJur(),
                                          new PlatoFileSource()
                                         };
            // ToDictionary throws if two sources share a Protocol, which would fail the type
            // initializer and every later use of this class.
            sourcesByFileSource = allExternalFileSources.ToDictionary(k => k.Protocol);
            // Added after the external sources so the rep scheme is a known key; GetSource returns
            // null for it instead of throwing.
            sourcesByFileSource.Add(RepositoryProtocol, null);
        }

        public static ObservableCollection<FileSource> GetAvailableFileSources(NetOffice.WordApi.Document document)
        {
            var availableSources = allExternalFileSources.Where(e => e.IsAvailable(document));
            var exclusiveSources = availableSources.Where(source => source.IsExclusive);
            int exclusiveSourceCount = exclusiveSources.Count();

            // Example: if three sources are available and exactly one is exclusive, only that one
            // is returned; with no exclusive source, all three are kept.
            if (exclusiveSourceCount == 1)
                availableSources = exclusiveSources;
            else if (exclusiveSourceCount > 1)
                throw new NotSupportedException("Multiple exclusive source for one document are not supported.");

            return new ObservableCollection<FileSource>(availableSources);
        }

        public static string GetFilePath(Uri fileIdentifier, Document document)
        {
            if (fileIdentifier == null)
                return null;

            FileSource fileSource;

            // The scheme must be registered and the source must report itself available for this
            // document; otherwise the identifier is rejected with ArgumentException.
            if (sourcesByFileSource.TryGetValue(fileIdentifier.Scheme, out fileSource) && fileSource.IsAvailable(document))
                return fileSource.GetFilePath(fileIdentifier, document);

            throw new ArgumentException("The identifier is invalid as no source is associated with the given protocol and available in the given document.");
        }

        internal static FileSource GetSource(Uri fileIdentifier)
        {
            if (fileIdentifier == null)
                return null;

            FileSource fileSource;

            // Unlike GetFilePath, this makes no availability check, so a registered scheme is
            // enough.
            if (sourcesByFileSource.TryGetValue(fileIdentifier.Scheme, out fileSource))
                return fileSource;

            throw new ArgumentException("The identifier is invalid as no source is associated with the given protocol and available in the given document.");

        }
    }
    
}
