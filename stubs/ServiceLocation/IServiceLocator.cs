// Stand-in for Microsoft.Practices.ServiceLocation (Common Service Locator 1.x), which no registry serves.
// It hands on to the served CommonServiceLocator 2.0.5, the same library under the namespace CommonServiceLocator.

namespace Microsoft.Practices.ServiceLocation
{
    /// <summary>
    /// The service locator contract under its 1.x name; GetInstance and GetAllInstances come from CommonServiceLocator.
    /// </summary>
    public interface IServiceLocator : CommonServiceLocator.IServiceLocator
    {
    }
}
