/*
 * Base row view model that carries only a settable title string.
 */
using JalneTro.Shared.Enum;

namespace JalneTro.Organization.ViewModels.Fields
{
    public class FieldBaseRowViewModel 
    {
        public string Title { get; set; }      
    }
}
