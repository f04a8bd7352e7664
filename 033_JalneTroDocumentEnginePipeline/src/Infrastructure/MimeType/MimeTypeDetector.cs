using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace JalneTro.DocumentEngine.Pipeline.Infrastructure.MimeType
{
    /// <summary>
    /// Determines the mime type for a document by inspecting its magic bytes.
    /// </summary>
    public static class MimeTypeDetector
    {
        /// <summary>
        /// Detects the content type by inspecting the magic bytes of the given data.
        /// </summary>
        /// <param name="content">The content.</param>
        public static FileType Detect(IEnumerable<byte> content)
        {
            // Several known types can match the same prefix; ordering by signature length picks
            // the most specific one. Returns null when nothing matches.
            return
                KnownMimeTypes.KnownFileTypes
                    .Where(f => StartsWithMagicBytes(content, f.MagicBytes))
                    .OrderByDescending(f => f.MagicBytes.Length)
                    .FirstOrDefault();
        }

        /// <summary>
        /// Detects the content type by inspecting the magic bytes of the given stream.
        /// </summary>
        /// <param name="content">The content.</param>
        public static FileType Detect(Stream content)
        {
            // The stream is read from the start regardless of its position, so the caller's
            // position is saved and restored.
            var currentPosition = content.Position;
            try
            {
                // The enumeration is consumed inside the try, so the restore in finally runs only
                // after all reads finish.
                return Detect(content.StreamAsEnumerable());
            }
            finally
            {
                content.Seek(currentPosition, SeekOrigin.Begin);
            }
        }

        /// <summary>
        /// Returns a lazily evaluated enumeration of the bytes of a stream.
        /// The stream has to be set to the correct starting position before use and must not be used until the enumeration is processed.
        /// </summary>
        /// <param name="byteStream">The stream.</param>
        /// <param name="position">The position to seek to.</param>
        private static IEnumerable<byte> StreamAsEnumerable(this Stream byteStream, long position = 0)
        {
            // Requires a seekable stream. Bytes are pulled one at a time, so a check only reads as
            // far as its signature needs.
            byteStream.Seek(position, SeekOrigin.Begin);
            var current = byteStream.ReadByte();
            while (current >= 0)
            {
                yield return (byte)current;
                current = byteStream.ReadByte();
            }
        }

        /// <summary>
        /// Checks if a given sequence starts with the given magic bytes.
        /// </summary>
        /// <param name="sequence">The sequence to check.</param>
        /// <param name="magicBytes">The magic bytes to check.</param>
        /// <returns>A value indicating whether the sequence starts with the magic bytes or not.</returns>
        private static bool StartsWithMagicBytes(IEnumerable<byte> sequence, IEnumerable<byte?> magicBytes)
        {
            // Each check calls GetEnumerator again, which reruns the seek to position zero, so
            // every known type is compared from the first byte.
            var magicEnumerator = magicBytes.GetEnumerator();
            var sequenceEnumerator = sequence.GetEnumerator();

            while (magicEnumerator.MoveNext())
            {
                // If the sequence enumerator ends before the magic enumeration,
                // it can't match because it does not have enough elements.
                if (!sequenceEnumerator.MoveNext())
                {
                    return false;
                }

                // When the magic enumerator has a wildcard value, it does match any byte,
                // so then try the next magic enumerator value against the next sequence value.
                if (magicEnumerator.Current != null &&
                    !((int?)magicEnumerator.Current == (int)sequenceEnumerator.Current))
                {
                    // Any non-null signature byte that differs from the content byte rejects the
                    // type.
                    return false;
                }
            }

            // Content longer than the signature still matches; only the prefix counts.
            return true;
        }
    }
}
