/*
 * Narrows a rule to one node type: the general Evaluate ignores any node that is not a T and
 * forwards the rest.
 */
using System;
using Jint.Parser.Ast;

namespace JalneTro.Scripting.Analyzer
{
	public abstract class SyntaxNodeRule<T> : Rule where T : SyntaxNode
	{
		public sealed override Type Type => typeof(T);

		public sealed override void Evaluate(SyntaxNode expression)
		{
			if (expression is T t)
			{
				Evaluate(t);
			}
		}

		public abstract void Evaluate(T item);
	}
}
