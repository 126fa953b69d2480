// The library's one short example: every job of the fluent wrappers, run once over the in-memory
// stand-in of the Dortenex M SDK and server in stubs/, printing what each step returned.
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Dortenex.M.Base.Querying;
using Dortenex.M.Framework.Essentials.LoadConfigurations;
using Dortenex.M.Framework.Essentials.LoadOptions;
using Dortenex.M.Sdk.Fluent.Wrappers;
using Dortenex.M.Sdk.Stubs;

namespace Dortenex.M.Sdk.Fluent.Example
{
    internal static class Program
    {
        /// <summary>
        /// Only the query results are awaited; every other wrapper call in this method hands back
        /// its result directly.
        /// </summary>
        private static async Task Main()
        {
            // One server object serves as every client and as the entity factory, so what one
            // wrapper saves another finds. It draws definition ids and entity ids from one
            // counter, so entity ids continue after the definitions' ids.
            var server = new InMemoryServer();
            var english = CultureInfo.GetCultureInfo("en-US");
            var dutch = CultureInfo.GetCultureInfo("nl-NL");
            // The two cultures named here are the ones the per-culture Description values are set
            // in below.
            var configuration = new EntityLoadConfiguration(new CultureLoadOption(english, dutch));
            var definitions = new FluentEntityDefinitions(server);
            var factory = new FluentEntityFactory(server, server, configuration);

            // Entity definitions with a member group holding a relation definition between them.
            var asset = definitions.New("Asset");
            var tag = definitions.New("Tag");
            // The same relation name is defined on both sides. As parent here, an Asset entity
            // gets a relation with a Children list; as child on Tag, a Tag gets one with a Parents
            // list.
            asset.NewMemberGroup("Tagging", g => g.AddRelationDefinition("AssetToTag", RelationRole.Parent, tag,
                                                                         r => r.Cardinality = RelationCardinality.ManyToMany));
            asset.DisplayTemplate = "{Title}";
            asset.Save();
            // The child side must be ManyToMany too: with any other cardinality a Tag's relation
            // would hold a single parent and have no Parents list.
            tag.NewMemberGroup("Tagging", g => g.AddRelationDefinition("AssetToTag", RelationRole.Child, asset,
                                                                       r => r.Cardinality = RelationCardinality.ManyToMany))
               .Save();
            Console.WriteLine($"Definitions saved: Asset #{asset.Id} ({asset.DisplayTemplate}), Tag #{tag.Id}");
            // The server leaves out names that match no definition, so Missing drops out and the
            // GetMany part lists Asset, Tag.
            Console.WriteLine($"Get(\"Tag\"): #{definitions.Get("Tag").Id}; Get({asset.Id}): {definitions.Get(asset.Id.Value).Name}; "
                              + $"GetMany(Asset, Tag, Missing): {string.Join(", ", definitions.GetMany(new[] { "Asset", "Tag", "Missing" }).Select(d => d.Name))}");

            // Entities: plain and per-culture values, save, reload.
            var sunset = factory.Create("Asset")
                                .SetPropertyValue("Title", "Sunset")
                                .SetPropertyValue("Kind", "photo")
                                .SetPropertyValue("Rating", 4)
                                .SetPropertyValue("Description", english, "A sunset")
                                .SetPropertyValue("Description", dutch, "Een zonsondergang")
                                .Save();
            // The server stores this first save as version 1. It keeps each culture's Description
            // apart, so English and Dutch read back their own text.
            Console.WriteLine($"Asset saved: #{sunset.Id}, version {sunset.Version}, Title {sunset["Title"]}, "
                              + $"Description {sunset["Description", english]} / {sunset["Description", dutch]}");
            // This change stays local because the server stores nothing until Save. Reload below
            // brings back Sunset and drops Unsaved title.
            sunset["Title"] = "Unsaved title";
            sunset.Reload()
                  .GetPropertyValue<string>("Title", title => Console.WriteLine($"After Reload, Title is {title}"));

            // Relations: the asset's children are tags, the tag's parents are assets.
            var nature = factory.Create(tag).SetPropertyValue("Name", "Nature").Save();
            // Each side's relation lives on its own entity and is saved on its own. The server
            // does not copy the link to the other entity, so the tag's parent is added as well in
            // the next step.
            sunset.Children("AssetToTag", r => r.Children.Add(nature.Id.Value)).Save();
            nature.Parents("AssetToTag", r => r.Parents.Add(sunset.Id.Value)).Save();
            // Each save adds one to the stored version, so after this relation save the asset's
            // stored version is 2.
            sunset.Children("AssetToTag", r => Console.WriteLine($"Asset #{sunset.Id} children: {string.Join(", ", r.Children)}, version {sunset.Version}"));
            nature.Parents("AssetToTag", r => Console.WriteLine($"Tag #{nature.Id} parents: {string.Join(", ", r.Parents)}"));
            nature.Delete();
            // The server has removed the entity, so reloading finds nothing; the null-conditional
            // and fallback print null instead of failing.
            Console.WriteLine($"Tag deleted; reloaded: {nature.Reload().Object?.Id.ToString() ?? "null"}");

            // Querying: a filter on a property, sorted descending, then paged two at a time.
            factory.Create("Asset").SetPropertyValue("Title", "Harbour").SetPropertyValue("Kind", "photo").SetPropertyValue("Rating", 5).Save();
            factory.Create("Asset").SetPropertyValue("Title", "Logo").SetPropertyValue("Kind", "drawing").SetPropertyValue("Rating", 3).Save();
            factory.Create("Asset").SetPropertyValue("Title", "Forest").SetPropertyValue("Kind", "photo").SetPropertyValue("Rating", 2).Save();
            // The filter also checks the definition name, so entities of other definitions stay
            // out even if they had a Kind property.
            var photos = new FluentQueryableEntities(q => q.Where(e => e.DefinitionName == "Asset" && (string)e.Property("Kind") == "photo"),
                                                     server, server, configuration)
                .WithSorting("Rating", SortFieldType.Property, QuerySortOrder.Descending);
            // Sorted descending by rating, this prints Harbour (5), Sunset (4), Forest (2).
            Console.WriteLine($"Photos by rating: {string.Join(", ", (await photos.GetResults()).Select(e => $"{e["Title"]} ({e["Rating"]})"))}");
            // With two per page, the iterator yields Harbour and Sunset, then Forest. The next
            // read finds no entity, so MoveNext returns false and the loop ends.
            var pages = photos.WithTake(2).GetIterator();
            while (pages.MoveNext())
                Console.WriteLine($"Page: {string.Join(", ", pages.Current.Select(e => e["Title"]))}");

            // Users, user groups and passwords.
            definitions.New("User").Save();
            definitions.New("Usergroup").Save();
            var alice = factory.Create("User").SetPropertyValue("Username", "alice").Save();
            factory.Create("User").SetPropertyValue("Username", "bob").Save();
            var editors = factory.Create("Usergroup").SetPropertyValue("GroupName", "Editors").Save();
            var users = new FluentUsers(server, server);
            Console.WriteLine($"GetUser({alice.Id}): {users.GetUser(alice.Id.Value)["Username"]}; GetUser(\"bob\"): #{users.GetUser("bob").Id}; "
                              + $"GetUsers(alice, nobody, bob): {string.Join(", ", users.GetUsers(new[] { "alice", "nobody", "bob" }).Select(u => u["Username"]))}");
            Console.WriteLine($"GetUserGroup(\"Editors\"): #{users.GetUserGroup("Editors").Id}; GetUserGroup({editors.Id}): {users.GetUserGroup(editors.Id.Value)["GroupName"]}; "
                              + $"GetUserGroups({editors.Id}): {users.GetUserGroups(new[] { editors.Id.Value }).Count} found");
            var user = users.GetUser("alice");
            user.SetPassword("s3cret");
            // Passwords are kept apart from entities and read straight from the server; this
            // prints s3cret.
            Console.WriteLine($"Password after SetPassword: {server.GetPassword(alice.Id.Value)}");
            user.ResetPassword();
            // Resetting removes the stored password, so GetPassword gives null and the line prints
            // none.
            Console.WriteLine($"Password after ResetPassword: {server.GetPassword(alice.Id.Value) ?? "none"}");

            // Settings.
            definitions.New("Setting").Save();
            factory.Create("Setting").SetPropertyValue("Category", "Portal").SetPropertyValue("Name", "Theme").SetPropertyValue("Value", "dark").Save();
            factory.Create("Setting").SetPropertyValue("Category", "Portal").SetPropertyValue("Name", "Language").SetPropertyValue("Value", "en-US").Save();
            factory.Create("Setting").SetPropertyValue("Category", "Mail").SetPropertyValue("Name", "Sender").SetPropertyValue("Value", "noreply").Save();
            var settings = new FluentSettings(server, server, configuration);
            Console.WriteLine($"GetSetting(Portal, Theme): {settings.GetSetting("Portal", "Theme")["Value"]}");
            // Saved entities are kept ordered by id, so the Portal settings come in save order:
            // Theme=dark, Language=en-US.
            Console.WriteLine($"GetSettingsForCategory(Portal): {string.Join(", ", settings.GetSettingsForCategory("Portal").Select(s => $"{s["Name"]}={s["Value"]}"))}");
            // No setting has the category Unknown, and for such a category the settings client
            // throws NotFoundException.
            Console.WriteLine($"GetSettingsForCategory(Unknown): {settings.GetSettingsForCategory("Unknown").Count} settings");
        }
    }
}
