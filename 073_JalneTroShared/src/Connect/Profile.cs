/*
 * Holds a profile's organization identifier as a plain string.
 */
using System.Xml.Serialization;
using JalneTro.Shared.Helper;

namespace JalneTro.Shared.Connect
{
    public class Profile
    {
        
        public string OrganizationId { get; set; }
    }
}
