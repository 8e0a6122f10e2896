/*
 * Checks that the FindItem extension flattens a tree depth first, each node before its children,
 * and treats a node whose Children is null as a leaf.
 */
using System.Linq;
using Selvivik.Common.Helper;
using Xunit;

namespace Selvivik.Tests
{
    public class LinqExtensionsTests
    {
        private class Node
        {
            public string Name;
            public Node[] Children;
        }

        [Fact]
        public void FindItem_WalksDepthFirst_AndTreatsNullChildrenAsLeaves()
        {
            var tree = new[]
            {
                new Node { Name = "a", Children = new[] { new Node { Name = "a1" }, new Node { Name = "a2", Children = new[] { new Node { Name = "a21" } } } } },
                new Node { Name = "b" }
            };

            // The selector returns each node's Children array; a1, a21 and b leave it null and
            // still appear in the result.
            var names = tree.FindItem(n => n.Children).Select(n => n.Name).ToArray();

            Assert.Equal(new[] { "a", "a1", "a2", "a21", "b" }, names);
        }
    }
}
