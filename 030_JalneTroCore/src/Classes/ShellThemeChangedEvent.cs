/*
 * Prism event-aggregator event whose payload is a theme name string.
 */
using Microsoft.Practices.Prism.Events;

namespace JalneTro.Core.Classes
{
    public class ShellThemeChangedEvent : CompositePresentationEvent<string>{}
}
