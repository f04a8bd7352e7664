/*
 * Declares an internal contract for objects that expose a depth as a double.
 */
namespace JalneTro.AddIn.Shared.Helper
{
    internal interface IMarginObject
    {
        double GetDepth();
    }
}
