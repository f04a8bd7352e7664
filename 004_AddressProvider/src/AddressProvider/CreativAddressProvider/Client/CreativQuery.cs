/*
 * Holds the list of search conditions and converts them for the service call.
 */
using System.Collections.Generic;
using System.Linq;

namespace AddressProvider.CreativAddressProvider.Client
{
    internal class CreativQuery
    {
        public CreativQuery()
        {
            this.Filter = new List<CreativFilterItem>();
        }

        public List<CreativFilterItem> Filter { get; set; }

        public web.selvenix.com.creativDataWebService.CreativFilter[] GetFilter()
        {
            // Each item becomes a service filter carrying the enum's integer value, so Zip is sent
            // as Type 6; the list order is kept.
            return Filter.Select(x=>new web.selvenix.com.creativDataWebService.CreativFilter{Type=(int)x.Type, Value = x.Value}).ToArray();
        }
    }
}
