using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace JalneTro.Core.Interfaces
{
    /// <summary>
    /// The profiles a document may use, sent from the client to the Office add-ins.
    /// </summary>
    [DataContract]
    public class ProfileListChangeArgs
    {
        [DataMember]
        public List<ProfileItem> Profiles { get; set; }

        [DataMember]
        public Guid CurrentProfileId { get; set; }

        [DataMember]
        public Guid CurrentEmailProfileId { get; set; }

        [DataContract]
        public class ProfileItem
        {
            [DataMember]
            public Guid Id { get; set; }

            [DataMember]
            public string Name { get; set; }

            [DataMember]
            public Guid? OrganizationUnitId { get; set; }

            [DataMember]
            public bool IsForeignProfile { get; set; }

            [DataMember]
            public bool CanUseAsAuthor { get; set; }

            [DataMember]
            public string UserName { get; set; }

            [DataMember]
            public string OrganisationUnitName { get; set; }

            /// <summary>
            /// Whose profile it is and its organisation unit, as the profile menu shows them.
            /// </summary>
            public string Tooltip => string.Join(", ", new[] { UserName, OrganisationUnitName }.Where(x => !string.IsNullOrEmpty(x)));
        }
    }
}
