/*
 * Converts the current snippet type enumeration to the older one, and decides from the older type
 * whether a snippet's content is stored as a blob. The conversion accepts only the four types with
 * a direct counterpart and throws NotSupportedException for any other value, so callers must not
 * pass other values. The file also declares an attribute that just carries a string.
 */
using System;
using JalneTro.Shared.Document;
using JalneTro.Shared.Helper;
using JalneTro.Shared.Repository;

namespace JalneTro.Shared.Enum
{
  public static class SnippetTypeExtensions
  {
    public static OldSnippetType ToOldSnippetType(this SnippetType snippetType)
    {
      switch (snippetType)
      {
        case SnippetType.Image: return OldSnippetType.Image;
        case SnippetType.OpenXml: return OldSnippetType.OpenXml;
        case SnippetType.RichText: return OldSnippetType.RichText;
        case SnippetType.Text: return OldSnippetType.Text;
        default:
          throw new NotSupportedException();
      }
    }

        /// <summary>
        /// Shape and Image go to a blob and the text-based types do not; retired types, folders,
        /// groups and unknown values throw instead of answering.
        /// </summary>
        public static bool IsSavedAsBlob(this OldSnippetType oldSnippetType)
        {
            switch (oldSnippetType)
            {
                case OldSnippetType.Html:
                case OldSnippetType.Mhtml:
                case OldSnippetType.Razor:
                    throw new NotSupportedException("Snippet type is not supported anymore");
                case OldSnippetType.Text:
                case OldSnippetType.RichText:
                case OldSnippetType.OpenXml:
                    return false;
                case OldSnippetType.Shape:
                case OldSnippetType.Image:
                    return true;
                case OldSnippetType.Folder:
                case OldSnippetType.Group:
                    throw new NotSupportedException("Snippet group type");
                default:
                    throw new NotSupportedException("Unknown snippet type");
            }
        }
  }

  /// <summary>
  /// The string passed to the constructor is exposed unchanged and read-only through Value.
  /// </summary>
  public class StringValueAttribute : System.Attribute
  {
    private string _value;

    public StringValueAttribute(string value)
    {
      _value = value;
    }

    public string Value
    {
      get { return _value; }
    }

  }

}
