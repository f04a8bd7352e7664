using System;
using System.Collections.Generic;
using System.Linq;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.Organization.ViewModels.Fields;
using JalneTro.Shared.Enum;
using Xunit;

namespace JalneTro.Tests
{
    /// <summary>
    /// The field editors of the organisation unit, user and profile administration beneath their views: the
    /// groups and rows built from the field definitions, and what an edit does to the field it shows.
    /// </summary>
    public class AdministrationFieldTests
    {
        private const int German = 1031, EnglishUs = 1033, EnglishGb = 2057, Invariant = 127;

        private static FieldDefinition Definition(string fieldId, int row, int sort, FieldTypeEnum type, Dictionary<int, string> group, Dictionary<int, string> title = null, bool active = true)
            => new FieldDefinition { Id = Guid.NewGuid(), FieldId = fieldId, Row = row, Sort = sort, FieldType = type, Group = group, Title = title ?? new Dictionary<int, string>(), Active = active };

        private static FieldContainer Container(FieldDefinition definition, Field field = null)
        {
            field = field ?? new Field { Id = Guid.NewGuid(), LCID = German };
            field.FieldDefinitionId = definition.Id;
            field.FieldType = definition.FieldType;
            return new FieldContainer(field);
        }

        [Fact]
        public void ColumnIsGroupedByTheLocalizedGroupNamesWithRowsInDefinitionOrder()
        {
            var address = new Dictionary<int, string> { [German] = "Adresse", [EnglishUs] = "Address" };
            var street = Definition("Street", 0, 0, FieldTypeEnum.Text, address, new Dictionary<int, string> { [EnglishUs] = "Street" });
            var number = Definition("Number", 0, 1, FieldTypeEnum.Text, address);
            var phone = Definition("Phone", 1, 0, FieldTypeEnum.Checkbox, new Dictionary<int, string> { [EnglishGb] = "Contact" }, new Dictionary<int, string> { [German] = "Telefon", [EnglishUs] = " " });
            var retired = Definition("Fax", 2, 0, FieldTypeEnum.Text, new Dictionary<int, string> { [EnglishUs] = "Contact" }, active: false);
            var note = Definition("Note", 3, 0, FieldTypeEnum.Text, new Dictionary<int, string> { [Invariant] = "Other" });
            var definitions = new[] { note, retired, phone, number, street }.ToDictionary(x => x.Id);
            var containers = new[] { street, number, phone, note }.Select(d => Container(d)).ToList();

            var groups = FieldUIFactory.BuildGroupsForColumn(containers, definitions, German, EnglishUs, null, FieldUIFactory.Context.ForUsers, null, null);

            Assert.Equal(new[] { "Address", "Contact", "Other" }, groups.Select(g => g.Title));
            var streetRow = Assert.IsType<FieldTextRowViewModel>(Assert.Single(groups[0].Rows));
            Assert.Equal("Street", streetRow.Title);
            Assert.Same(containers[1], streetRow.SecondaryField.UnderlyingFieldContainer);
            var phoneRow = Assert.IsType<FieldCheckboxRowViewModel>(Assert.Single(groups[1].Rows));
            Assert.Equal("Phone", phoneRow.Title);
            Assert.Equal("Note", Assert.Single(groups[2].Rows).Title);
        }

        [Fact]
        public void ADefinitionInTheRowOfAnotherGroupStartsARowInItsOwnGroup()
        {
            var street = Definition("Street", 0, 0, FieldTypeEnum.Text, new Dictionary<int, string> { [German] = "Adresse" });
            var phone = Definition("Phone", 0, 1, FieldTypeEnum.Text, new Dictionary<int, string> { [German] = "Kontakt" });
            var definitions = new[] { street, phone }.ToDictionary(x => x.Id);
            var containers = new[] { street, phone }.Select(d => Container(d)).ToList();

            var groups = FieldUIFactory.BuildGroupsForColumn(containers, definitions, German, German, null, FieldUIFactory.Context.ForUsers, null, null);

            Assert.Equal(new[] { "Adresse", "Kontakt" }, groups.Select(g => g.Title));
            var phoneRow = Assert.IsType<FieldTextRowViewModel>(Assert.Single(groups[1].Rows));
            Assert.Same(containers[1], phoneRow.Field.UnderlyingFieldContainer);
        }

        [Fact]
        public void EditMakesAnInheritedFieldOwnAndTakingItBackRestoresTheInheritedValue()
        {
            var definition = Definition("Company", 0, 0, FieldTypeEnum.Text, new Dictionary<int, string>());
            var field = new Field { Id = Guid.NewGuid(), LCID = German, Text = "Muster AG", InheritedText = "Muster AG", Inherited = true, Level = 2 };
            var changes = 0;
            var editor = new FieldTextViewModel(() => changes++, Container(definition, field), definition, FieldUIFactory.Context.ForOrganizations, German, null);

            editor.Text = "Muster AG";
            Assert.Equal(0, changes);

            editor.Text = "Muster GmbH";
            Assert.Equal(("Muster GmbH", false, 0, SyncCommandEnum.Save, 1), (field.Text, field.Inherited, field.Level, field.Command, changes));
            Assert.False(editor.Inherited);

            editor.TransferFromFather();
            Assert.Equal(("Muster AG", true, SyncCommandEnum.Delete), (field.Text, field.Inherited, field.Command));
            Assert.Equal("Muster AG", editor.Text);
            Assert.True(editor.Inherited);

            editor.Lock();
            Assert.Equal((true, false, 0, SyncCommandEnum.Save), (field.Locked, field.Inherited, field.Level, field.Command));
            Assert.True(editor.Locked && !editor.LockedFromInheritedField);
            editor.Lock();
            Assert.False(field.Locked);
            Assert.Equal(4, changes);
        }

        [Theory]
        [InlineData(FieldUIFactory.Context.ForProfiles, false, false, true, false, false, false, true)]
        [InlineData(FieldUIFactory.Context.ForOrganizations, false, false, true, false, false, true, true)]
        [InlineData(FieldUIFactory.Context.ForOrganizations, false, true, true, false, false, true, false)]
        [InlineData(FieldUIFactory.Context.ForOrganizations, false, true, false, false, false, false, false)]
        [InlineData(FieldUIFactory.Context.ForUsers, true, true, true, false, false, false, false)]
        [InlineData(FieldUIFactory.Context.ForUsers, true, false, false, false, false, true, false)]
        [InlineData(FieldUIFactory.Context.ForUsers, false, false, true, true, false, true, false)]
        [InlineData(FieldUIFactory.Context.ForUsers, false, false, true, false, true, true, false)]
        public void WhatAFieldOffersDependsOnWhereItIsEditedAndWhereItsValueComesFrom(
            FieldUIFactory.Context context, bool locked, bool inherited, bool inheritedFromOwner, bool inDefaultLanguage, bool scheduled, bool canLock, bool canTakeOver)
        {
            var owner = Guid.NewGuid();
            var definition = Definition("Title", 0, 0, FieldTypeEnum.Checkbox, new Dictionary<int, string>());
            var field = new Field
            {
                Id = Guid.NewGuid(), LCID = inDefaultLanguage ? German : EnglishUs, Locked = locked, Inherited = inherited, IsScheduled = scheduled,
                OwnerId = owner, InheritedOwnerId = inheritedFromOwner ? owner : Guid.NewGuid()
            };
            var editor = new FieldCheckboxViewModel(null, Container(definition, field), context, German, null);

            Assert.Equal(canLock, editor.CanFieldBeLocked());
            Assert.Equal(canTakeOver, editor.CanFieldBeTransferedFromFather());
        }
    }
}
