// Stand-in for the Windows Script Host object model (IWshRuntimeLibrary), which no registry serves: WshShell.CreateShortcut.
// As in the COM library, CreateShortcut hands back an object; it implements IWshShortcut, which is type-equivalent (same
// COM Guid and name) to the IWshShortcut that callers embed, so they can cast to their own copy.
using System.IO;
using System.Runtime.InteropServices;

[assembly: ImportedFromTypeLib("IWshRuntimeLibrary")]
[assembly: Guid("F935DC20-1CF0-11D0-ADB9-00C04FD58A0B")]

namespace IWshRuntimeLibrary
{
    [ComImport]
    [Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B")]
    public interface IWshShortcut
    {
        string FullName { get; }

        string Description { get; set; }

        string IconLocation { get; set; }

        string TargetPath { get; set; }

        void Save();
    }

    public class WshShell
    {
        public object CreateShortcut(string PathLink) => new Shortcut { FullName = PathLink };

        /// <summary>
        /// A shortcut that keeps what is set and on Save writes its target, description and icon to its file.
        /// </summary>
        private class Shortcut : IWshShortcut
        {
            public string FullName { get; set; }

            public string Description { get; set; }

            public string IconLocation { get; set; }

            public string TargetPath { get; set; }

            public void Save() => File.WriteAllLines(FullName, new[] { TargetPath, Description, IconLocation });
        }
    }
}
