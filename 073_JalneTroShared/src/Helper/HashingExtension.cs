using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace JalneTro.Shared.Helper
{
    /// <summary>
    /// SHA-256 hashes as upper-case hex text, used to tell whether two outputs are the same.
    /// </summary>
    public static class HashingExtension
    {
        /// <summary>
        /// Hashes the stream from its current position to its end.
        /// </summary>
        public static string HashStream(this Stream stream)
        {
            using (var sha = SHA256.Create())
            {
                return BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", string.Empty);
            }
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of the text.
        /// </summary>
        public static string HashString(string text)
        {
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(text)))
            {
                return stream.HashStream();
            }
        }
    }
}
