/*
 * Four choices for what is handed to a command: none, parameter, arguments, or a tuple of both.
 */
namespace JalneTro.UI.Components.Infrastructure
{
	public enum EventToCommandArguments
	{
		None,
		PassParameter,
		PassArguments,
		PassParameterArgumentsTuple
	}
}
