using Jint.Parser.Ast;

using System.Linq;
using System.Text.RegularExpressions;

namespace JalneTro.Scripting.Analyzer
{
	public class IdentifierPrefixRule : SyntaxNodeRule<Identifier>
	{
		private readonly Regex _disallowedPrefixes;

		public IdentifierPrefixRule(params string[] disallowedPrefixes)
		{
			// Unanchored alternation, so a listed text matches anywhere in the name, not only at
			// its start.
			_disallowedPrefixes = new Regex(string.Join("|", disallowedPrefixes.Select(s => Regex.Escape(s))));
		}

		public override void Evaluate(Identifier item)
		{
			if (_disallowedPrefixes.IsMatch(item.Name))
			{
				Errors.Add(new AnalyzerError(AnalyzerErrorSeverity.Error, item.Location, $"Identifier {item.Name} has an invalid prefix."));
			}
		}
	}
}
