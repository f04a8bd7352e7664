using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.Core.Repository.DataTable;
using JalneTro.Shared.Enum;
using Xunit;

namespace JalneTro.Core.Tests
{
    /// <summary>
    /// Organization units built with their versions and inherited fields from the offline tables, by the (internal)
    /// builder that the repository's GetOrganizationUnitContainers calls; the tables are filled here, document language
    /// included, which the repository takes only from a sync.
    /// </summary>
    public class OrganizationUnitContainerTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "jt-units-" + Guid.NewGuid().ToString("N"));
        private readonly ObjectFileCache _cache;
        private readonly ProxyDataSet _dataSet;
        private readonly FieldDefinition _name = new FieldDefinition { Id = Guid.NewGuid(), FieldId = "Name", FieldType = FieldTypeEnum.Text, PartOf = FieldPartOfEnum.OrganizationUnit };

        public OrganizationUnitContainerTests()
        {
            _cache = new ObjectFileCache(_folder, false);
            _dataSet = new ProxyDataSet(_cache, null);
            _dataSet.Load();
            _dataSet.Languages.InsertOrUpdate(new Language { Id = Guid.NewGuid(), LCID = 1031, IsDocumentLanguage = true, IsDefaultDocumentLanguage = true });
            _dataSet.FieldDefinitions.InsertOrUpdate(_name);
        }

        public void Dispose()
        {
            _cache.Dispose();
            Directory.Delete(_folder, true);
        }

        private OrganizationUnit Unit(string title, OrganizationUnit parent, params (DateTime ValidFrom, string Text)[] versions)
        {
            var unit = new OrganizationUnit { Id = Guid.NewGuid(), Title = title, ParentId = parent?.Id, ChildIds = new List<Guid>() };
            _dataSet.OrganizationUnits.InsertOrUpdate(unit);
            foreach (var version in versions)
                _dataSet.Fields.InsertOrUpdate(new Field { Id = Guid.NewGuid(), FieldDefinitionId = _name.Id, OwnerId = unit.Id, LCID = 1031, Text = version.Text, ValidFrom = version.ValidFrom });
            return unit;
        }

        private List<OrganizationUnitContainer> Create(DateTime? dateOfVersion, params OrganizationUnit[] units)
        {
            var builder = typeof(ProxyDataSet).Assembly.GetType("JalneTro.Core.Repository.OrganizationUnitContainerBuilder");
            var create = builder.GetMethod("Create", new[] { typeof(ProxyDataSet), typeof(IEnumerable<Guid>), typeof(DateTime?) });
            return ((IEnumerable<OrganizationUnitContainer>)create.Invoke(null, new object[] { _dataSet, units.Select(u => u.Id).ToList(), dateOfVersion })).ToList();
        }

        [Fact]
        public void ABatchWithADateBuildsTheRequestedVersionOfAUnitThatIsAlsoAnAncestor()
        {
            var scheduled = DateTime.Today.AddYears(1);
            var root = Unit("Group", null);
            var company = Unit("Company", root, (new DateTime(2020, 1, 1), "Old Ltd"), (new DateTime(2021, 1, 1), "Current Ltd"), (scheduled, "Next Ltd"));
            var branch = Unit("Branch", company);

            var containers = Create(scheduled, branch, company);

            Assert.Equal("Current Ltd", containers[0].Fields.Single().Field.InheritedText);
            var field = containers[1].Fields.Single().Field;
            Assert.Equal("Next Ltd", field.Text);
            Assert.Equal(0, field.Level);
            Assert.True(field.IsScheduled);
            Assert.Equal(scheduled, containers[1].DateVersion);
        }
    }
}
