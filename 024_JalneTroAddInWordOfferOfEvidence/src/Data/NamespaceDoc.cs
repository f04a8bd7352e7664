using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Modules.Word.Basic.IntegrationTests")]
[assembly: InternalsVisibleTo("Modules.Word.Basic.Runner")]
[assembly: InternalsVisibleTo("JalneTro.AddIn.Word.OfferOfEvidence.Tests")]
namespace JalneTro.AddIn.Word.OfferOfEvidence.Data
{
}
