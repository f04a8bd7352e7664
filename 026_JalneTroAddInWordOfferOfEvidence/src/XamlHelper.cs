using System.Text;
using System.Xml;

namespace JalneTro.AddIn.Word.OfferOfEvidence
{
    internal static class XamlHelper
    {
        /// <summary>
        /// Removes the characters XML, and so XAML, cannot hold, such as Word's cell and page marks.
        /// </summary>
        public static string RemoveInvalidCharacters(string text)
        {
            if (text == null)
            {
                return null;
            }

            var builder = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                if (XmlConvert.IsXmlChar(text[i]))
                {
                    builder.Append(text[i]);
                }
                else if (i + 1 < text.Length && XmlConvert.IsXmlSurrogatePair(text[i + 1], text[i]))
                {
                    builder.Append(text, i++, 2);
                }
            }

            return builder.ToString();
        }
    }
}
