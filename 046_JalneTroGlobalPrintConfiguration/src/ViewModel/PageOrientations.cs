/*
 * Undefined (0) is listed as the empty choice.
 */
namespace JalneTro.GlobalPrintConfigurationProvider.ViewModel
{
    public enum PageOrientations
    {
        Undefined = 0,

        Portrait = 1,

        Landscape = 2
    }
}
