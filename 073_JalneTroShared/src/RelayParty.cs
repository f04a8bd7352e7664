/*
 * Holds the version 1 namespace URI as a const, so other assemblies embed the value when they are
 * built.
 */
namespace JalneTro.Shared
{
    public static class RelayParty
    {
        public const string NamespaceV1 = "http://www.docsuite.example/rp/v1";
    }
}
