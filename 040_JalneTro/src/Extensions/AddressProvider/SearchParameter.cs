/*
 * Defines one input field of an address search as read by GetSearchParameter, plus a Value slot
 * and the list of fields the input maps to.
 */
using System.Collections.Generic;

namespace JalneTro.Extensions.AddressProvider
{
    public class SearchParameter
    {
        public string Name { get; set; }

        public string Label { get; set; }

        public string Type { get; set; }

        public int? Length { get; set; }

        public int? Width { get; set; }

        public int? Sort { get; set; }

        public object Value { get; set; }

        public List<string> Fields { get; set; }

        /// <summary>
        /// True only for the parameter whose Sort is exactly 1; a null Sort or any other value
        /// gives false.
        /// </summary>
        public bool Focused
        {
            get { return Sort.HasValue && Sort.Value == 1; }
        }
    }
}
