/*
 * Runs every registered rule on every expression and statement the base walker reaches, then
 * concatenates the rules' errors.
 */
using Jint.Parser.Ast;
using System.Collections.Generic;

namespace JalneTro.Scripting.Analyzer
{
	public class RuleVisitor : AstVisitor
	{
		private readonly List<Rule> _rules = new List<Rule>();

		public RuleVisitor(params Rule[] rules)
		{
			_rules.AddRange(rules);
		}

		public void AddRule(Rule rule)
		{
			_rules.Add(rule);
		}

		public override void VisitExpression(Expression expression)
		{
			_rules.ForEach(r =>
			{
				r.Evaluate(expression);
			});
		}

		public override void VisitStatement(Statement statement)
		{
			_rules.ForEach(r =>
			{
				r.Evaluate(statement);
			});
		}

		/// <summary>
		/// Errors come out grouped by rule in registration order, not by position in the script.
		/// </summary>
		public IEnumerable<AnalyzerError> GetAllErrors()
		{
			foreach (var rule in _rules)
			{
				foreach (var error in rule.GetErrors())
				{
					yield return error;
				}
			}
		}
	}
}
