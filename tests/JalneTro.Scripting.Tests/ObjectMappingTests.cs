using System;
using JalneTro.Scripting.Mapping.ObjectMapping;
using Xunit;

namespace JalneTro.Scripting.Tests
{
    public class ObjectMappingTests
    {
        public class Item { public string Label { get; set; } public string Code { get; set; } }
        public class Child { public string City { get; set; } }
        public class Target
        {
            public string Name { get; set; }
            public int Count { get; set; }
            public DateTime When { get; set; }
            public Child Child { get; set; }
            public Item[] Items { get; set; }
        }

        [Fact]
        public void MappingFunction_WritesPathsCreatingObjectsAndArrays()
        {
            var map = new AutoPropertyMappingFunction<Target>();
            var target = new Target();

            map.MappingFunction("Name", "Anna", target);
            map.MappingFunction("Count", "5", target);
            map.MappingFunction("Child.City", "Bern", target);
            map.MappingFunction("Items[1].Label", "second", target);
            map.MappingFunction("Items[].Label", "appended", target);
            map.MappingFunction("Items.Length", "4", target);

            Assert.Equal("Anna", target.Name);
            Assert.Equal(5, target.Count);
            Assert.Equal("Bern", target.Child.City);
            Assert.Equal(4, target.Items.Length);
            Assert.Null(target.Items[0]);
            Assert.Equal("second", target.Items[1].Label);
            Assert.Equal("appended", target.Items[2].Label);
        }

        [Fact]
        public void MappingFunction_KeepsEarlierPropertiesOfAnArrayElement()
        {
            var map = new AutoPropertyMappingFunction<Target>();
            var target = new Target();

            map.MappingFunction("Items[0].Label", "first", target);
            map.MappingFunction("Items[0].Code", "A1", target);

            Assert.Equal(new[] { "first", "A1" }, new[] { target.Items[0].Label, target.Items[0].Code });
        }

        [Theory]
        [InlineData("Nope", typeof(ArgumentException))]
        [InlineData("When.Day", typeof(InvalidOperationException))]
        public void MappingFunction_RejectsUnknownAndValueTypeIntermediate(string path, Type exception)
        {
            Assert.Throws(exception, () => new AutoPropertyMappingFunction<Target>().MappingFunction(path, "1", new Target()));
        }
    }
}
