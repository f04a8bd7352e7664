using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;

namespace JalneTro.Core.Interfaces
{
    /// <summary>
    /// What an add-in needs to know about an open JalneTro document: its document functions,
    /// profiles, protection, stale date, sub-templates and save locations.
    /// </summary>
    [DataContract]
    public class DocumentBasicData
    {
        [DataMember]
        public List<DocumentFunctionMetaData> AssignedTemplateDocumentFunctions { get; set; }

        [DataMember]
        public ProfileListChangeArgs ProfileList { get; set; }

        [DataMember]
        public DocumentProtectionSettings ProtectionSettings { get; set; }

        [DataMember]
        public string Context { get; set; }

        [DataMember]
        public bool DocumentStaleDateConfigured { get; set; }

        [DataMember]
        public DateTime DocumentStaleDate { get; set; }

        [DataMember]
        public string DocumentStaleInformation { get; set; }

        [DataMember]
        public Dictionary<Guid, string> AssignedSubTemplates { get; set; }

        [DataMember]
        public List<SaveConfiguration> SaveConfigurations { get; set; }
    }

    /// <summary>
    /// One save location of the generic DMS document function.
    /// </summary>
    [DataContract]
    public class SaveConfiguration
    {
        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string FileName { get; set; }

        [DataMember]
        public string FileNameElement { get; set; }

        [DataMember]
        public string Icon { get; set; }

        [DataMember]
        public string Path { get; set; }

        [DataMember]
        public string PathElement { get; set; }
    }
}
