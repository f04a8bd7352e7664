/*
 * Walks a Jint syntax tree depth first in pre-order: each node is first passed to the abstract
 * VisitExpression or VisitStatement hook, then its child nodes are visited according to its type.
 * Visit is the public entry point and dispatches on whether a node is an expression or a
 * statement. The hooks cannot stop or redirect the descent, so every reachable child is walked.
 * Node types not listed in the switches, and function rest parameters, raise
 * NotSupportedException, so the walk aborts partway after hooks for earlier nodes have already
 * run.
 */
using Jint.Parser.Ast;
using System;
using System.Collections.Generic;

namespace JalneTro.Scripting.Analyzer
{
	/// <summary>
	/// Subclasses supply only the per-node hooks; the traversal itself is private and fixed.
	/// </summary>
	public abstract class AstVisitor
	{
		public abstract void VisitExpression(Expression expression);
		public abstract void VisitStatement(Statement statement);

		/// <summary>
		/// The hook runs before the switch, so a parent statement is always seen before its
		/// children.
		/// </summary>
		private void VisitStatementInternal(Statement statement)
		{
			VisitStatement(statement);
			switch (statement)
			{
				case BlockStatement blockStatement:
					VisitStatements(blockStatement.Body);
					break;
				case BreakStatement _:
					break;
				case ContinueStatement _:
					break;
				case DebuggerStatement _:
					break;
				case DoWhileStatement doWhileStatement:
					VisitStatementInternal(doWhileStatement.Body);
					VisitExpressionInternal(doWhileStatement.Test);
					break;
				case EmptyStatement _:
					break;
				case ExpressionStatement exprStatement:
					VisitExpressionInternal(exprStatement.Expression);
					break;
				case ForInStatement forInStatement:
					// The left side of a for-in may be a declaration or an expression, so it goes
					// through Visit to dispatch on its kind.
					Visit(forInStatement.Left);
					VisitExpressionInternal(forInStatement.Right);
					VisitStatementInternal(forInStatement.Body);
					break;
				case ForStatement forStatement:
					// Each of the three for-header parts can be absent, as in "for (;;)", and is
					// skipped when null.
					if (forStatement.Init != null)
					{
						Visit(forStatement.Init);
					}
					if (forStatement.Test != null)
					{
						VisitExpressionInternal(forStatement.Test);
					}
					if (forStatement.Update != null)
					{
						VisitExpressionInternal(forStatement.Update);
					}
					VisitStatementInternal(forStatement.Body);
					break;
				case FunctionDeclaration functionDeclaration:
					// Defaults, the name and the parameters are visited before the body, so hooks
					// see a function's signature first.
					VisitExpressions(functionDeclaration.Defaults);
					Visit(functionDeclaration.Id);
					VisitSyntaxNodes(functionDeclaration.Parameters);
					if (functionDeclaration.Rest != null)
					{
						throw new NotSupportedException("What is that?");
					}
					VisitStatementInternal(functionDeclaration.Body);
					break;
				case IfStatement ifStatement:
					VisitExpressionInternal(ifStatement.Test);
					if (ifStatement.Alternate != null)
					{
						VisitStatementInternal(ifStatement.Alternate);
					}
					VisitStatementInternal(ifStatement.Consequent);
					break;
				// A whole parsed program is a statement here, so it can be passed straight to
				// Visit.
				case Program program:
					VisitStatements(program.Body);
					break;
				case LabelledStatement labelStatement:
					VisitStatementInternal(labelStatement.Body);
					break;
				case ReturnStatement returnStatement:
					if (returnStatement.Argument != null)
					{
						VisitExpressionInternal(returnStatement.Argument);
					}
					break;
				case SwitchStatement switchStatement:
					VisitExpressionInternal(switchStatement.Discriminant);
					// Each case's test (absent for default) is visited, then its statements.
					foreach (var switchCase in switchStatement.Cases)
					{
						if (switchCase.Test != null)
						{
							VisitExpressionInternal(switchCase.Test);
						}
						VisitStatements(switchCase.Consequent);
					}
					break;
				case ThrowStatement throwStatement:
					VisitExpressionInternal(throwStatement.Argument);
					break;
				case TryStatement tryStatement:
					VisitStatementInternal(tryStatement.Block);
					// Both handler lists may be null; their entries are visited as statements,
					// which routes catch clauses to the CatchClause case below.
					if (tryStatement.GuardedHandlers != null)
					{
						VisitStatements(tryStatement.GuardedHandlers);
					}
					if (tryStatement.Handlers != null)
					{
						VisitStatements(tryStatement.Handlers);
					}
					if (tryStatement.Finalizer != null)
					{
						VisitStatementInternal(tryStatement.Finalizer);
					}
					break;
				case CatchClause catchClause:
					if (catchClause.Param != null)
					{
						VisitExpressionInternal(catchClause.Param);
					}
					VisitStatementInternal(catchClause.Body);
					break;
				case WhileStatement whileStatement:
					VisitExpressionInternal(whileStatement.Test);
					VisitStatementInternal(whileStatement.Body);
					break;
				case WithStatement withStatement:
					VisitExpressionInternal(withStatement.Object);
					VisitStatementInternal(withStatement.Body);
					break;
				// Declarators are expressions in this tree, so they reach the VariableDeclarator
				// case of the expression switch.
				case VariableDeclaration varDeclaration:
					VisitExpressions(varDeclaration.Declarations);
					break;
				default:
					throw new NotSupportedException($"Unknown statement of type {statement.GetType()}");
			}
		}

