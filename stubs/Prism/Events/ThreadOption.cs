// Stand-in for Prism 4 (Microsoft.Practices.Prism), which no registry serves: ThreadOption.
namespace Microsoft.Practices.Prism.Events
{
    /// <summary>
    /// The thread a subscriber is called on.
    /// </summary>
    public enum ThreadOption
    {
        /// <summary>On the publisher's thread, before Publish returns.</summary>
        PublisherThread,

        /// <summary>On the UI thread, through the synchronization context the event aggregator was made on.</summary>
        UIThread,

        /// <summary>On a thread-pool thread.</summary>
        BackgroundThread
    }
}
