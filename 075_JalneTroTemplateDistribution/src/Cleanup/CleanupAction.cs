/*
 * Defines the base for cleanup steps, each run through Cleanup() with a configurable Mode.
 */
using System.Xml.Serialization;

namespace JalneTro.TemplateDistribution.Cleanup
{
    public abstract class CleanupAction
    {
        public abstract void Cleanup();

        public CleanupMode Mode { get; set; }
    }

    public enum CleanupMode
    {
        OnCleanup,
        OnCleanupAndDistribute
    }
}
