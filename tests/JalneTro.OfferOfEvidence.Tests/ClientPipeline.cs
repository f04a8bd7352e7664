namespace JalneTro
{
    internal static partial class ClientPipeline
    {
        private static System.Reflection.Assembly ModuleAssembly => typeof(global::JalneTro.OfferOfEvidence.OfferOfEvidenceModule).Assembly;
    }
}
