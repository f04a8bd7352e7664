using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalneTro.Shared.Enum;
using JalneTro.Shared.Repository;
using Xunit;

namespace JalneTro.Shared.Tests
{
    public class SnippetContainerTests
    {
        private class Permission : IPermission
        {
            public string SID { get; set; }
            public bool HasModifyPermission { get; set; }
            public bool HasUsingPermission { get; set; }
        }

        private class Group : ISnippetGroup
        {
            public int Sort { get; set; }
            public Guid Id { get; } = Guid.NewGuid();
            public Guid? ParentId { get; set; }
            public string Usage { get; set; }
            public IEnumerable<IPermission> Permissions { get; set; } = new IPermission[0];
        }

        private class Snippet : ISnippet
        {
            public int Sort { get; set; }
            public Guid Id { get; } = Guid.NewGuid();
            public Guid SnippetGroupId { get; set; }
            public Guid SnippetId { get; } = Guid.NewGuid();
            public IEnumerable<IPermission> Permissions { get; set; } = new IPermission[0];
            public bool IsAutoText => AutoTextName != null;
            public string AutoTextName { get; set; }
        }

        private class Data : ISnippetData
        {
            public int LCID { get; set; }
            public SnippetType Type { get; set; }
            public string BlobEncoding { get; set; }
            public Guid SnippetId { get; set; }
            public Task<byte[]> GetBlobBinaryDataAsync() => Task.FromResult(new byte[0]);
        }

        private readonly Group privateRoot = new Group { Usage = "Private" };
        private readonly Group publicRoot = new Group { Usage = "Public" };
        private readonly Group sub;
        private readonly Snippet greet, greetAll, plain;

        public SnippetContainerTests()
        {
            sub = new Group { Usage = "Public", ParentId = publicRoot.Id, Sort = 2, Permissions = new[] { new Permission { SID = "S-1", HasModifyPermission = true } } };
            greet = new Snippet { SnippetGroupId = privateRoot.Id, AutoTextName = "Greet" };
            greetAll = new Snippet { SnippetGroupId = sub.Id, AutoTextName = "GreetAll" };
            plain = new Snippet { SnippetGroupId = publicRoot.Id, Sort = 1 };
        }

        private SnippetContainer<Data, Snippet, Group> Container(params string[] sids)
        {
            return new SnippetContainer<Data, Snippet, Group>(new[] { greet, greetAll, plain }, new[] { privateRoot, publicRoot, sub },
                new[] { new Data { SnippetId = plain.Id, LCID = 1031 } }, new[] { greet.SnippetId }, false, false, Guid.Empty, new HashSet<string>(sids));
        }

        [Fact]
        public void SnippetsAreFoundByAutoTextGroupAndData()
        {
            var container = Container();

            Assert.Equal(new[] { "greet", "greetall" }, container.GetPossibleAutoTextNames("gre"));
            Assert.Same(greet, container.GetSnippetByAutoText("greet"));
            Assert.Equal(8, container.MaxAutoTextNameLength);
            Assert.True(container.IsFavorite(greet.Id));
            Assert.Equal(1031, container.GetDataForSnippet(plain.Id).Single().LCID);
            Assert.Equal(new[] { sub }, container.GetSubGroups(publicRoot.Id));

            // One tree per usage with a root; groups and snippets ordered by Sort.
            var trees = container.ConvertHierarchy<string, List<string>, object>(
                s => (s.AutoTextName != null, s.AutoTextName), g => new List<string> { g.Usage }, (g, item) => g.Add(item is List<string> l ? "[" + string.Join(",", l) + "]" : (string)item)).ToList();
            Assert.Equal(new[] { "Private,Greet", "Public,[Public,GreetAll]" }, trees.Select(t => string.Join(",", t)));
        }

        [Fact]
        public void WriteRightsFollowUsageAndInheritedPermissions()
        {
            Assert.True(Container().CanWriteSnippet(greet.Id));
            Assert.True(Container("S-1").CanWriteSnippet(greetAll.Id));
            Assert.False(Container("S-2").CanWriteSnippet(greetAll.Id));
            Assert.False(Container("S-1").CanWriteSnippet(plain.Id));
        }

        [Fact]
        public void RemovingAHierarchyDropsItsSnippetsAndAutoTexts()
        {
            var container = Container();

            container.RemoveHierarchy(sub);

            Assert.Null(container.GetSnippet(greetAll.Id));
            Assert.Equal(new[] { "greet" }, container.GetPossibleAutoTextNames("g"));
            Assert.Equal(5, container.MaxAutoTextNameLength);
        }

        [Fact]
        public void SnippetInAMissingGroupIsRejected()
        {
            var orphan = new Snippet { SnippetGroupId = Guid.NewGuid() };

            Assert.Throws<NotSupportedException>(() => new SnippetContainer<Data, Snippet, Group>(new[] { orphan }, new[] { privateRoot }, new Data[0], new Guid[0], false, false, Guid.Empty, new HashSet<string>()));
        }
    }
}
