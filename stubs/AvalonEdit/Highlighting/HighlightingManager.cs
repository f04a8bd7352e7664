// Stand-in for ICSharpCode.AvalonEdit's ICSharpCode.AvalonEdit.Highlighting: built-in definitions are found by name;
// nothing is coloured.
using System.Collections.Generic;

namespace ICSharpCode.AvalonEdit.Highlighting
{
	public interface IHighlightingDefinition
	{
		string Name { get; }
	}

	public class HighlightingManager
	{
		private readonly Dictionary<string, IHighlightingDefinition> definitions = new Dictionary<string, IHighlightingDefinition>
		{
			["XML"] = new HighlightingDefinition("XML")
		};

		public static HighlightingManager Instance { get; } = new HighlightingManager();

		public IHighlightingDefinition GetDefinition(string name)
		{
			definitions.TryGetValue(name, out var definition);
			return definition;
		}

		private sealed class HighlightingDefinition : IHighlightingDefinition
		{
			public HighlightingDefinition(string name) => Name = name;

			public string Name { get; }
		}
	}
}
