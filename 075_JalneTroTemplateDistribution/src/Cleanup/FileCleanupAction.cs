/*
 * Deletes file-system items named by an expanded Path, matching it as a directory, a file and a
 * file-name pattern. The file system is injected through IFileSystem, and the parameterless
 * constructor uses the real one. Each deletion is traced.
 */
using System;
using System.Diagnostics;
using System.IO.Abstractions;

namespace JalneTro.TemplateDistribution.Cleanup
{
    public class FileCleanupAction : CleanupAction
    {
        private readonly IFileSystem _fileSystem;

        public FileCleanupAction() : this( new FileSystem() )
        {
        }

        public FileCleanupAction(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public string Path { get; set; }

        public override void Cleanup()
        {
            // The expanded value replaces Path, so after a call the property holds the resolved
            // path rather than the variable form.
            Path = Environment.ExpandEnvironmentVariables( Path );

            if ( _fileSystem.Directory.Exists( Path ) )
            {
                Trace.TraceInformation( $"Cleanup: Delete Directory '{Path}'" );

                _fileSystem.Directory.Delete( Path, true );
            }

            if ( _fileSystem.File.Exists( Path ) )
            {
                Trace.TraceInformation( $"Cleanup: Delete File '{Path}'" );

                _fileSystem.File.Delete( Path );
            }

            // Path is split into a parent folder and a last segment. The segment is used as a
            // search pattern, so "%TEMP%\a*.dotx" deletes every matching file in the temp folder.
            // A name without wildcards matches only that exact file.
            var directoryname = _fileSystem.Path.GetDirectoryName( Path );
            var fileSearchPattern = _fileSystem.Path.GetFileName( Path );

            if ( _fileSystem.Directory.Exists( directoryname ) )
            {

                // Only files directly in the folder are matched, not those in subfolders.
                var files = _fileSystem.Directory.EnumerateFiles( directoryname, fileSearchPattern );
                foreach ( var file in files )
                {
                    Trace.TraceInformation( $"Cleanup: Delete File via pattern '{file}'" );

                    _fileSystem.File.Delete( file );
                }
            }
        }
    }
}
