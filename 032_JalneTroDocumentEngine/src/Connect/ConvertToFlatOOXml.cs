/*
 * For Word senders, replaces the current binary document with its Flat OPC form: the package is
 * converted to a single XML document, serialized without indentation and encoded as UTF-8. The
 * mime type is then set to XML and the extension to ".xml". For other senders the data is left
 * unchanged, and the command returns OK in every case.
 */
namespace JalneTro.DocumentEngine.Connect
{
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Xml.Linq;

    using DocumentFormat.OpenXml.Packaging;

    using JetBrains.Annotations;

    using JalneTro.DocumentEngine.Helpers;
    using JalneTro.DocumentEngine.Pipeline.Infrastructure.MimeType;
    using JalneTro.Shared.Connect;
    using JalneTro.Shared.Document;
    using JalneTro.Shared.NetStandard.Infrastructure;

    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    public class ConvertToFlatOOXml : IConnectCommand
    {
        public string Name => "ConvertToFlatOOXml";

        public IList<SettingValue> Parameters { get; set; }

        public ExecutionResult Execute(ConnectCommandContext context)
        {
            // for now only support conversion of Microsoft Word documents
            if (context.Sender == SenderType.Word)
            {
                var current = context.Data.GetCurrentTemplateData<byte[]>();
                using (Stream documentStream = new MemoryStream(current))
                using (var package = WordprocessingDocument.Open(documentStream, false))
                {
                    // DisableFormatting writes the XML without indentation or line breaks between
                    // elements.
                    current = Encoding.UTF8.GetBytes(package.Package.OpcToFlatOpc().ToString(SaveOptions.DisableFormatting));
                    context.Data.SetCurrentTemplateData(current, KnownMimeTypes.XML.MimeType);
                    context.DocumentExtension = ".xml";
                }
            }

            return ExecutionResult.OK();
        }
    }
}
