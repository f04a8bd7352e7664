/*
 * One serialized RepositoryFile; RepositoryFileGuid is the key FromSerializableTable uses to drop
 * duplicates.
 */
using System;
namespace JalneTro.AddIn.Word.OfferOfEvidence.FileRepository
{
    [Serializable]
    public class RepositoryTableEntry
    {
        public string SourceFileName { get; set; }
        public string FileHash { get; set; }
        public string RepositoryName { get; set; }
        public Guid RepositoryFileGuid { get; set; }
    }
}