		private void VisitExpressions(IEnumerable<Expression> expressions)
		{
			foreach (var expression in expressions)
			{
				VisitExpressionInternal(expression);
			}
		}

		/// <summary>
		/// Used for lists typed as general syntax nodes, such as parameters and object properties,
		/// which Visit dispatches by kind.
		/// </summary>
		private void VisitSyntaxNodes(IEnumerable<SyntaxNode> nodes)
		{
			foreach (var node in nodes)
			{
				Visit(node);
			}
		}

		/// <summary>
		/// A node that is neither an expression nor a statement raises NotSupportedException.
		/// </summary>
		public void Visit(SyntaxNode syntaxNode)
		{
			switch (syntaxNode)
			{
				case Expression expression:
					VisitExpressionInternal(expression);
					break;
				case Statement statement:
					VisitStatementInternal(statement);
					break;
				default:
					throw new NotSupportedException($"Unknown syntax node of type {syntaxNode.GetType()}");
			}
		}

		/// <summary>
		/// The hook runs before descending, mirroring the statement walker.
		/// </summary>
		private void VisitExpressionInternal(Expression expression)
		{
			VisitExpression(expression);
			switch (expression)
			{
				case ArrayExpression expr:
					VisitExpressions(expr.Elements);
					break;
				case AssignmentExpression expr:
					VisitExpressionInternal(expr.Left);
					VisitExpressionInternal(expr.Right);
					break;
				case BinaryExpression expr:
					VisitExpressionInternal(expr.Left);
					VisitExpressionInternal(expr.Right);
					break;
				// The callee is visited before the arguments, so for "f(x)" the hook sees the
				// call, then "f", then "x".
				case CallExpression expr:
					VisitExpressionInternal(expr.Callee);
					VisitExpressions(expr.Arguments);
					break;
				case ConditionalExpression expr:
					VisitExpressionInternal(expr.Test);
					VisitExpressionInternal(expr.Consequent);
					VisitExpressionInternal(expr.Alternate);
					break;
				// Besides parameters and body, the lists of variable and function declarations
				// held on the function node are also walked, before the body.
				case FunctionExpression expr:
					VisitExpressions(expr.Defaults);
					if (expr.Id != null)
					{
						VisitExpressionInternal(expr.Id);
					}
					VisitSyntaxNodes(expr.Parameters);
					if (expr.Rest != null)
					{
						throw new NotSupportedException("Encountered unexpected Rest expression.");
					}
					VisitSyntaxNodes(expr.VariableDeclarations);
					VisitStatements(expr.FunctionDeclarations);
					VisitStatementInternal(expr.Body);
					break;
				// Identifiers, literals and this have no children; only the hook runs for them.
				case Identifier expr:
					break;
				case Literal expr:
					break;
				case LogicalExpression expr:
					VisitExpressionInternal(expr.Left);
					VisitExpressionInternal(expr.Right);
					break;
				// The property is visited as an expression too, so in "a.b" the hook also receives
				// "b" as an Identifier.
				case MemberExpression expr:
					VisitExpressionInternal(expr.Object);
					VisitExpressionInternal(expr.Property);
					break;
				case NewExpression expr:
					VisitExpressionInternal(expr.Callee);
					VisitExpressions(expr.Arguments);
					break;
				case ObjectExpression expr:
					VisitSyntaxNodes(expr.Properties);
					break;
				case SequenceExpression expr:
					VisitExpressions(expr.Expressions);
					break;
				case ThisExpression expr:
					break;
				case UpdateExpression expr:
					VisitExpressionInternal(expr.Argument);
					break;
				case UnaryExpression expr:
					VisitExpressionInternal(expr.Argument);
					break;
				// The key's declared type is not SyntaxNode, so it is cast and dispatched through
				// Visit.
				case Property expr:
					Visit((SyntaxNode)expr.Key);
					VisitExpressionInternal(expr.Value);
					break;
				// The name is visited first, then the initializer if present, so "var a = 1"
				// yields the declarator, "a", then "1".
				case VariableDeclarator declarator:
					VisitExpressionInternal(declarator.Id);
					if (declarator.Init != null)
					{
						VisitExpressionInternal(declarator.Init);
					}
					break;
				default:
					throw new NotSupportedException($"Unknown expression of type {expression.GetType()}");

			}
		}

		private void VisitStatements(IEnumerable<Statement> statements)
		{
			foreach (var statement in statements)
			{
				VisitStatementInternal(statement);
			}
		}
	}
}
