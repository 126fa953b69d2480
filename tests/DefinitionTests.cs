/*
 * Checks how definitions are saved, found by name and by id, reloaded and deleted. It also checks
 * that edits to member groups and relations on a definition stay local until Save, and then shape
 * the entities that the factory creates. Each test reads back through a fresh definitions wrapper
 * or through the factory, so it sees only what reached the server.
 */
using System.Linq;
using Dortenex.M.Framework.Essentials.LoadOptions;
using Dortenex.M.Sdk.Contracts.Base;
using Xunit;

namespace Dortenex.M.Sdk.Fluent.Tests
{
    public class DefinitionTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test has its own fixture and server
        /// and nothing carries over between tests.
        /// </summary>
        private readonly Fixture _given = new Fixture();

        [Fact]
        public void DefinitionsAreSavedFoundReloadedAndDeleted()
        {
            var definitions = _given.Definitions;
            var asset = definitions.New("Asset");
            asset.DisplayTemplate = "{Title}";
            asset.Save();
            var tag = definitions.New("Tag").Save();

            Assert.Equal("{Title}", definitions.Get("Asset").DisplayTemplate);
            Assert.Equal("Tag", definitions.Get(tag.Id.Value).Name);
            Assert.Null(definitions.Get("Missing"));
            // GetMany is expected to leave out names with no definition and keep the order of
            // those found: Asset, Missing, Tag gives Asset, Tag.
            Assert.Equal(new[] { "Asset", "Tag" }, definitions.GetMany(new[] { "Asset", "Missing", "Tag" }).Select(d => d.Name));
            // No definition is saved with id 99, so only Tag comes back.
            Assert.Equal(new[] { "Tag" }, definitions.GetMany(new[] { tag.Id.Value, 99L }).Select(d => d.Name));
            // A new, unsaved wrapper for a name that is already saved is expected to take the
            // saved definition's id on Reload.
            Assert.Equal(asset.Id, definitions.New("Asset").Reload().Id);
            asset.Delete();
            Assert.Null(definitions.Get("Asset"));
        }

        [Fact]
        public void MemberGroupChangesStayLocalUntilSaveAndShapeNewEntities()
        {
            var asset = _given.Definitions.New("Asset").Save();

            // Obsolete is added and then removed by its lowercase name, so removal is expected to
            // ignore case, and only AssetToTag should reach a created entity.
            asset.NewMemberGroup("Tagging", g => g.AddRelationDefinition("AssetToTag", RelationRole.Parent, asset)
                                                  .AddRelationDefinition("Obsolete", RelationRole.Parent, asset)
                                                  .RemoveDefinition("obsolete"));

            // Before the second Save, the stored definition still has no member groups.
            Assert.Empty(_given.Definitions.Get("Asset").Object.MemberGroups);
            var entity = _given.Factory.Create(asset.Save()).Object;
            Assert.NotNull(entity.GetRelation<IParentToManyChildrenRelation>("AssetToTag"));
            Assert.Null(entity.GetRelation<IParentToManyChildrenRelation>("Obsolete"));
            // Deletion by name also ignores case: Extra is added and then removed, AssetToTag is
            // deleted, and one empty group, Tagging, is left after Save.
            asset.DeleteRelation("assettotag").NewMemberGroup("Extra").DeleteMemberGroup("extra").Save();
            Assert.Empty(Assert.Single(_given.Definitions.Get("Asset").Object.MemberGroups).MemberDefinitions);
        }

        [Fact]
        public void MemberGroupMatchesItsNameInAnyCase()
        {
            string seen = null;

            _given.Definitions.New("Asset")
                  .NewMemberGroup("Tagging")
                  .MemberGroup("TAGGING", g => seen = g.Name)
                  .MemberGroup("Missing", g => seen = "wrong");

            Assert.Equal("Tagging", seen);
        }

        [Fact]
        public void DeleteRelationRemovesOnlyTheFirstMatch()
        {
            var asset = _given.Definitions.New("Asset");

            asset.NewMemberGroup("First", g => g.AddRelationDefinition("Link", RelationRole.Parent, asset))
                 .NewMemberGroup("Second", g => g.AddRelationDefinition("Link", RelationRole.Parent, asset))
                 .DeleteRelation("link");

            // Both groups hold a relation named Link, and only the one in First is removed, which
            // gives member counts of 0 and 1.
            Assert.Equal(new[] { 0, 1 }, asset.Object.MemberGroups.Select(g => g.MemberDefinitions.Count));
        }
    }
}
