using System;
using System.Collections.Generic;
using System.Linq;

namespace JalneTro.DocumentEngine.Pipeline.Infrastructure.MimeType
{
	/// <summary>
	/// The file types known to the <see cref="MimeTypeDetector"/>. Each type is one instance, so
	/// a detected type can be compared by reference with the fields below.
	/// </summary>
	public static class KnownMimeTypes
	{
		public static readonly FileType PNG = new FileType(new byte?[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, "png", "image/png");
		public static readonly FileType JPEG = new FileType(new byte?[] { 0xFF, 0xD8, 0xFF }, "jpg,jpeg", "image/jpeg");
		public static readonly FileType PDF = new FileType(new byte?[] { 0x25, 0x50, 0x44, 0x46 }, "pdf", "application/pdf");
		public static readonly FileType XML = new FileType(new byte?[] { 0x3C, 0x3F, 0x78, 0x6D, 0x6C }, "xml", "application/xml");
		// Office Open XML files (docx, xlsx, pptx) are zip packages and are detected as ZIP.
		public static readonly FileType ZIP = new FileType(new byte?[] { 0x50, 0x4B, 0x03, 0x04 }, "zip", "application/zip");

		public static IEnumerable<FileType> KnownFileTypes { get; } = new[] { PNG, JPEG, PDF, XML, ZIP };

		/// <summary>
		/// Returns the known types with the given mime type, compared case-insensitively.
		/// </summary>
		public static IEnumerable<FileType> GetMimeType(string mimeType)
		{
			return KnownFileTypes.Where(f => string.Equals(f.MimeType, mimeType, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// Returns the known types with the given file extension; a leading dot (as given by
		/// Path.GetExtension) is ignored and case does not matter.
		/// </summary>
		public static IEnumerable<FileType> FromExtension(string extension)
		{
			var ext = extension?.TrimStart('.');
			return KnownFileTypes.Where(f => f.Extensions.Contains(ext, StringComparer.OrdinalIgnoreCase));
		}
	}
}
