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
			// Alternation anchored at the start, so a listed text matches only at the start of
			// the name.
			_disallowedPrefixes = new Regex("^(?:" + string.Join("|", disallowedPrefixes.Select(s => Regex.Escape(s))) + ")");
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
