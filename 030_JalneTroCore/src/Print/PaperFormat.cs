namespace JalneTro.Core.Print
{
    /// <summary>
    /// A paper the printer driver supports: its DMPAPER id (see PageFormats) and the driver's name.
    /// </summary>
    public class PaperFormat
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
