using System;
using System.IO;
using System.Reflection;

namespace JalneTro.Shared.Helper
{
    public static class ApplicationInformation
    {
        /// <summary>
        /// The version of the program that runs (the entry assembly), or of this assembly where there
        /// is none, as under a test runner.
        /// </summary>
        public static Version ExecutingAssemblyVersion => (Assembly.GetEntryAssembly() ?? typeof(ApplicationInformation).Assembly).GetName().Version;

        /// <summary>
        /// When the program's assembly was written.
        /// </summary>
        public static DateTime CompileDate => File.GetLastWriteTime((Assembly.GetEntryAssembly() ?? typeof(ApplicationInformation).Assembly).Location);
    }
}
