// Stand-in for Prism 4 (Microsoft.Practices.Prism), which no registry serves: SubscriptionToken.
namespace Microsoft.Practices.Prism.Events
{
    /// <summary>
    /// Identifies one subscription; hand it to Unsubscribe to end that subscription.
    /// </summary>
    public class SubscriptionToken
    {
    }
}
