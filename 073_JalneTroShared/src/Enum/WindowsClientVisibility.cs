using System;

namespace JalneTro.Shared.Enum
{
    
    /// <summary>
    /// ConnectPickerOnly limits display to the pick dialog.
    /// </summary>
    [Serializable]
    public enum WindowsClientVisibility
    {
        /// <summary>
        /// Never show in windows client applications.
        /// </summary>
        Never = 0,

        /// <summary>
        /// Always show in windows client applications.
        /// </summary>
        Always = 1,

        /// <summary>
        /// Just show in windows client applications in pick two dialog.
        /// </summary>
        ConnectPickerOnly = 2
    }
}
