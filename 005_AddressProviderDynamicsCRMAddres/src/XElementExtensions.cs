using System.Linq;
using System.Xml.Linq;

namespace AddressProvider.DynamicsCRMAddressProvider
{
    internal static class XElementExtensions
    {
        /// <summary>
        /// The element's path from the root with positions, e.g. /fetch[1]/entity[1]/filter[1]/condition[2].
        /// </summary>
        public static string GetAbsoluteXPath(this XElement element)
        {
            return string.Concat(element.AncestorsAndSelf().Reverse().Select(e => $"/{e.Name.LocalName}[{e.ElementsBeforeSelf(e.Name).Count() + 1}]"));
        }
    }
}
