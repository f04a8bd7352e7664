/*
 * A StringWriter that reports a caller-chosen Encoding instead of the base class's UTF-16, while
 * the text is still buffered as .NET strings.
 */
using System.IO;
using System.Text;

namespace JalneTro.Shared.Utilities
{
    public class EncodingStringWriter : StringWriter
    {
        public EncodingStringWriter(Encoding encoding)
        {
            Encoding = encoding;
        }

        public EncodingStringWriter(StringBuilder stringBuilder, Encoding encoding)
            : base(stringBuilder)
        {
            Encoding = encoding;
        }

        public override Encoding Encoding { get; }
    }
}
