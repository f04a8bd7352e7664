using System;

namespace JalneTro.DocumentParameter.Designer.Helpers
{
    /// <summary>
    /// A configuration the designer cannot read. Without a message the designer shows its general
    /// error text.
    /// </summary>
    public class DocumentParameterDesignerException : Exception
    {
        public DocumentParameterDesignerException() : base(string.Empty)
        {
        }

        public DocumentParameterDesignerException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
