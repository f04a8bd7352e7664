/*
 * One line of the split address. It holds its number, its tokens, links to the previous and next
 * lines, and AllLines, which Tokenizer points at the full list of lines.
 */
using System.Collections.Generic;
using System.Linq;

namespace JalneTro.Server.RecipientAddresses.AddressParser
{
    public class TokenLine
    {
        public TokenLine(int lineNumber, List<Token> tokens)
        {
            LineNumber = lineNumber;
            // The token list is copied, so later changes to the caller's list do not affect this
            // line.
            Tokens = tokens.ToList();
        }

        public TokenLine NextLine { get; set; }

        public TokenLine PreviousLine { get; set; }

        public int LineNumber { get; }

        public List<Token> Tokens { get; }

        public List<TokenLine> AllLines { get; set; }

        public override string ToString()
        {
            return $"L{LineNumber}: \"{string.Join(" ", Tokens.Select(t => t.Value))}\"";
        }
    }
}
