/*
 * Holds custom data nodes keyed by string; ViewContainer.FromConfig fills it, keyed by lower-cased
 * node Id.
 */
using JalneTro.Shared.Document;
using System.Collections.Generic;

namespace JalneTro.DocumentParameter.ViewComponents
{
    public class Data
    {
        public Data()
        {
            Nodes = new Dictionary<string, CustomDataNode>();
        }

        public Dictionary<string, CustomDataNode> Nodes { get; set; }
    }
}
