/*
 * Holds one configuration command as plain settable data: display text, tooltip, an optional icon
 * flagged by HasIcon, and a delegate to run.
 */
using System;

namespace JalneTro.Shared.DocumentFunction
{
	public class ConfigurationCommand
	{
		public ConfigurationCommand()
		{
		}

		public Action<JalneTro.DocumentEngine.Pipeline.Infrastructure.ServiceContainer, string, Action<string>> Execute 
        { get; set; }
		public int FontAwesomeIcon { get; set; }
		public bool HasIcon { get; set; }
		public string Text { get; set; }
		public string Tooltip { get; set; }
	}
}
