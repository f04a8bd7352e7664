// Stand-in for Microsoft.Practices.ServiceLocation (Common Service Locator 1.x), which no registry serves.
// It hands on to the served CommonServiceLocator 2.0.5, the same library under the namespace CommonServiceLocator.

namespace Microsoft.Practices.ServiceLocation
{
    /// <summary>
    /// Holds the application's current service locator; every call goes to CommonServiceLocator.ServiceLocator.
    /// </summary>
    public static class ServiceLocator
    {
        public static CommonServiceLocator.IServiceLocator Current
        {
            get { return CommonServiceLocator.ServiceLocator.Current; }
        }

        public static void SetLocatorProvider(CommonServiceLocator.ServiceLocatorProvider newProvider)
        {
            CommonServiceLocator.ServiceLocator.SetLocatorProvider(newProvider);
        }
    }
}
