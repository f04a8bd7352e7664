namespace JalneTro.AddIn.Word.OfferOfEvidence.Data
{
    /// <summary>
    /// Flags combined into <see cref="StampInfo.FontStyle"/>. The values are those of PDFsharp's
    /// XFontStyleEx, so the stored int is passed to the PDF font as it is.
    /// </summary>
    public static class StampFontStyle
    {
        public const int Bold = 1;

        public const int Italic = 2;
    }
}
