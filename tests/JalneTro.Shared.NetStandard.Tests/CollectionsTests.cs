using System;
using System.Linq;
using JalneTro.Shared.NetStandard.Collections;
using Xunit;

namespace JalneTro.Shared.NetStandard.Tests
{
    public class CollectionsTests
    {
        [Fact]
        public void MultiValueDictionary_KeepsRepeatedValuesAndDropsEmptyKeys()
        {
            var dictionary = new MultiValueDictionary<int?, string>();
            dictionary.Add(1, "a");
            dictionary.Add(1, "a");
            dictionary.Add(2, "b");
            dictionary.Add(null, "root");

            Assert.Equal(new[] { "a", "a" }, dictionary.GetOrEmpty(1));
            Assert.Equal(new[] { "a", "a", "b", "root" }, dictionary.Values);
            Assert.Equal(new[] { "root" }, dictionary[null]);

            Assert.True(dictionary.RemoveValue(1, "a"));
            Assert.True(dictionary.Contains(1));
            Assert.True(dictionary.RemoveValue(1, "a"));
            Assert.False(dictionary.Contains(1));
            Assert.False(dictionary.RemoveValue(1, "a"));
            Assert.Empty(dictionary.GetOrEmpty(1));
            Assert.False(dictionary.TryGet(1, out _));

            Assert.True(dictionary.RemoveAll(null));
            Assert.False(dictionary.Contains(null));
            Assert.Empty(dictionary[null]);
            Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => dictionary[1]);
        }

        [Fact]
        public void DistinctMultiValueDictionary_IgnoresRepeatedValues()
        {
            var dictionary = new DistinctMultiValueDictionary<string, int>();
            Assert.True(dictionary.Add("a", 1));
            Assert.False(dictionary.Add("a", 1));
            Assert.Equal(1, dictionary.Count);

            Assert.True(dictionary.RemoveValue("a", 1));
            Assert.False(dictionary.Contains("a"));
            Assert.Equal(0, dictionary.Count);
        }

        [Fact]
        public void Graph_TopologicalSortPlacesNodesBeforeTheirSuccessors()
        {
            var graph = CreateGraph();
            graph.AddEdge("B", "C");
            graph.AddEdge("A", "B");

            Assert.Equal(new[] { "A", "B", "C" }, graph.TopologicalSort());
            Assert.True(graph.IsAcyclic());
        }

        [Fact]
        public void Graph_CycleThrowsUnlessFilteredOut()
        {
            var graph = CreateGraph();
            graph.AddEdge("A", "B", 0);
            graph.AddEdge("B", "C", 0);
            graph.AddEdge("C", "A", 1);

            Assert.Throws<CyclicGraphException>(() => graph.TopologicalSort());
            Assert.False(graph.IsAcyclic());
            Assert.True(graph.IsAcyclic((from, to, edge) => edge == 0));
        }

        [Fact]
        public void Graph_EdgeToUnknownNodeThrows()
        {
            var graph = CreateGraph();
            Assert.Throws<ArgumentException>(() => graph.AddEdge("A", "X"));
            Assert.False(graph.ContainsEdge("A", "X"));
        }

        private static Graph<string, string, int> CreateGraph()
        {
            var graph = new Graph<string, string, int>(n => n);
            foreach (var node in new[] { "C", "B", "A" })
            {
                graph.AddNode(node);
            }
            return graph;
        }
    }
}
