/*
 * One result row: its named cells plus an XML element holding its original response.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace AddressProvider.CreativAddressProvider.Client
{
    public class CreativRow
    {
        public List<CreativCell> Cells { get; set; } 
        public XElement OrginalResponse { get; set; }
    }
}
