/*
 * Exercises the entity wrapper that the factory builds: plain and per-culture values, callbacks
 * that read values back, reload, delete, argument checks and the relation callbacks for each
 * relation kind. Reads are chained because each call hands a value to its callback and then
 * returns the entity. The relation tests share one definition that holds one relation of each
 * kind, so each callback can be checked against the kind it belongs to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dortenex.M.Framework.Essentials.LoadOptions;
using Dortenex.M.Sdk.Exceptions;
using Dortenex.M.Sdk.Fluent.Models;
using Xunit;

namespace Dortenex.M.Sdk.Fluent.Tests
{
    public class EntityTests
    {
        private readonly Fixture _given = new Fixture();

        [Fact]
        public void SaveStoresPlainAndCultureValuesAndDeleteRemovesTheEntity()
        {
            _given.Definitions.New("Asset").Save();
            var entity = _given.Factory.Create("Asset")
                               .SetPropertyValue("Rating", "4")
                               .SetPropertyValue("Title", Fixture.English, "Sunset");
            // The indexer is a second way to set a plain value, and it is read back through the
            // indexer below.
            entity["Kind"] = "photo";

            entity.Save();

            int rating = 0;
            string title = null;
            // Rating was stored as the string "4" and is expected to come back as the int 4.
            entity.GetPropertyValue<int>("Rating", value => rating = value)
                  .GetPropertyValue<string>("Title", Fixture.English, value => title = value);
            Assert.False(entity.IsNew);
            // One save of a new entity is expected to leave its version at 1.
            Assert.Equal(1, entity.Version);
            Assert.Equal("photo", entity["Kind"]);
            Assert.Equal((4, "Sunset"), (rating, title));
            entity.Delete();
            // Once the entity is deleted, Reload is expected to find nothing and leave Object null
            // instead of throwing.
            Assert.Null(entity.Reload().Object);
        }

        [Fact]
        public void ReloadDropsUnsavedChangesAndFindsAnUnsavedEntityByIdentifier()
        {
            var saved = _given.Save("Asset", ("Title", "Sunset"));
            saved.Identifier = "asset-1";
            // Save returns the entity, so the change to Title is made after the save and is never
            // stored.
            saved.Save()["Title"] = "Changed";

            Assert.Equal("Sunset", saved.Reload()["Title"]);
            var unsaved = _given.Factory.Create("Asset");
            unsaved.Identifier = "asset-1";
            // The unsaved entity has no id, so Reload is expected to find the saved one through
            // the identifier asset-1 and take its id.
            Assert.Equal(saved.Id, unsaved.Reload().Id);
        }

        [Fact]
        public void DeleteOfAnUnsavedEntitySendsNothing()
        {
            _given.Definitions.New("Asset").Save();
            var entity = _given.Factory.Create("Asset");

            // Record.Exception gives null when the call does not throw, so this checks that Delete
            // on a never-saved entity does not fail.
            Assert.Null(Record.Exception(entity.Delete));
        }

        [Fact]
        public void BlankNamesAndIdsOfZeroAreRefusedBeforeAnyRequest()
        {
            // Each of these calls is expected to fail its argument checks. A list is refused as a
            // whole when any single name in it is blank or any id is zero.
            Assert.Throws<ArgumentException>(() => _given.Factory.Create(" "));
            Assert.Throws<ArgumentException>(() => _given.Definitions.Get(" "));
            Assert.Throws<ArgumentOutOfRangeException>(() => _given.Definitions.Get(0));
            Assert.Throws<ArgumentException>(() => _given.Definitions.GetMany(new[] { "Asset", "" }));
            Assert.Throws<ArgumentOutOfRangeException>(() => _given.Definitions.GetMany(new long[] { 1, 0 }));
        }

        [Fact]
        public void AServerFailureReachesTheCallerAsItself()
        {
            // No definition named Missing was saved, so the server's NotFoundException is expected
            // to reach the caller unwrapped.
            Assert.Throws<NotFoundException>(() => _given.Factory.Create("Missing"));
        }

        [Fact]
        public void WhatTheRelationDelegatesSetIsKeptBySave()
        {
            // Each callback sets ids on the relation of its own kind, and Save is expected to
            // store all four.
            var entity = _given.Factory.Create(DefinitionWithEveryRelationKind());

            entity.Children("Children", r => r.Children.Add(7))
                  .Child("Child", r => r.Child = 8)
                  .Parents("Parents", r => r.Parents.Add(9))
                  .Parent("Parent", r => r.Parent = 10)
                  .Save();

            var ids = new List<object>();
            entity.Children("Children", r => ids.AddRange(r.Children.Cast<object>()))
                  .Child("Child", r => ids.Add(r.Child))
                  .Parents("Parents", r => ids.AddRange(r.Parents.Cast<object>()))
                  .Parent("Parent", r => ids.Add(r.Parent));
            // Ids come back as long values, hence 7L to 10L. Cast<object> boxes the ids of the
            // list relations so that they compare as objects.
            Assert.Equal(new object[] { 7L, 8L, 9L, 10L }, ids);
        }

        [Fact]
        public void EachRelationDelegateRunsOnlyOnARelationOfItsKind()
        {
            var entity = _given.Factory.Create(DefinitionWithEveryRelationKind());
            var ran = new List<string>();

            // Every name goes to all four callbacks. Only the callback whose kind matches runs,
            // and Missing runs none, so four entries are expected.
            foreach (var name in new[] { "Children", "Child", "Parents", "Parent", "Missing" })
                entity.Children(name, r => ran.Add("Children:" + name))
                      .Child(name, r => ran.Add("Child:" + name))
                      .Parents(name, r => ran.Add("Parents:" + name))
                      .Parent(name, r => ran.Add("Parent:" + name));

            Assert.Equal(new[] { "Children:Children", "Child:Child", "Parents:Parents", "Parent:Parent" }, ran);
        }

        /// <summary>
        /// One relation of each kind, each named after the kind that its role and cardinality pick.
        /// </summary>
        private FluentEntityDefinition DefinitionWithEveryRelationKind()
        {
            // Children and Child both take the Parent role and differ in cardinality (many to many
            // against one to one). Parents and Parent take the Child role, and Parent keeps its
            // default cardinality.
            var definition = _given.Definitions.New("Asset");
            return definition.NewMemberGroup("Links", g => g
                .AddRelationDefinition("Children", RelationRole.Parent, definition, r => r.Cardinality = RelationCardinality.ManyToMany)
                .AddRelationDefinition("Child", RelationRole.Parent, definition, r => r.Cardinality = RelationCardinality.OneToOne)
                .AddRelationDefinition("Parents", RelationRole.Child, definition, r => r.Cardinality = RelationCardinality.ManyToMany)
                .AddRelationDefinition("Parent", RelationRole.Child, definition))
                .Save();
        }
    }
}
