/*
 * Base for analyzer rules: Evaluate inspects one node and appends findings to Errors, which
 * accumulate across calls because nothing here clears them.
 */
using Jint.Parser.Ast;
using System;
using System.Collections.Generic;

namespace JalneTro.Scripting.Analyzer
{
	public abstract class Rule
	{
		protected List<AnalyzerError> Errors { get; } = new List<AnalyzerError>();

		public abstract Type Type { get; }

		public abstract void Evaluate(SyntaxNode expression);

		public IEnumerable<AnalyzerError> GetErrors()
		{
			return Errors;
		}
	}
}
