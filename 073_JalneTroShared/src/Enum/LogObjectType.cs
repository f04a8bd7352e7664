/*
 * Kind of object a log entry refers to, with Unknown 0 as the default for an unset value.
 */
namespace JalneTro.Shared.Enum
{
    
    public enum LogObjectType
    {
        Unknown = 0,
        Template = 1,
        TemplateGroup = 2,
        Profile = 3,
        OrganisationUnit = 4,
        Snippet = 5,
        Tag = 6,
        /// <summary>
        /// For DocFuncModules
        /// </summary>
        DocFunc = 7,
    }
}
