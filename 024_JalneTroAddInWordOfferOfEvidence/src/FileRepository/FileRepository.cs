/*
 * Tracks a set of attached files by Guid and, once created, keeps copies of them in a repository
 * folder. Before MoveTo first runs, each RepositoryFile points at its source; MoveTo sets
 * isCreated and repositoryPath and copies the files in, after which imports copy at once and
 * RepositoryFile.FileName resolves into the folder. GetSerializableTable and FromSerializableTable
 * convert the state to a RepositoryTable and back, rebuilding the folder path from a base
 * directory plus relativePath.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JalneTro.AddIn.Word.OfferOfEvidence.Business;
using JalneTro.AddIn.Shared.OfferOfEvidence.Localization;

namespace JalneTro.AddIn.Word.OfferOfEvidence.FileRepository
{
    [Serializable]
    public class FileRepository
    {
        /// <summary>
        /// files keeps insertion order for Files and serialization; guidToFileLookup maps each Guid
        /// to the same object and is updated alongside it in ImportFile, Delete and
        /// FromSerializableTable.
        /// </summary>
        private List<RepositoryFile> files = new List<RepositoryFile>();
        private Hashtable guidToFileLookup = new Hashtable();
        private NamingFunction namingFunction =
            new NamingFunction(PassThroughNamingFunction);
        private bool isCreated;
        private string repositoryPath = "";
        private string relativePath = "";


        /// <summary>
        /// Hashes the source before creating the entry, so if hashing throws nothing is registered.
        /// The callback receives the new Guid before any copy is made or the entry is added. In a
        /// created repository the file is copied at once; otherwise it stays a reference to
        /// fileName until MoveTo. Importing the same path twice yields two entries with different
        /// Guids.
        /// </summary>
        public RepositoryFile ImportFile(string fileName, Action<Guid> guidChosenCallback = null)
        {
            string fileHash = Utilities.GetFileHash(fileName);
            RepositoryFile newFile = new RepositoryFile(this);
            if (guidChosenCallback != null)
            {
                guidChosenCallback(newFile.RepositoryFileGuid);
            }
            newFile.SourceFileName = fileName;
            newFile.FileHash = fileHash;
            if (isCreated)
            {
                ImportIntoRepository(newFile);
            }
            files.Add(newFile);
            guidToFileLookup.Add(newFile.RepositoryFileGuid, newFile);
            return newFile;
        }

        /// <summary>
        /// RepositoryName must be set before File.Copy because file.FileName is built from
        /// repositoryPath and RepositoryName while isCreated is true, so callers set those first.
        /// File.Copy does not overwrite; the free name keeps the target unused.
        /// </summary>
        private void ImportIntoRepository(RepositoryFile file)
        {
            file.RepositoryName =
                GetFreeRepositoryName(file.SourceFileName, repositoryPath, file.RepositoryFileGuid);
            file.IsImported = true;

            if (!Directory.Exists(repositoryPath))
            {
                Directory.CreateDirectory(repositoryPath);
            }
            File.Copy(file.SourceFileName, file.FileName);
        }

        /// <summary>
        /// Applies the naming function, then MakeValidFilename, then inserts (n) before the
        /// extension until no file of that name exists in path. Example: report.pdf and
        /// report(1).pdf exist, so report(2).pdf is returned.
        /// </summary>
        private string GetFreeRepositoryName(string sourceFileName, string path,
            Guid fileIdentifier)
        {
            string name = Utilities.MakeValidFilename(namingFunction(
                Path.GetFileName(sourceFileName), fileIdentifier));

            string namingPattern = Path.GetFileNameWithoutExtension(name) + "({0})" + Path.GetExtension(name);
            string freeName = name;
            int i = 0;

            while (File.Exists(Path.Combine(path, freeName)))
            {
                i++;
                freeName = String.Format(namingPattern, i);
            }
            return freeName;
        }


        public bool IsCreated
        {
            get
            {
                return isCreated;
            }
        }

        public string RepositoryPath
        {
            get
            {
                return repositoryPath;
            }
        }

        public string RelativePath
        {
            get { return relativePath; }
        }

        /// <summary>
        /// Compares content hashes only, so identical content under another name counts as present.
        /// </summary>
        public bool Exists(string fileName)
        {
            string hash = Utilities.GetFileHash(fileName);
            return files.FirstOrDefault(rpFile => rpFile.FileHash == hash) != null;
        }

        public IEnumerable<RepositoryFile> Files
        {
            get
            {
                return files.AsReadOnly();
            }
        }

        /// <summary>
        /// Acts when path differs from the current folder (trailing slashes ignored, so C:\repo\
        /// equals C:\repo) or nothing is created yet. A created repository is copied file by file
        /// into path under fresh names; otherwise every file is imported from its source. The
        /// folder is then removed if empty, since Directory.Delete throws on a non-empty one.
        /// </summary>
        public void MoveTo(string path, string relativeTo)
        {
            if (path.TrimEnd(new char[] { '\\', '/' }) != repositoryPath.TrimEnd(new char[] { '\\', '/' })
                || !isCreated)
            {
                Directory.CreateDirectory(path);
                relativePath = Utilities.GetRelativePath(relativeTo, path, true);

                if (isCreated)
                {
                    foreach (RepositoryFile file in files)
                    {
                        // Captured before RepositoryName changes, because FileName derives from
                        // RepositoryName and the still-old repositoryPath.
                        string originalFileName = file.FileName;
                        file.RepositoryName =
                            GetFreeRepositoryName(file.SourceFileName, path, file.RepositoryFileGuid);
                        File.Copy(originalFileName, Path.Combine(path, file.RepositoryName));
                    }
                    repositoryPath = path;
                    isCreated = true;
                }
                else
                {
                    // Set before the loop so each file's FileName resolves into the new folder
                    // during ImportIntoRepository.
                    isCreated = true;
                    repositoryPath = path;
                    foreach (RepositoryFile file in files)
                    {
                        ImportIntoRepository(file);
                    }
                }
            }
            if (Directory.Exists(repositoryPath) &&
                Directory.GetFiles(repositoryPath).Length == 0 &&
                Directory.GetDirectories(repositoryPath).Length == 0)
            {
                Directory.Delete(repositoryPath);
            }
        }

        public void SetRelativePath(string relativePath)
        {
            if (isCreated)
            {
                throw new NotSupportedException(
                    "The relative path can be only set if the repository is NOT created");
            }
            this.relativePath = relativePath;
        }

        /// <summary>
        /// Does nothing unless the id is known, the file was imported and the repository exists. A
        /// failed disk delete is only logged; the entry is still removed.
        /// </summary>
        public void Delete(Guid fileId)
        {
            RepositoryFile file = GetFile(fileId);
            if (file != null && file.IsImported && isCreated)
            {
                try
                {
                    File.Delete(file.FileName);
                }
                catch (Exception exc)
                {
                    SingletonProvider.Logger.Info("Cannot delete \"{0}\"; {1} occured: \"{2}\"", file.FileName, exc.GetType(), exc.Message);
                }
                file.IsImported = false;
                files.Remove(file);
                guidToFileLookup.Remove(file.RepositoryFileGuid);
            }
        }

        /// <summary>
        /// Entries are written only for a created repository; an uncreated one serializes just
        /// relativePath and IsCreated false.
        /// </summary>
        public RepositoryTable GetSerializableTable(string relativeTo)
        {
            RepositoryTable table = new RepositoryTable();
            table.Entries = new List<RepositoryTableEntry>();
            table.RelativePath = relativePath;

            if (isCreated)
            {
                foreach (RepositoryFile file in files)
                {
                    table.Entries.Add(new RepositoryTableEntry
                    {
                        SourceFileName = file.SourceFileName,
                        FileHash = file.FileHash,
                        RepositoryName = file.RepositoryName,
                        RepositoryFileGuid = file.RepositoryFileGuid
                    });
                }
            }
            table.IsCreated = isCreated;

            return table;
        }

        /// <summary>
        /// Accepts a directory or a file path as the base. A null RelativePath falls back to the
        /// FileRepository resource string and a rooted one is made relative; both changes are
        /// written back into table. isCreated stays true only if the folder exists, yet entries
        /// still load, with IsImported false. Duplicate Guids keep the first entry and log an
        /// error.
        /// </summary>
        public static FileRepository FromSerializableTable(RepositoryTable table, string absolutePath)
        {
            if (Utilities.IsFileName(absolutePath))
            {
                absolutePath = Path.GetDirectoryName(absolutePath);
            }
            FileRepository repository = new FileRepository();
            repository.isCreated = table.IsCreated;
            if (table.RelativePath == null)
            {
                table.RelativePath = Resources.FileRepository;
            }
            else if (Path.IsPathRooted(table.RelativePath))
            {
                table.RelativePath = Utilities.GetRelativePath(absolutePath, table.RelativePath, true);
            }
            repository.relativePath = table.RelativePath;
            if (table.IsCreated)
            {
                repository.repositoryPath = Path.Combine(absolutePath, table.RelativePath);
                repository.isCreated = Directory.Exists(repository.repositoryPath) && table.IsCreated;
                RepositoryFile newFile;
                foreach (RepositoryTableEntry entry in table.Entries)
                {
                    newFile = new RepositoryFile(repository, entry.RepositoryFileGuid)
                        {
                            FileHash = entry.FileHash,
                            IsImported = repository.isCreated,
                            RepositoryName = entry.RepositoryName,
                            SourceFileName = entry.SourceFileName


                        };
                    if (!repository.guidToFileLookup.ContainsKey(newFile.RepositoryFileGuid))
                    {
                        repository.files.Add(newFile);
                        repository.guidToFileLookup.Add(newFile.RepositoryFileGuid, newFile);
                    }
                    else
                    {
                        SingletonProvider.Logger.Error("Filerepository error: Duplicate key " + newFile.RepositoryFileGuid);
                    }
                }
            }
            return repository;
        }

        public RepositoryFile GetFile(Guid id)
        {
            if (!guidToFileLookup.Contains(id))
            {
                return null;
            }
            return guidToFileLookup[id] as RepositoryFile;
        }

        /// <summary>
        /// No-op when the content hash is unchanged. Otherwise the entry points at the new source;
        /// in a created repository the old copy is deleted and the new file imported under a free
        /// name, unless fileName is that copy itself.
        /// </summary>
        public void UpdateFile(RepositoryFile file, string fileName)
        {
            string hash = Utilities.GetFileHash(fileName);
            if (file.FileHash != hash)
            {
                file.SourceFileName = fileName;
                file.FileHash = hash;
                if (isCreated && fileName != file.FileName)
                {
                    File.Delete(file.FileName);
                    ImportIntoRepository(file);
                }
            }
        }

        /// <summary>
        /// Receives the source file name and the entry's Guid; the result is then sanitized and
        /// deduplicated, so it need not be unique or valid.
        /// </summary>
        public NamingFunction NamingFunction
        {
            get
            {
                return namingFunction;
            }
            set
            {
                namingFunction = value;
            }
        }

        private static string PassThroughNamingFunction(string originalFileName, Guid fileIdentifier)
        {
            return originalFileName;
        }

        /// <summary>
        /// Renames in two passes so a new name cannot collide with a copy still under its old name:
        /// each existing file first moves to a temporary name, then gets a name from the current
        /// NamingFunction. With the pass-through function the temporary names are test0, test1 and
        /// so on.
        /// </summary>
        public void ValidateFileNames()
        {
            if (isCreated)
            {
                string noConflictNamePattern = GetFreeRepositoryName("test", repositoryPath, Guid.Empty) + "{0}";
                string noConflictName;
                int i = 0;
                Dictionary<RepositoryFile, string> interimName =
                    new Dictionary<RepositoryFile, string>(files.Count);

                foreach (RepositoryFile file in files)
                {
                    noConflictName = Path.Combine(repositoryPath,
                        String.Format(noConflictNamePattern, i));
                    i++;
                    interimName.Add(file, noConflictName);
                    if (File.Exists(file.FileName))
                    {
                        File.Move(file.FileName, noConflictName);
                    }
                }

                foreach (RepositoryFile file in files)
                {
                    file.RepositoryName = GetFreeRepositoryName(file.SourceFileName, repositoryPath,
                        file.RepositoryFileGuid);
                    if (File.Exists(interimName[file]))
                    {
                        File.Move(interimName[file], Path.Combine(repositoryPath, file.RepositoryName));
                    }
                }
            }
        }

        /// <summary>
        /// Deletes imported copies only when created, then empties files and marks the repository
        /// uncreated; repositoryPath and relativePath are kept.
        /// </summary>
        public void Reset()
        {
            if (isCreated)
            {
                foreach (RepositoryFile file in files)
                {
                    if (file.IsImported)
                    {
                        File.Delete(file.FileName);
                    }
                }
            }
            files.Clear();
            isCreated = false;
        }
    }
}
