/*
 * Serializable snapshot of a FileRepository, produced by GetSerializableTable and read by
 * FromSerializableTable.
 */
using System;
using System.Collections.Generic;

namespace JalneTro.AddIn.Word.OfferOfEvidence.FileRepository
{
    /// <summary>
    /// Class for XML-serialization of a FileRepository
    /// </summary>
    [Serializable]
    public class RepositoryTable
    {
        public string RelativePath { get; set; }
        public List<RepositoryTableEntry> Entries { get; set; }
        public bool IsCreated { get; set; }

        /// <summary>
        /// Starts with an empty list and IsCreated false, matching an uncreated repository.
        /// </summary>
        public RepositoryTable()
        {
            Entries = new List<RepositoryTableEntry>();
            IsCreated = false;
        }
    }
}
