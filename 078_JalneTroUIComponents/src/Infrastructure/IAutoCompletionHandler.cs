/*
 * Supplies AvalonEdit completion entries for a given piece of text.
 */
using System.Collections.Generic;
using ICSharpCode.AvalonEdit.CodeCompletion;

namespace JalneTro.UI.Components.Infrastructure
{
	public interface IAutoCompletionHandler
	{
		IEnumerable<ICompletionData> GetCompletionDataFor(string text);
	}
}
