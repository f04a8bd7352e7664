/*
 * Holds string constants for command names that code compares against Command.Name. For example,
 * DefaultProcess equals the name that CommonCommands gives its default commands.
 */
namespace JalneTro.Shared.Connect
{
    public class KnownConnectCommands
    {
        public const string DefaultProcess = "DefaultProcess";
        public const string InvokeProcess = "InvokeProcess";
        public const string ConvertToDocument = "ConvertToDocument";
        public const string ConvertToPdf = "ConvertToPdf";
        public const string ConvertToImages = "ConvertToImages";
        public const string BindCustomXML = "BindCustomXML";
        public const string SaveAs = "SaveAs";
        public const string Print = "Print";
        public const string Merge = "Merge";
        public const string UpdateFieldsOnOpen = "UpdateFieldsOnOpen";
        public const string CreateConnectorResult = "CreateConnectorResult";
        public const string ConvertToFlatOOXml = "ConvertToFlatOOXml";
        public const string Silent = "Silent";
    }
}
