/*
 * Base points for relative dates, resolved by Date.CalculateDate.
 */
namespace JalneTro.Server.CoreDocumentFunctions.Forms.Configuration.Fields
{
    public enum RelativeDateOption
    {
        Today = 0,
        FirstDayOfMonth = 1,
        FirstDayOfYear = 2,
    }
}
