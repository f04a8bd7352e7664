using System.IO;
using System.Linq;

namespace JalneTro.Core.Helper
{
    public static class FileHelper
    {
        /// <summary>
        /// Every character that is invalid in a file name becomes '-', so "A/B" gives "A-B".
        /// </summary>
        public static string ReplaceInvalidFilenameChars(string fileName)
        {
            return Path.GetInvalidFileNameChars().Aggregate(fileName, (current, singleChar) => current.Replace(singleChar, '-'));
        }

        /// <summary>
        /// The path of the file in the folder, with "(n)" appended to the name until no such file
        /// exists: with "a.pdf" and "a(1).pdf" present, "a(2).pdf".
        /// </summary>
        public static string GetUniqueFileName(string path, string fileName)
        {
            var namingPattern = Path.GetFileNameWithoutExtension(fileName) + "({0})" + Path.GetExtension(fileName);
            var freeName = fileName;
            var i = 0;

            while (File.Exists(Path.Combine(path, freeName)))
            {
                i++;
                freeName = string.Format(namingPattern, i);
            }

            return Path.Combine(path, freeName);
        }
    }
}
