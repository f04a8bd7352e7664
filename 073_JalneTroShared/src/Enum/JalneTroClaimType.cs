/*
 * Holds the URIs of custom claim types for user profile fields, all under one shared schema
 * prefix, so code that issues or reads these claims refers to them by constant name.
 */
namespace JalneTro.Shared.Enum
{
    /// <summary>
    /// Names of custom claim types
    /// </summary>
    public class JalneTroClaimType
    {
        /// <summary>
        /// Being const, these strings are copied into every calling assembly at compile time, so a
        /// changed value reaches callers only after they are rebuilt.
        /// </summary>
        public const string DisplayName = @"http://schema.jalnetro.com/ws/2011/01/identity/claims/displayName"; 
        public const string Phone = @"http://schema.jalnetro.com/ws/2011/01/identity/claims/phone";
        public const string OtherHomePhone = @"http://schema.jalnetro.com/ws/2011/01/identity/claims/otherHomePhone";
        public const string Initials = @"http://schema.jalnetro.com/ws/2011/01/identity/claims/initals";
        public const string PostOfficeBox = @"http://schema.jalnetro.com/ws/2011/01/identity/claims/postOfficeBox";
        public const string Fax = @"http://schema.jalnetro.com/ws/2011/01/identity/claims/fax";
        public const string OtherFax = @"http://schema.jalnetro.com/ws/2011/01/identity/claims/otherfax";
        /// <summary>
        /// The URI's last segment is organizationTitle rather than the constant's name; matching
        /// uses the full string.
        /// </summary>
        public const string OrgTitle = @"http://schema.jalnetro.com/ws/2011/01/identity/claims/organizationTitle";
        public const string Department = @"http://schema.jalnetro.com/ws/2011/01/identity/claims/department";
        public const string Company = @"http://schema.jalnetro.com/ws/2011/01/identity/claims/company";
        public const string Manager = @"http://schema.jalnetro.com/ws/2011/01/identity/claims/manager";
        public const string Description = @"http://schema.jalnetro.com/ws/2011/01/identity/claims/description";
        /// <summary>
        /// Ends in physicalDeliveryOfficeName, not office.
        /// </summary>
        public const string Office = @"http://schema.jalnetro.com/ws/2011/01/identity/claims/physicalDeliveryOfficeName";
        public const string UserImage = @"http://schema.jalnetro.com/ws/2011/01/identity/claims/userImage";
    }
}
