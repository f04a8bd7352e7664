/*
 * Carries one analyzer finding: its severity, the start and end positions copied from a node's
 * location, and a message, which rules collect and ToString formats for display.
 */
namespace JalneTro.Scripting.Analyzer
{
	/// <summary>
	/// Represents an error found by the static analyzer.
	/// </summary>
	public class AnalyzerError
	{
		public AnalyzerError(AnalyzerErrorSeverity severity, Jint.Parser.Location location, string message)
		{
			Start = location.Start;
			End = location.End;
			Message = message ?? throw new System.ArgumentNullException(nameof(message));
			Severity = severity;
		}

		public Jint.Parser.Position Start { get; }
		public Jint.Parser.Position End { get; }
		public string Message { get; }

		public AnalyzerErrorSeverity Severity { get; }

		public override string ToString()
		{
			if (Start.Line == End.Line)
			{
				return $"{Severity} on line {Start.Line}: {Start.Column} - {End.Column}: {Message}";
			}

			return $"{Severity} on lines {Start.Line}-{End.Line}: {Start.Column} - {End.Column}: {Message}";
		}
	}

	public enum AnalyzerErrorSeverity
	{
		Error
	}
}
