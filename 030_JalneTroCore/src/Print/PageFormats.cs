namespace JalneTro.Core.Print
{

    /// <summary>
    /// https://msdn.microsoft.com/en-us/library/windows/desktop/dd183552
    /// 
    /// [DC_PAPERS] an array of WORDs that indicate the paper sizes that the device supports.
    /// A printer driver can also support custom paper sizes by using the DMPAPER_USER value in the array of specifier values returned for DC_PAPERS .
    /// 
    /// </summary>
    public enum PageFormats : int
    {
        /// <summary>
        /// Zero is no DMPAPER code. In DEVMODE, a dmPaperSize of zero means the size comes from
        /// dmPaperLength and dmPaperWidth. The values mirror the Win32 codes, so members match by
        /// number, not declaration order; EnvelopeC5 is 0x1C but is declared after EnvelopeC4 at
        /// 0x1E.
        /// </summary>
        Undefined = 0x00,

        /// <summary>
        /// Letter, 8 1/2 x 11 in
        /// </summary>
        Letter = 0x1,
        /// <summary>
        /// Letter Small, 8 1/2 x 11 in
        /// </summary>
        LetterSmall = 0x2,

        /// <summary>
        /// Tabloid, 11 x 17 in
        /// </summary>
        Tabloid = 0x03,
        /// <summary>
        /// Ledger, 17 x 11 in
        /// </summary>
        Ledger = 0x04,
        /// <summary>
        /// Legal, 8 1/2 x 14 in
        /// </summary>
        Legal = 0x05,
        /// <summary>
        /// Statement, 5 1/2 x 8 1/2 in
        /// </summary>
        Statement = 0x06,
        /// <summary>
        /// Executive, 7 1/4 x 10 1/2 in
        /// </summary>
        Executive = 0x07,

        /// <summary>
        /// A3, 297 x 420 mm
        /// </summary>
        A3 = 0x08,
        /// <summary>
        /// A4, 210 x 297 mm
        /// </summary>
        A4 = 0x09,
        /// <summary>
        /// A4 Small, 210 x 297 mm
        /// </summary>
        A4Small = 0x0A,
        /// <summary>
        /// A5, 148 x 210 mm
        /// </summary>
        A5 = 0x0B,

        /// <summary>
        /// B4 (JIS), 250 x 354
        /// </summary>
        B4 = 0x0C,
        /// <summary>
        /// B5 (JIS), 182 x 257 mm
        /// </summary>
        B5 = 0x0D,
        /// <summary>
        /// Folio, 8 1/2 x 13 in
        /// </summary>
        Folio = 0x0E,
        /// <summary>
        /// Quarto, 215 x 275 mm
        /// </summary>
        Quarto = 0x0F,

        /// <summary>
        /// Paper 10 x 14 in
        /// </summary>
        Paper10x14 = 0x10,
        /// <summary>
        /// Paper 11 x 17 in
        /// </summary>
        Paper11x17 = 0x11,
        /// <summary>
        /// Note, 8 1/2 x 11 in
        /// </summary>
        Note = 0x12,

        /// <summary>
        /// Envelope #9, 3 7/8 x 8 7/8
        /// </summary>
        Envelope9 = 0x13,
        /// <summary>
        /// Envelope #10, 4 1/8 x 9 1/2
        /// </summary>
        Envelope10 = 0x14,
        /// <summary>
        /// Envelope #11, 4 1/2 x 10 3/8
        /// </summary>
        Envelope11 = 0x15,
        /// <summary>
        /// Envelope #12, 4 3/4 x 11
        /// </summary>
        Envelope12 = 0x16,
        /// <summary>
        /// Envelope #14, 5 x 11 1/2
        /// </summary>
        Envelope14 = 0x17,

        /// <summary>
        /// C size sheet
        /// </summary>
        CSheet = 0x18,
        /// <summary>
        /// D size sheet
        /// </summary>
        DSheet = 0x19,
        /// <summary>
        /// E size sheet
        /// </summary>
        ESheet = 0x1A,
        
        /// <summary>
        /// Envelope DL 110 x 220 mm
        /// </summary>
        EnvelopeDL = 0x1B,
        /// <summary>
        /// Envelope C3 324 x 458 mm
        /// </summary>
        EnvelopeC3 = 0x1D,
        /// <summary>
        /// Envelope C4 229 x 324 mm
        /// </summary>
        EnvelopeC4 = 0x1E,
        /// <summary>
        /// Envelope C5 162 x 229 mm
        /// </summary>
        EnvelopeC5 = 0x1C,
        /// <summary>
        /// Envelope C6 114 x 162 mm
        /// </summary>
        EnvelopeC6 = 0x1F,
        /// <summary>
        /// Envelope C65 114 x 229 mm
        /// </summary>
        EnvelopeC65 = 0x20,
        /// <summary>
        /// Envelope B4 250 x 353 mm
        /// </summary>
        EnvelopeB4 = 0x21,
        /// <summary>
        /// Envelope B5 176 x 250 mm
        /// </summary>
        EnvelopeB5 = 0x22,
        /// <summary>
        /// Envelope B6 176 x 125 mm
        /// </summary>
        EnvelopeB6 = 0x23,
        /// <summary>
        /// Envelope 110 x 230 mm
        /// </summary>
        EnvelopeItaly = 0x24,
        /// <summary>
        /// Envelope Monarch 3.875 x 7.5 in
        /// </summary>
        EnvelopeMonarch = 0x25,
        /// <summary>
        /// Envelope 3 5/8 x 6 1/2 in
        /// </summary>
        EnvelopePersonal = 0x26,
        /// <summary>
        /// 14 7/8 x 11 in
        /// </summary>
        FanfoldUS = 0x27,
        /// <summary>
        /// 12 x 11 in
        /// </summary>
        FanfoldStdGerman = 0x28,
        /// <summary>
        /// 8 1/2 x 13 in
        /// </summary>
        FanfoldLegalGerman = 0x29,

        /// <summary>
        /// 0x46 is 70, the DMPAPER_A6 code for 105 x 148 mm. Codes 0x2A to 0x45 (42 to 69) have no
        /// member here, so a driver value in that range casts to an unnamed enum value.
        /// </summary>
        A6 = 0x46,
        /// <summary>
        /// 0x100 is 256, the DMPAPER_USER code a driver lists under DC_PAPERS for custom sizes. The
        /// width and length then come from dmPaperWidth and dmPaperLength, in tenths of a
        /// millimetre.
        /// </summary>
        Custom = 0x100
    }
}
