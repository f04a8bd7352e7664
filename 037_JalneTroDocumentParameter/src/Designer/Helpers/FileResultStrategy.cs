namespace JalneTro.DocumentParameter.Designer.Helpers
{
    /// <summary>
    /// What a file picker makes of the picked file.
    /// </summary>
    public abstract class FileResultStrategy
    {
        /// <summary>
        /// Whether the picker shows the result itself rather than the file name.
        /// </summary>
        public abstract bool DisplayContent { get; }

        public abstract string ReadFile(string fileName);
    }
}
