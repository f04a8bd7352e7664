/*
 * Holds a profile id and an organization id, and maps a null id to Guid.Empty.
 */
using System;

namespace JalneTro.Shared.DocumentFunction
{
    public class Profile
    {
        /// <summary>
        /// Both ids stay at their default value, Guid.Empty.
        /// </summary>
        public Profile()
        {
        }

        /// <summary>
        /// Chains with Guid.Empty as the organization, so the organization id always ends up empty.
        /// </summary>
        public Profile(Guid? profileId) : this(profileId, Guid.Empty)
        {
            
        }

        public Profile(Guid? profileId, Guid? organizationId)
        {
            if (profileId.HasValue)
            {
                this.ProfileId = profileId.Value;
            }
            else
            {
                this.ProfileId = Guid.Empty;
            }

            if (organizationId.HasValue)
            {
                this.OrganizationId = organizationId.Value;
            }
            else
            {
                this.OrganizationId = Guid.Empty;
            }
        }
        
        public Guid ProfileId { get; set; }

        public Guid OrganizationId { get; set; }
    }
}
