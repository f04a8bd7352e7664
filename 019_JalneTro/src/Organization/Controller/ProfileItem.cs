using System;

namespace JalneTro.Organization.Controller
{
    /// <summary>
    /// An account in the sharing dialog of a profile with the rights it has on the profile. A row
    /// that is not Changable (the owner) is shown but never stored as a share.
    /// </summary>
    public class ProfileItem : UserGroupItem
    {
        public Guid ProfileShareId { get; set; }

        public bool Changable { get; set; }

        public bool UseSharedProfileOnBehalfOf { get; set; }

        public bool UseSharedProfileAsAuthor { get; set; }

        public bool UseSharedProfileAsCoSigner { get; set; }

        public bool UseSharedProfileAsCoSignerCertified { get; set; }
    }
}
