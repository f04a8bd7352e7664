/*
 * Role names, each carrying its string form in a StringValue attribute. The values run Developer
 * 0, SysAdmin 1, OrganisationAdmin 2 and UserAdmin 3, then jump to TemplateAdmin 5. That makes
 * CampaignAdmin 6, SnippetAdmin 7 and User 8, and leaves 4 unused.
 */
using JalneTro;

namespace JalneTro.Shared.Enum
{
    
    /// <summary>
    /// Possible Roles
    /// </summary>
    public enum RoleEnum
    {
        [StringValue("Developer")]
        Developer = 0,
        [StringValue("SysAdmin")]
        SysAdmin,
        [StringValue("OrganisationAdmin")]
        OrganisationAdmin,
        [StringValue("UserAdmin")]
        UserAdmin,
        [StringValue("TemplateAdmin")]
        TemplateAdmin = 5,
        [StringValue("CampaignAdmin")]
        CampaignAdmin,
        [StringValue("SnippetAdmin")]
        SnippetAdmin,
        [StringValue("User")]
        User
    }
}
