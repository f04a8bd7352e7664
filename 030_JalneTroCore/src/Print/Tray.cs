/*
 * Paper tray reported by a printer driver: bin id, name, margins.
 */
namespace JalneTro.Core.Print
{
    public class Tray
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public int TopMargin { get; set; }

        public int LeftMargin { get; set; }
    }
}
