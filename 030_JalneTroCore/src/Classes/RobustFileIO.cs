using System.IO;
using System.Threading;

namespace JalneTro.Core.Classes
{
    /// <summary>
    /// File operations that try again for a short while when another process (a virus scanner,
    /// Outlook) holds the file.
    /// </summary>
    public static class RobustFileIO
    {
        private const int Attempts = 5;
        private const int DelayMilliseconds = 200;

        /// <summary>
        /// Moves the file; with <paramref name="overwrite"/> an existing target is replaced. The
        /// last failure is thrown.
        /// </summary>
        public static void MoveFile(string source, string destination, bool overwrite)
        {
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    if (overwrite && File.Exists(destination))
                    {
                        File.SetAttributes(destination, FileAttributes.Normal);
                        File.Delete(destination);
                    }
                    File.Move(source, destination);
                    return;
                }
                catch (IOException) when (attempt < Attempts)
                {
                    Thread.Sleep(DelayMilliseconds);
                }
            }
        }
    }
}
