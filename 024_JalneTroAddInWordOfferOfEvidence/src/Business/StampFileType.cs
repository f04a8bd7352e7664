/*
 * Enumerates stamp file kinds: None, Pdf, Image, Word and Excel.
 */
namespace JalneTro.AddIn.Word.OfferOfEvidence.Business
{
    public enum StampFileType
    {
        None,
        Pdf,
        Image,
        Word,
        Excel
    }
}
