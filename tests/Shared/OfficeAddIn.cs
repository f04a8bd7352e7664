using System;
using System.IO;
using JalneTro.AddIn.Shared;
using Microsoft.Win32;
using NetOffice.OfficeApi;

namespace JalneTro
{
    /// <summary>
    /// Office's part for the add-in tests: the installed features in a registry of this run's own (Mono keeps
    /// HKEY_LOCAL_MACHINE and AppData in files, so the machine's stay as they are), the add-in created and connected
    /// to the stand-in's application as Office does it, and a ribbon that takes the invalidations.
    /// </summary>
    internal static class OfficeAddIn
    {
        public static T Connect<T>(Func<T> create, object application, string features) where T : AddInBase
        {
            var root = Path.Combine(Path.GetTempPath(), typeof(T).Name + ".Tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(root, "registry"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(root, "config"));
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\JalneTro"))
            {
                key.SetValue("Features", features);
            }

            var addIn = create();
            Array custom = new object[] { 1 };
            addIn.OnConnection(application, ext_ConnectMode.ext_cm_Startup, addIn, ref custom);
            return addIn;
        }

        public class Ribbon : IRibbonUI
        {
            public void Invalidate() { }
            public void InvalidateControl(string controlId) { }
            public void ActivateTab(string controlId) { }
        }
    }
}
