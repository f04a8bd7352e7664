/*
 * Scans calls to the named API functions and records the string each one is given as a dependency,
 * reporting an error when such a call has more or fewer than one argument or a non-string-literal
 * argument.
 */
using Jint.Parser.Ast;

using System.Collections.Generic;

namespace JalneTro.Scripting.Analyzer
{
	public class ApiDependencyGatherer : SyntaxNodeRule<CallExpression>
	{
		private readonly HashSet<string> _apiIdentifiers;

		public HashSet<string> Dependencies { get; } = new HashSet<string>();

		public ApiDependencyGatherer(params string[] apiIdentifiers)
		{
			_apiIdentifiers = new HashSet<string>(apiIdentifiers);
		}

		public override void Evaluate(CallExpression item)
		{
			if (item.Callee is Identifier id)
			{
				if (_apiIdentifiers.Contains(id.Name))
				{
					if (item.Arguments.Count == 1)
					{
						if (item.Arguments[0] is Literal lit)
						{
							// Only a literal whose value is a string counts, and repeats of one
							// name collapse in the set; any other argument falls through to the
							// error below.
							if (lit.Value is string dependency)
							{
								Dependencies.Add(dependency);
								return;
							}
						}

						Errors.Add(new AnalyzerError(AnalyzerErrorSeverity.Error, item.Location,
							"The api only accepts string literals."));
					}
					else
					{
						Errors.Add(new AnalyzerError(AnalyzerErrorSeverity.Error, item.Location,
							"The api only accepts a single parameter."));
					}
				}
			}
		}
	}
}
