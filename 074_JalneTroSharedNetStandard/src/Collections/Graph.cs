/*
 * Builds a directed graph whose nodes are indexed by a caller-supplied key extractor and whose
 * edges carry a value under a (from, to) key pair. Edges go into a tuple-keyed dictionary that
 * holds their values. They also go into a DistinctMultiValueDictionary of successor keys, which
 * lets outgoing edges be listed without scanning every edge. Nodes must be added before any edge
 * that names them. TopologicalSort runs a depth-first search that either orders the nodes or
 * throws CyclicGraphException, and IsAcyclic is built on it. NodeGraphQuery and EdgeGraphQuery
 * wrap lazy sequences over the graph, so they can be chained to step from nodes to their outgoing
 * edges and on to the target nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalneTro.Shared.NetStandard.Collections
{
    public class Graph<NodeKey, Node, Edge>
    {
        private Dictionary<NodeKey, Node> _nodes = new Dictionary<NodeKey, Node>();
        /// <summary>
        /// Edges are directed: (a, b) and (b, a) are separate entries.
        /// </summary>
        private Dictionary<(NodeKey, NodeKey), Edge> _edges = new Dictionary<(NodeKey, NodeKey), Edge>();

        /// <summary>
        /// Maps each source key to the distinct keys of its targets, mirroring the keys in _edges.
        /// </summary>
        private DistinctMultiValueDictionary<NodeKey, NodeKey> _fastEdgeLookup = new DistinctMultiValueDictionary<NodeKey, NodeKey>();


        public Graph(Func<Node, NodeKey> keyExtractor)
        {
            KeyExtractor = keyExtractor;
        }

        public bool AddNode(Node value)
        {
            var key = KeyExtractor(value);
            // An existing node with the same key is kept and never replaced, and false is
            // returned.
            var alreadyPresent = _nodes.ContainsKey(key);
            if (!alreadyPresent)
            {
                _nodes.Add(key, value);
            }
            return !alreadyPresent;
        }

        public bool AddEdgeViaNodes(Node from, Node to, Edge value = default(Edge), Func<(NodeKey, NodeKey), Edge, Edge, Edge> updateFunc = null)
        {
            return AddEdge(KeyExtractor(from), KeyExtractor(to), value, updateFunc);
        }

        public bool AddEdge(NodeKey from, NodeKey to, Edge value = default(Edge), Func<(NodeKey, NodeKey), Edge, Edge, Edge> updateFunc = null)
        {
            var key = (from, to);
            // Both endpoints are validated only for a new edge. Updating an existing edge skips
            // the checks, because both nodes were already present when it was added.
            var alreadyPresent = _edges.ContainsKey(key);
            if (!alreadyPresent)
            {
                if (!_nodes.ContainsKey(from))
                {
                    throw new ArgumentException($"The node with key {from} was not found.", nameof(from));
                }
                if (!_nodes.ContainsKey(to))
                {
                    throw new ArgumentException($"The node with key {to} was not found.", nameof(to));
                }
                _edges.Add(key, value);
                _fastEdgeLookup.Add(from, to);
            }
            else if (updateFunc != null)
            {
                // updateFunc gets the key pair, the stored value and the new value, and its result
                // replaces the stored one. Without updateFunc a duplicate edge is ignored, and in
                // both cases the call returns false.
                _edges[key] = updateFunc(key, _edges[key], value);
            }
            return !alreadyPresent;
        }

        public bool IsAcyclic(Func<Node, Node, Edge, bool> edgeFilter = null)
        {
            try
            {
                // Performs the full sort and discards the order; only whether a cycle was thrown
                // matters.
                TopologicalSort(edgeFilter);
                return true;
            }
            catch (CyclicGraphException)
            {
                return false;
            }
        }

        public LinkedList<Node> TopologicalSort(Func<Node, Node, Edge, bool> edgeFilter = null)
        {
            var sort = new LinkedList<Node>();
            var visitedNodes = new HashSet<Node>();
            // Sets here compare Node values by their default equality, not by key. The start node
            // for each round is whichever unvisited node the HashSet yields first, so the order
            // among unrelated nodes is not fixed.
            var notVisitedNodes = new HashSet<Node>(_nodes.Values);
            var temporaryMarkedNodes = new HashSet<Node>();
            while (notVisitedNodes.Count > 0)
            {
                var current = notVisitedNodes.First();
                TopologicalSort(sort, visitedNodes, notVisitedNodes, temporaryMarkedNodes, current, edgeFilter);
            }
            return sort;
        }

        private void TopologicalSort(LinkedList<Node> resultingSort, HashSet<Node> visitedNodes, HashSet<Node> notVisitedNodes, HashSet<Node> temporaryMarkedNodes, Node node, Func<Node, Node, Edge, bool> edgeFilter)
        {
            // A node still marked is on the current search path, so reaching it again closes a
            // cycle. A self-edge (a, a) throws at once.
            if (temporaryMarkedNodes.Contains(node))
            {
                throw new CyclicGraphException();
            }
            if (visitedNodes.Contains(node))
            {
                return;
            }
            temporaryMarkedNodes.Add(node);
            foreach (var edge in GetEdgesFromNode(node))
            {
                var to = edge.To;
                // A null filter follows every edge, and a filter returning false makes the search
                // ignore that edge.
                if (edgeFilter?.Invoke(node, to, edge.Edge) ?? true)
                {
                    TopologicalSort(resultingSort, visitedNodes, notVisitedNodes, temporaryMarkedNodes, to, edgeFilter);
                }
            }
            visitedNodes.Add(node);
            notVisitedNodes.Remove(node);
            temporaryMarkedNodes.Remove(node);
            // A node is prepended only after all its reachable successors are placed. For A→B→C, C
            // is added first, then B, then A, which gives A, B, C.
            resultingSort.AddFirst(node);
        }

        public IEnumerable<Node> GetNodesFrom(Node node)
        {
            var key = KeyExtractor(node);
            if (!_fastEdgeLookup.Contains(key))
            {
                // Being an iterator, this runs only when enumerated, so it reflects edges present
                // at that time.
                yield break;
            }
            foreach (var nodeKey in _fastEdgeLookup[key])
            {
                yield return _nodes[nodeKey];
            }
        }

        public IEnumerable<(Node From, Node To, Edge Edge)> GetEdgesFromNode(Node node)
        {
            var key = KeyExtractor(node);
            return GetEdgesFrom(key);
        }

        public IEnumerable<(Node From, Node To, Edge Edge)> GetEdgesFrom(NodeKey key)
        {
            // Because this is an iterator, an unknown key throws KeyNotFoundException on the first
            // MoveNext rather than at the call.
            var node = _nodes[key];
            if (_fastEdgeLookup.Contains(key))
            {
                foreach (var nodeKey in _fastEdgeLookup[key])
                {
                    yield return (node, _nodes[nodeKey], _edges[(key, nodeKey)]);
                }
            }
        }

        public Node GetNode(NodeKey key)
        {
            return _nodes[key];
        }

        public Func<Node, NodeKey> KeyExtractor { get; }
        public IEnumerable<Node> Nodes => _nodes.Values;
        public NodeGraphQuery<NodeKey, Node, Edge> Query(Func<Node, bool> predicate) => new NodeGraphQuery<NodeKey, Node, Edge>(this, Nodes.Where(predicate));
        /// <summary>
        /// Pairs each stored edge with its two node objects; predicate filtering is deferred until
        /// Results is enumerated.
        /// </summary>
        public EdgeGraphQuery<NodeKey, Node, Edge> QueryEdges(Func<(Node From, Node To, Edge Edge), bool> predicate) => new EdgeGraphQuery<NodeKey, Node, Edge>(this, _edges.Select(e => (GetNode(e.Key.Item1), GetNode(e.Key.Item2), e.Value)).Where(predicate));
        public bool ContainsEdgeFromNodes(Node from, Node to) => ContainsEdge(KeyExtractor(from), KeyExtractor(to));
        public bool ContainsEdge(NodeKey from, NodeKey to) => _edges.ContainsKey((from, to));
        public bool ContainsNode(NodeKey key) => ((IDictionary<NodeKey, Node>)_nodes).ContainsKey(key);
    }

    public class NodeGraphQuery<NodeKey, Node, Edge>
    {
        private Graph<NodeKey, Node, Edge> _graph;
        public IEnumerable<Node> Results { get; }

        internal NodeGraphQuery(Graph<NodeKey, Node, Edge> graph, IEnumerable<Node> results)
        {
            _graph = graph;
            Results = results;
        }

        public EdgeGraphQuery<NodeKey, Node, Edge> SelectEdges(Func<(Node From, Node To, Edge Edge), bool> predicate = null)
        {
            // Results stay lazy, so predicates run again each time they are enumerated unless
            // Materialize is called first.
            IEnumerable<(Node From, Node To, Edge Edge)> edges = Results.SelectMany(n => _graph.GetEdgesFromNode(n));
            if (predicate != null)
            {
                edges = edges.Where(e => predicate(e));
            }
            return new EdgeGraphQuery<NodeKey, Node, Edge>(_graph, edges);
        }

        public NodeGraphQuery<NodeKey, Node, Edge> SelectRecursively(Func<(Node From, Node To, Edge Edge), bool> edgePredicate = null, Func<Node, bool> nodePredicate = null)
        {
            // The start nodes count as visited whether or not they meet nodePredicate, so they
            // always appear in the result.
            var visitedNodes = new HashSet<NodeKey>(Results.Select(n => _graph.KeyExtractor(n)));
            var currentResults = Results.ToList();
            while(currentResults.Count > 0)
            {
                // Expands one layer: outgoing edges that pass edgePredicate, then distinct targets
                // that pass nodePredicate.
                var newResults = new NodeGraphQuery<NodeKey, Node, Edge>(_graph, currentResults).SelectEdges(edgePredicate).SelectNodes(nodePredicate).Results.ToArray();
                currentResults.Clear();
                foreach (var newResult in newResults)
                {
                    // Only keys seen for the first time are expanded next, which ends the loop on
                    // cycles. For A→B, B→C and A→C starting at A, round one adds B and C; round
                    // two finds only C again, so it stops with A, B and C.
                    if (visitedNodes.Add(_graph.KeyExtractor(newResult)))
                    {
                        currentResults.Add(newResult);
                    }
                }
            }
            // Returns the visited nodes in the graph's own node order, not in the order they were
            // discovered.
            return new NodeGraphQuery<NodeKey, Node, Edge>(_graph, _graph.Nodes.Where(n => visitedNodes.Contains(_graph.KeyExtractor(n))));
        }

        public NodeGraphQuery<NodeKey, Node, Edge> Materialize()
        {
            // Copies the current results to an array so that later enumeration does not re-run
            // predicates or pick up graph changes.
            return new NodeGraphQuery<NodeKey, Node, Edge>(_graph, Results.ToArray());
        }
    }

    public class EdgeGraphQuery<NodeKey, Node, Edge>
    {
        private Graph<NodeKey, Node, Edge> _graph;
        public IEnumerable<(Node From, Node To, Edge Edge)> Results { get; }

        internal EdgeGraphQuery(Graph<NodeKey, Node, Edge> graph, IEnumerable<(Node From, Node To, Edge Edge)> results)
        {
            _graph = graph;
            Results = results;
        }

        public NodeGraphQuery<NodeKey, Node, Edge> SelectNodes(Func<Node, bool> predicate = null)
        {
            if (predicate == null)
            {
                // Targets are deduplicated using Node's default equality, so a node reached by
                // several edges appears once.
                return new NodeGraphQuery<NodeKey, Node, Edge>(_graph, Results.Select(e => e.To).Distinct());
            }
            else
            {
                return new NodeGraphQuery<NodeKey, Node, Edge>(_graph, Results.Select(e => e.To).Distinct().Where(predicate));
            }
        }

        public EdgeGraphQuery<NodeKey, Node, Edge> Materialize()
        {
            return new EdgeGraphQuery<NodeKey, Node, Edge>(_graph, Results.ToArray());
        }
    }
}
