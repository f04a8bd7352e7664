/*
 * Marker result type telling web API calls to skip reading the body.
 */
namespace JalneTro.Core.Repository.ServiceAdapter.WebApi
{
    public class Nothing
    {
        private Nothing(){}
        public static Nothing Instance { get; } = new Nothing();
    }
}
