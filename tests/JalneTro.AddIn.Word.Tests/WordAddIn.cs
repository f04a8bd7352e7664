using System;
using JalneTro.AddIn.Shared;
using NetOffice.WordApi;

namespace JalneTro.AddIn.Word.Tests
{
    /// <summary>
    /// The Word add-in as Office creates it: once per app domain, connected to the stand-in's Word.
    /// </summary>
    internal static class WordAddIn
    {
        private static readonly Lazy<JalneTroWordAddIn> Instance = new Lazy<JalneTroWordAddIn>(() => OfficeAddIn.Connect(() => new JalneTroWordAddIn(), new Application(), "Word"));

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
