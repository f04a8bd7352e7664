using System.ComponentModel;

namespace JalneTro.Core.Settings.AddInStates
{
    /// <summary>
    /// Whether the user wants the PowerPoint add-in loaded; the add-in and AddInHelper read it.
    /// </summary>
    public class PowerPointAddInState
    {
        [DefaultValue(true)]
        public bool Enabled { get; set; }
    }
}
