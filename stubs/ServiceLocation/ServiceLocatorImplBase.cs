// Stand-in for Microsoft.Practices.ServiceLocation (Common Service Locator 1.x), which no registry serves.
// It hands on to the served CommonServiceLocator 2.0.5, the same library under the namespace CommonServiceLocator.

namespace Microsoft.Practices.ServiceLocation
{
    /// <summary>
    /// Base of container adapters: implement DoGetInstance and DoGetAllInstances; CommonServiceLocator's base
    /// does the rest and throws CommonServiceLocator.ActivationException when the container fails.
    /// </summary>
    public abstract class ServiceLocatorImplBase : CommonServiceLocator.ServiceLocatorImplBase, IServiceLocator
    {
    }
}
