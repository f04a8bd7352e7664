/*
 * Stores a received package in a folder and unpacks it if it is a zip archive. Only the file-name
 * part of the given name is used, so the data lands directly in the folder. A file whose extension
 * ends in zip and whose content is a zip archive is extracted beside it, then deleted.
 */
namespace JalneTro.TemplateDistribution
{
	using System;
	using System.IO;
	using Ionic.Zip;

	public static class PackageReceiver
	{
		/// <summary>
		/// Saves package content in target folder.
		/// </summary>
		/// <param name="tempPath">Target folder.</param>
		/// <param name="fileName">File name.</param>
		/// <param name="documentData">File content.</param>
		public static void SavePackageContentIn(string tempPath, string fileName, byte[] documentData)
		{
			Directory.CreateDirectory(tempPath);

			var totalFile = Path.Combine(tempPath, Path.GetFileName(fileName));
			File.WriteAllBytes(totalFile, documentData);

			if (IsZipped(totalFile))
			{
				ExtractZip(totalFile, tempPath);
			}
		}

		private static bool IsZipped(string fileName)
		{
			var extension = Path.GetExtension(fileName);
			return extension != null && extension.ToLower().EndsWith("zip") && ZipFile.IsZipFile(fileName);
		}

		private static void ExtractZip(string fileName, string tempFolder)
		{
			using (var zip = new ZipFile(fileName))
			{
				var baseFullPath = Path.GetFullPath(tempFolder);
				// The trailing separator keeps the prefix check from accepting a sibling such as
				// C:\temp2 for the base C:\temp.
				if (!baseFullPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
				{
					baseFullPath += Path.DirectorySeparatorChar;
				}

				// Every entry is checked before anything is extracted, so one escaping entry
				// aborts the whole archive.
				foreach (var entry in zip.Entries)
				{
					var entryFullPath = Path.GetFullPath(Path.Combine(baseFullPath, entry.FileName));
					if (!entryFullPath.StartsWith(baseFullPath, StringComparison.OrdinalIgnoreCase))
					{
						throw new InvalidDataException("Zip entry '" + entry.FileName + "' would be extracted outside of '" + tempFolder + "'.");
					}
				}

				zip.ExtractAll(tempFolder);
			}

			File.Delete(fileName);
		}
	}
}
