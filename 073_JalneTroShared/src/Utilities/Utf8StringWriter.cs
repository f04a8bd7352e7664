/*
 * A StringWriter that reports Encoding.UTF8, whose preamble is a byte-order mark.
 */
using System.Text;

namespace JalneTro.Shared.Utilities
{
    public class Utf8StringWriter : EncodingStringWriter
    {
        public Utf8StringWriter()
            : base(Encoding.UTF8)
        {
        }
    }
}
