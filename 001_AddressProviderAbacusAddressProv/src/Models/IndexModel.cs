/*
 * Describes one searchable index: its id and the ordered parameters it accepts.
 */
using System.Collections.Generic;
using System.Linq;

namespace AddressProvider.AbacusAddressProvider.Models
{
    public class IndexModel
    {
        public int Id { get; set; }

        /// <summary>
        /// Joins each parameter's string form with ", ".
        /// </summary>
        public string Name => string.Join(", ", SearchParams);

        public IEnumerable<SearchParamModel> SearchParams { get; set; }
    }
}
