// Stand-in for the EWS Managed API (Microsoft.Exchange.WebServices.Data), which no registry serves:
// folders, held by the ExchangeService they were saved to.

using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum WellKnownFolderName { Root, PublicFoldersRoot }

    public enum FolderTraversal { Shallow, Deep }

    public sealed class FolderId
    {
        internal FolderId(string key) { Key = key; }

        internal string Key { get; }

        public static implicit operator FolderId(WellKnownFolderName folderName) => new FolderId(folderName.ToString());

        public override string ToString() => Key;
    }

    public class FolderSchema
    {
        public static readonly PropertyDefinition TotalCount = new PropertyDefinition(o => ((Folder)o).TotalCount);
    }

    public class Folder
    {
        public Folder(ExchangeService service) { Service = service; }

        public ExchangeService Service { get; }

        public FolderId Id { get; private set; }

        internal FolderId ParentFolderId { get; private set; }

        public string DisplayName { get; set; }

        /// <summary>The number of items saved to this folder.</summary>
        public int TotalCount => Id == null ? 0 : Service.Items.Count(i => i.ParentFolderId.Key == Id.Key);

        /// <summary>Puts the folder into the service's store, below the given folder.</summary>
        public void Save(FolderId parentFolderId)
        {
            Id = new FolderId(Guid.NewGuid().ToString("N"));
            ParentFolderId = parentFolderId;
            Service.Folders.Add(this);
        }
    }

    public class ContactsFolder : Folder
    {
        public ContactsFolder(ExchangeService service) : base(service) { }

        public static ContactsFolder Bind(ExchangeService service, FolderId id, PropertySet propertySet)
        {
            if (id == null)
            {
                throw new ArgumentNullException(nameof(id));
            }

            return (ContactsFolder)service.Folders.FirstOrDefault(f => f.Id.Key == id.Key)
                ?? throw new InvalidOperationException("The specified folder could not be found in the store.");
        }
    }

    public class FindFoldersResults : IEnumerable<Folder>
    {
        private readonly List<Folder> folders;

        internal FindFoldersResults(List<Folder> folders, bool moreAvailable, int? nextPageOffset)
        {
            this.folders = folders;
            MoreAvailable = moreAvailable;
            NextPageOffset = nextPageOffset;
        }

        public bool MoreAvailable { get; }

        public int? NextPageOffset { get; }

        public IEnumerator<Folder> GetEnumerator() => folders.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
