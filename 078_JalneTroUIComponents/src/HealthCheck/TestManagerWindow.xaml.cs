/*
 * Window for the health-check test manager. It applies the active skin's accent colour and
 * publishes itself through OpenInstance while open, then clears that reference when it closes.
 */
using System;
using JalneTro.Core.Settings;

namespace JalneTro.UI.Components.HealthCheck
{
    public partial class TestManagerWindow
    {
        public TestManagerWindow()
        {
            InitializeComponent();
            Resources["AccentColor"] = SkinColorDefintions.GetColorForActiveSkin();
            OpenInstance = this;
        }

        protected override void OnClosed(EventArgs e)
        {
            OpenInstance = null;
            base.OnClosed(e);
        }

        public static TestManagerWindow OpenInstance { get; private set; }
    }
}
