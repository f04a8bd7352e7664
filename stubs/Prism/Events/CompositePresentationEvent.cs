// Stand-in for Prism 4 (Microsoft.Practices.Prism), which no registry serves: CompositePresentationEvent<T>.
using Microsoft.Practices.Prism.PubSubEvents;

namespace Microsoft.Practices.Prism.Events
{
    /// <summary>
    /// Prism 4's name of the payload event; publish and subscribe come from <see cref="PubSubEvent{TPayload}"/>.
    /// </summary>
    public class CompositePresentationEvent<TPayload> : PubSubEvent<TPayload>
    {
    }
}
