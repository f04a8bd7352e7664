/*
 * One file tracked by a FileRepository: its source path, content hash, name inside the repository
 * folder and a Guid, with FileName resolving to the repository copy or to the source depending on
 * the parent's state.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace JalneTro.AddIn.Word.OfferOfEvidence.FileRepository
{
    public class RepositoryFile
    {
        public string SourceFileName { get; internal set; }
        public bool IsImported { get; internal set; }
        public string FileHash { get; internal set; }
        public string RepositoryName { get; internal set; }

        public FileRepository Parent { get; internal set; }

        /// <summary>
        /// Gets the absolute path to this file
        /// </summary>
        public string FileName {
            get {
                // Reads Parent on every call, so the path switches as soon as the parent is
                // created; RepositoryName must be set by then or Path.Combine throws on null.
                if (Parent.IsCreated)
                {
                    return Path.Combine(Parent.RepositoryPath, RepositoryName);
                }
                else
                {
                    return SourceFileName;
                }
            }
        }

        internal RepositoryFile(FileRepository parent)
            : this(parent, Guid.NewGuid())
        { }

        internal RepositoryFile(FileRepository parent, Guid fileGuid)
        {
            this.Parent = parent;
            this.RepositoryFileGuid = fileGuid;
        }

        /// <summary>
        /// A guid for reliably identifying this file (e.g. in XML-references)
        /// </summary>
        public Guid RepositoryFileGuid { get; private set; }
    }
}
