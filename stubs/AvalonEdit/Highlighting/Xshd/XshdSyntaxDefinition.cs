// Stand-in for ICSharpCode.AvalonEdit's ICSharpCode.AvalonEdit.Highlighting.Xshd namespace, which callers import.
namespace ICSharpCode.AvalonEdit.Highlighting.Xshd
{
	public class XshdSyntaxDefinition
	{
	}
}
