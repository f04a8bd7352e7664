/*
 * Splits an address string into numbered lines and tokens, and wires up the context that other
 * code reads from them. This context includes neighbor links between lines and between tokens of a
 * line, back-references from tokens to their line, and text-wide counts and positions. Tokenize
 * builds all lines first and sets the totals afterward, because they are known only once every
 * line has been split.
 */
using System.Collections.Generic;
using System.Linq;

namespace JalneTro.Server.RecipientAddresses.AddressParser
{
    public class Tokenizer
    {
        private static readonly char[] s_lineSplitters = { ',', ';', '\r', '\n' };
        /// <summary>
        /// Every character below code 250 for which char.IsWhiteSpace holds serves as a token
        /// separator, including tab and the no-break space.
        /// </summary>
        private static readonly char[] s_whitespaces = Enumerable.Range(0, 250)
                                                                 .Select(c => (char) c)
                                                                 .Where(c => char.IsWhiteSpace(c)).ToArray();

        public static List<TokenLine> Tokenize(string address)
        {
            var result = new List<TokenLine>();
            TokenLine previousLine = null;
            var lineNumber = 1;
            // Commas and semicolons count as line breaks, so "Street 1, 12345 City" yields two
            // lines. Empty pieces are dropped, but a piece holding only whitespace stays as a line
            // with no tokens and still takes a line number. The address must not be null.
            foreach (var line in address.Split(s_lineSplitters, System.StringSplitOptions.RemoveEmptyEntries))
            {
                var currentLine = new TokenLine(lineNumber, TokenizeLine(lineNumber, line).ToList())
                {
                    PreviousLine = previousLine
                };
                if (previousLine != null)
                {
                    previousLine.NextLine = currentLine;
                }

                previousLine = currentLine;
                lineNumber++;

                currentLine.Tokens.ForEach(t => { t.Line = currentLine; });
                result.Add(currentLine);
            }

            var totalNumberOfTokens = result.SelectMany(t => t.Tokens).Count();
            var totalNumberOfLines = result.Count;

            // OverallPosition counts tokens from 1 across all lines in text order.
            var overallPosition = 1;
            result.ForEach(tl =>
            {
                tl.AllLines = result;
                tl.Tokens.ForEach(t =>
                {
                    t.TotalNumberOfTokens = totalNumberOfTokens;
                    t.TotalNumberOfLines = totalNumberOfLines;
                    t.OverallPosition = overallPosition++;
                });
            });

            return result;
        }

        private static IEnumerable<Token> TokenizeLine(int lineNumber, string line)
        {
            var position = 0;
            Token previousToken = null;
            foreach (var tokenString in line.Split(s_whitespaces, System.StringSplitOptions.RemoveEmptyEntries))
            {
                // Positions start at 1 within each line. Token links never cross lines, because
                // previousToken starts as null for each line.
                var currentToken = new Token(tokenString, ++position, lineNumber)
                {
                    PreviousToken = previousToken
                };
                if (previousToken != null)
                {
                    previousToken.NextToken = currentToken;
                }

                yield return currentToken;
                previousToken = currentToken;
            }
        }
    }
}
