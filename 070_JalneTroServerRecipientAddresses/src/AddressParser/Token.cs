/*
 * A single whitespace-separated word of an address, together with its place in the text. It
 * records its position within its line and across the whole text (both counted from 1), its line
 * number, links to neighboring tokens on the same line, its containing line, and the category the
 * model assigns.
 */
namespace JalneTro.Server.RecipientAddresses.AddressParser
{
    public class Token
    {

        public Token PreviousToken { get; internal set; }

        public Token NextToken { get; internal set; }

        public Token(string token, int pos, int lineNumber)
        {
            this.Value = token;
            this.Position = pos;
            this.LineNumber = lineNumber;
        }

        public string Value { get; }

        public int Position { get; }

        public int OverallPosition { get; internal set; }

        public int LineNumber { get; }

        public TokenLine Line { get; set; }
        public TokenCategory Category { get; internal set; }

        public int TotalNumberOfTokens { get; internal set; }

        public int TotalNumberOfLines { get; internal set; }

        public override string ToString()
        {
            return $"L{this.LineNumber}P{this.Position}: \"{this.Value}\"  {this.Category}";
        }
    }
}
