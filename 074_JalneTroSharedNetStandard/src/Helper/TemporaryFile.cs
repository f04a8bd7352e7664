using System;
using System.Diagnostics;
using System.IO;

namespace JalneTro.Shared.NetStandard.Helper
{
    /// <summary>
    /// Provides a wrapper for handling the creation and deletion of a temporary file.
    /// </summary>
    /// <seealso cref="System.IDisposable"/>
    public class TemporaryFile : IDisposable
    {
        /// <summary>
        /// Whether the temporary file has already been initialized.
        /// </summary>
        private bool _isInitialized;
        /// <summary>
        /// The file name (without path).
        /// </summary>
        private string _fileName;

        /// <summary>
        /// Gets the complete path and file name.
        /// </summary>
        /// <value>
        /// The complete path and file name.
        /// </value>
        public string PathAndFileName
        {
            get
            {
                ThrowIfNotInitialized();
                // Names are combined as given, so a rooted file name replaces the temp path.
                return Path.Combine(_path, _fileName);
            }
        }

        /// <summary>
        /// Gets the file name (without path).
        /// </summary>
        /// <value>
        /// The file name (without path).
        /// </value>
        public string FileName
        {
            get
            {
                ThrowIfNotInitialized();
                return _fileName;
            }
        }

        /// <summary>
        /// The path.
        /// </summary>
        private readonly string _path = Path.GetTempPath();

        /// <summary>
        /// Initializes a new instance of the <see cref="TemporaryFile"/> class.
        /// </summary>
        public TemporaryFile()
        {
            _isInitialized = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TemporaryFile"/> class.
        /// </summary>
        /// <param name="fileName">The file name (without path).</param>
        public TemporaryFile(string fileName)
        {
            // No check on the name; null or empty is accepted until a path is built.
            Initialize(fileName);
        }

        /// <summary>
        /// Initializes the specified temporary file based on another temporary file.
        /// </summary>
        /// <param name="temporaryFile">The temporary file to use.</param>
        public void Initialize(TemporaryFile temporaryFile)
        {
            // Both instances then point to the same file, and each deletes it on disposal.
            Initialize(temporaryFile.FileName);
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <param name="fileName">The file name to use.</param>
        private void Initialize(string fileName)
        {
            // A file name may be assigned only once per instance.
            if (_isInitialized)
            {
                throw new InvalidOperationException("TemporaryFile was tried to be initialized with '" +
                    fileName + "' while it already has been initialized with '" +
                    _fileName + "'.");
            }

            // setze initialisiert auf wahr
            _isInitialized = true;
            _fileName = fileName;
        }

        /// <summary>
        /// Determines whether the temporary file exists.
        /// </summary>
        /// <returns></returns>
        public bool Exists()
        {
            return File.Exists(PathAndFileName);
        }

        /// <summary>
        /// Deletes the temporary file.
        /// </summary>
        public void Dispose()
        {
            // An uninitialised instance has no file, so there is nothing to delete.
            if (!_isInitialized)
                return;

            try
            {
                // File.Delete does not throw for a missing file, so success is logged even when
                // nothing existed.
                File.Delete(PathAndFileName);
                Trace.WriteLine("TemporaryFile: Successfully deleted file '" + PathAndFileName + "'.");
            }
            catch (Exception ex)
            {
                // Delete failures are only traced, never rethrown, so Dispose does not fail and
                // the file may remain.
                Trace.WriteLine("TemporaryFile: Unable to delete file '" + PathAndFileName + 
                    "'. Exception of type '" + ex?.GetType()?.FullName + "' occurred (message: " +
                    ex?.Message + "). The temporary file will remain.");
            }
        }

        /// <summary>
        /// Throws an exception if tjhe temporary file has not been initialized yet.
        /// </summary>
        private void ThrowIfNotInitialized()
        {
            if (!_isInitialized)
                throw new InvalidOperationException("TemporaryFile was accessed when it was not (yet) initialized.");
        }
    }
}
