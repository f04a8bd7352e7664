using System;
using System.IO;

namespace JalneTro.Core.Classes
{
    /// <summary>
    /// Where Outlook keeps signatures and the names of the mail properties the signature handling
    /// writes.
    /// </summary>
    public static class OutlookSignatureConstants
    {
        /// <summary>
        /// Outlook's signature folder of the current user, %APPDATA%\Microsoft\Signatures.
        /// </summary>
        public static string OutlookSignaturePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Microsoft", "Signatures");

        /// <summary>
        /// MAPI property namespace of the internet headers; a header name is appended.
        /// </summary>
        public const string PsInternetHeaders = "http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/";

        /// <summary>
        /// Header that carries the signature language to the Outlook add-in once.
        /// </summary>
        public const string SignatureTempLcid = "X-JalneTro-SignatureTempLcid";

        /// <summary>
        /// Header that carries the signature profile to the Outlook add-in once.
        /// </summary>
        public const string SignatureTempProfileId = "X-JalneTro-SignatureTempProfileId";
    }

    /// <summary>
    /// The default signatures of one mail account; Guid.Empty where none is set.
    /// </summary>
    public class OutlookSignatureCalculatedDefaultSignatures
    {
        public string Account { get; set; }

        public Guid NewMailSignatureId { get; set; }

        public Guid ReplyMailSignatureId { get; set; }
    }
}
