/*
 * Value sources for an entry; Empty marks one whose type failed to parse.
 */
namespace JalneTro.QRCodeGenerator.Data
{
    public enum QRCodeType
    {
        Empty,
        Text,
        Data,
        Dynamic
    }
}
