// Stand-in for Microsoft.Data.Edm 5: the model type and the EDMX reader that generated service contexts call
// (NAV.cs of the Dynamics NAV address provider).
using System.Xml;
using System.Xml.Linq;

namespace Microsoft.Data.Edm
{
    public interface IEdmModel
    {
    }

    internal sealed class EdmModel : IEdmModel
    {
    }
}

namespace Microsoft.Data.Edm.Csdl
{
    public static class EdmxReader
    {
        /// <summary>Reads an EDMX document; malformed XML throws as it does in the library.</summary>
        public static IEdmModel Parse(XmlReader reader)
        {
            XElement.Load(reader);
            return new EdmModel();
        }
    }
}
