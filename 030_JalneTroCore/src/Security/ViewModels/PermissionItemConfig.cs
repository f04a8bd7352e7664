namespace JalneTro.Core.Security.ViewModels
{
    /// <summary>
    /// A right the permission dialog offers: its title and how it starts for an account added in
    /// the dialog.
    /// </summary>
    public class PermissionItemConfig
    {
        public Permission Permission { get; set; }

        public string Title { get; set; }

        public bool InitChecked { get; set; }

        /// <summary>
        /// The right cannot be changed in the dialog.
        /// </summary>
        public bool InitLocked { get; set; }
    }
}
