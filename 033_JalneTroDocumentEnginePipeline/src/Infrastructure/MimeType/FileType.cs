using System.Collections.Generic;

namespace JalneTro.DocumentEngine.Pipeline.Infrastructure.MimeType
{
	/// <summary>
	/// Class to decribe a single File Type supported
	/// </summary>
	public class FileType
	{
		/// <summary>
		/// FileType constructor requires initialization of all of the following properties
		/// since each FileType should be a unique.
		/// </summary>
		/// <param name="magicBytes">Magic Bytes to assist in identifying the given file type.</param>
		/// <param name="extensions">Comma separated list of file extensions</param>
		/// <param name="mimeType">The partial mime type of the given file (be more specify if possible). This would be the type that would be included as Content-Type in an HTTP header.</param>
		public FileType(byte?[] magicBytes, string extensions, string mimeType)
		{
			// The array is stored by reference, not copied.
			this.MagicBytes = magicBytes;
			// Split keeps spaces and empty entries, so "doc, docx" yields " docx". Null extensions
			// throw.
			this.Extensions = extensions.Split(',');
			this.MimeType = mimeType;
		}

		public IEnumerable<string> Extensions { get; }

		public string MimeType { get; private set; }

		public byte?[] MagicBytes { get; }
	}
}
