// Stand-in for Microsoft.Data.Edm 5: the model type and the EDMX reader that generated service contexts call
// (NAV.cs of the Dynamics NAV address provider); the model keeps the EDMX it was read from.
using System.Xml;
using System.Xml.Linq;

namespace Microsoft.Data.Edm
{
    public interface IEdmModel
    {
    }

    internal sealed class EdmModel : IEdmModel
    {
        internal EdmModel(XElement edmx)
        {
            Edmx = edmx;
        }

        internal XElement Edmx { get; }
    }
}

namespace Microsoft.Data.Edm.Csdl
{
    public static class EdmxReader
    {
        /// <summary>Reads an EDMX document; malformed XML throws as it does in the library.</summary>
        public static IEdmModel Parse(XmlReader reader)
        {
            return new EdmModel(XElement.Load(reader));
        }
    }
}
