using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Modules.Word.Basic.IntegrationTests")]
[assembly: InternalsVisibleTo("Modules.Word.Basic.Runner")]
namespace JalneTro.AddIn.Word.OfferOfEvidence.Data
{
}
