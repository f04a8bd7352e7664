using System;

namespace JalneTro.Shared.NetStandard.Collections
{
    /// <summary>
    /// Thrown by <see cref="Graph{NodeKey, Node, Edge}.TopologicalSort"/> when the graph contains a cycle.
    /// </summary>
    public class CyclicGraphException : Exception
    {
        public CyclicGraphException()
            : base("The graph contains a cycle.")
        {
        }
    }
}
