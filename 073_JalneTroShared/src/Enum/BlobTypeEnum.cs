/*
 * Kinds of stored binary content, numbered from 0 in declaration order.
 */
namespace JalneTro.Shared.Enum
{


    public enum BlobTypeEnum
    {
        Image = 0,
        Document = 1,
        MailSignature = 2,
        Preview = 3,
        Certificate = 4,
        NuGet = 5,
        Zip = 6
    }
}
