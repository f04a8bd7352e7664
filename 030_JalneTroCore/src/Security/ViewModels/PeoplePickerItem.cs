using JalneTro.Core.JalneTroService;

namespace JalneTro.Core.Security.ViewModels
{
    /// <summary>
    /// A user or group found in the JalneTro people picker.
    /// </summary>
    public class PeoplePickerItem
    {
        public string Name { get; set; }

        public SecurityAccount Account { get; set; }
    }
}
