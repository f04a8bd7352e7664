using System;
using System.IO;
using JalneTro.AddIn.Shared;
using NetOffice.WordApi;

namespace JalneTro.AddIn.Word.Tests
{
    /// <summary>
    /// The Word add-in as Office creates it: once per app domain, connected to the stand-in's Word.
    /// </summary>
    internal static class WordAddIn
    {
        private static readonly Lazy<JalneTroWordAddIn> Instance = new Lazy<JalneTroWordAddIn>(() =>
        {
            // A registry of this run's own, so that other test runs' installed features don't mix in.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "JalneTro.AddIn.Word.Tests-" + Guid.NewGuid().ToString("N")));
            using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\JalneTro"))
            {
                key.SetValue("Features", "Word");
            }

            var addIn = new JalneTroWordAddIn();
            Array custom = new object[] { 1 };
            addIn.OnConnection(new Application(), ext_ConnectMode.ext_cm_Startup, null, ref custom);
            return addIn;
        });

        public static JalneTroWordAddIn Connected
        {
            get
            {
                WpfPlaceholders.Register();
                return Instance.Value;
            }
        }
    }
}
