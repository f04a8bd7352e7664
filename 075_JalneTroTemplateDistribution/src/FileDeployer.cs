/*
 * Places template files at configured targets. Deploy walks each entry and expands any %VAR% in
 * its target. It then either writes the entry's third field as the text of a new file, when the
 * content field is null, or copies from a path under the source root. Copying treats paths without
 * an extension as folders, so a source can name one file, a whole folder or a wildcard pattern,
 * and a folder target receives files under their own names. File and directory calls go through
 * the injected IFileSystem. Copy failures are traced and skipped, while failures in text-file
 * creation reach the caller.
 */
namespace JalneTro.TemplateDistribution
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;
	using System.IO.Abstractions;
	using JalneTro.Shared.Helper;

	public class FileDeployer
	{
		private readonly IFileSystem _fileSystem;

		public FileDeployer()
			: this(new FileSystem())
		{
		}

		public FileDeployer(IFileSystem fileSystem)
		{
			this._fileSystem = fileSystem;
		}

		public void Deploy(
			string sourceRootPath,
			List<(string ContentInConfig, string ConfigTarget, string RegistryKey)> files)
		{
			// An empty root ends the whole call, including entries that would only write text and
			// never read the root.
			if (string.IsNullOrEmpty(sourceRootPath))
			{
				return;
			}

			foreach (var (contentInConfig, configTarget, registryKey) in files)
			{
				if (string.IsNullOrWhiteSpace(configTarget))
				{
					continue;
				}

				var targetPath = CheckAndExpandEnvironmentVariables(configTarget);

				// A null content field selects text creation. An empty or whitespace content field
				// with a non-blank key field does nothing, since neither branch matches.
				if (contentInConfig == null && !string.IsNullOrWhiteSpace(registryKey))
				{
					this.CreateFile(registryKey, targetPath);
				}
				else if (!string.IsNullOrWhiteSpace(contentInConfig))
				{
					this.CopyFileOrFiles(Path.Combine(sourceRootPath, contentInConfig), targetPath);
				}
			}
		}

		/// <summary>
		/// Appends a separator to a path without an extension so later calls see it as a folder.
		/// For example, C:\T\Word becomes C:\T\Word\ and GetFileName then returns empty, while
		/// C:\T\a.dotx is kept as it is.
		/// </summary>
		private string MakeSurePathIsDirectoryOrFile(string path)
		{
			if (path.EndsWith("\\"))
			{
				return path;
			}

			if (string.IsNullOrWhiteSpace(Path.GetExtension(path)))
			{
				path += Path.DirectorySeparatorChar;
			}

			return path;
		}

		private void CreateFile(string content, string configTarget)
		{
			if (string.IsNullOrWhiteSpace(this._fileSystem.Path.GetFileName(configTarget)))
			{
				Trace.TraceWarning("Can't deploy file because target is missing a valid filename '" + configTarget + "'.");
				return;
			}

			// Strips leading and trailing line breaks, then any other edge whitespace, before
			// writing; WriteAllText replaces an existing file.
			content = content.TrimStart('\r', '\n');
			content = content.TrimEnd('\r', '\n');
			content = content.Trim();

			var targetPath = this._fileSystem.Path.GetDirectoryName(configTarget);

			if (!this._fileSystem.Directory.Exists(targetPath))
			{
				this._fileSystem.Directory.CreateDirectory(targetPath);
			}

			this._fileSystem.File.WriteAllText(configTarget, content);
		}

		private void CopyFileOrFiles(string configSourceWithRoot, string configTarget)
		{
			try
			{
				configSourceWithRoot = this.MakeSurePathIsDirectoryOrFile(configSourceWithRoot);
				configTarget = this.MakeSurePathIsDirectoryOrFile(configTarget);

				var configTargetRootDir = Path.GetDirectoryName(configTarget);
				var configTargetName = Path.GetFileName(configTarget);

				if (!this._fileSystem.Directory.Exists(configTargetRootDir))
				{
					this._fileSystem.Directory.CreateDirectory(configTargetRootDir);
				}

				// For a folder target, the copy keeps the source's file name. For example,
				// root\Normal.dotm copied to a Templates folder lands at Templates\Normal.dotm.
				if (this.IsSingleFile(configSourceWithRoot))
				{
					if (string.IsNullOrWhiteSpace(configTargetName))
					{
						var sourceFileName = Path.GetFileName(configSourceWithRoot);
						configTarget = Path.Combine(configTarget, sourceFileName);
					}

					this.CopyFile(configSourceWithRoot, configTarget);
				}
				else
				{
					var sourceDirectory = Path.GetDirectoryName(configSourceWithRoot);
					var sourceFileName = Path.GetFileName(configSourceWithRoot);
					// A folder source, marked by its trailing separator, copies every file it
					// directly holds; a pattern such as *.dotx filters them.
					if (string.IsNullOrWhiteSpace(sourceFileName))
					{
						sourceFileName = "*.*";
					}

					var filesToCopy = this._fileSystem.Directory.GetFiles(sourceDirectory, sourceFileName);

					foreach (var file in filesToCopy)
					{
						var fileTargetPath = configTarget;
						// If the target names a file, every match is copied to that one path.
						if (string.IsNullOrWhiteSpace(Path.GetFileName(configTarget)))
						{
							fileTargetPath = Path.Combine(configTargetRootDir, Path.GetFileName(file));
						}

						this.CopyFile(file, fileTargetPath);
					}
				}
			}
			catch (Exception ex)
			{
				Trace.TraceError("TemplateDistribution FileDeployer failed on Source '{0}' and Target '{1}' with Exception: {2}", configSourceWithRoot, configTarget, ex.ToMessageStack());
			}
		}

		/// <summary>
		/// Expansion runs only when a % is present, and unknown variable names stay as written.
		/// </summary>
		private static string CheckAndExpandEnvironmentVariables(string configTarget)
		{
			if (configTarget.Contains("%"))
			{
				configTarget = Environment.ExpandEnvironmentVariables(configTarget);
			}

			return configTarget;
		}

		private void CopyFile(string source, string target)
		{
			this._fileSystem.File.Copy(source, target, true);
			Trace.TraceInformation("TemplateDistribution: File Copy from '{0}' to '{1}' succeeded.", source, target);
		}

		/// <summary>
		/// A path counts as one file unless it has no name part or contains an asterisk.
		/// </summary>
		private bool IsSingleFile(string completeSourcePath)
		{
			var fileName = Path.GetFileName(Path.GetFileName(completeSourcePath));
			if (string.IsNullOrWhiteSpace(fileName))
			{
				return false;
			}

			if (fileName.Contains("*"))
			{
				return false;
			}

			return true;
		}
	}
}
