using System;
using System.IO;
using Xunit;

// The offline tables and the file cache serialize through MessagePack, which builds each type's formatter the first time
// it is asked for; under Mono two test classes doing that for the same type at once fail with a TypeLoadException.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JalneTro.Core.Tests
{
    /// <summary>
    /// Points the user's application data (settings, Outlook signatures, Office themes) at a
    /// temporary folder before the code under test first asks for it.
    /// </summary>
    internal static class TestEnvironment
    {
        private static readonly Lazy<string> s_root = new Lazy<string>(() =>
        {
            var root = Path.Combine(Path.GetTempPath(), "JalneTro.Core.Tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(root, "config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(root, "data"));
            return root;
        });

        public static string Init() => s_root.Value;
    }
}
