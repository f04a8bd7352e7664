/*
 * Empty Prism composite event with an object payload; its type alone identifies the message on the
 * event aggregator.
 */
using Microsoft.Practices.Prism.Events;

namespace JalneTro.Shell.ViewModels
{
	public class FocusSearchCommandEvent : CompositePresentationEvent<object>
	{
	}
}
