/*
 * Names three migration failure details: NoStepAvailable, VersionToNew, UnexpectedError.
 */
namespace JalneTro.AddIn.Word.OfferOfEvidence.Data.Migration
{
    public enum MigrationExcetptionDetail
    {
        NoStepAvailable,
        VersionToNew,
        UnexpectedError
    }
}
