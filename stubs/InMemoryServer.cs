// Stand-in for the Dortenex M server behind the Dortenex M SDK: one in-memory object serving every client
// and the entity factory. It keeps copies, so a caller's change is stored only when it is saved, and
// every answer is a fresh copy. Load configurations are taken and not read.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Dortenex.M.Base.Querying;
using Dortenex.M.Base.Querying.Linq;
using Dortenex.M.Framework.Essentials.LoadConfigurations;
using Dortenex.M.Framework.Essentials.LoadOptions;
using Dortenex.M.Sdk.Clients;
using Dortenex.M.Sdk.Contracts.Base;
using Dortenex.M.Sdk.Contracts.Querying.Generic;
using Dortenex.M.Sdk.Exceptions;
using Dortenex.M.Sdk.Factories;
using Dortenex.M.Sdk.Models.Base;

namespace Dortenex.M.Sdk.Stubs
{
    public class InMemoryServer : IEntitiesClient, IEntityDefinitionsClient, IEntityFactory, IUsersClient,
                                  ISettingsClient, IQueryingClient
    {
        /// <summary>
        /// Users, user groups and settings are entities of these definitions, found by these properties.
        /// </summary>
        public const string UserDefinition = "User";
        public const string UsernameProperty = "Username";
        public const string UserGroupDefinition = "Usergroup";
        public const string GroupNameProperty = "GroupName";
        public const string SettingDefinition = "Setting";
        public const string CategoryProperty = "Category";
        public const string SettingNameProperty = "Name";

        /// <summary>
        /// The page size of an iterator whose query has no Take.
        /// </summary>
        private const int DefaultPageSize = 50;

        private readonly SortedDictionary<long, Entity> _entities = new SortedDictionary<long, Entity>();
        private readonly Dictionary<long, EntityDefinition> _definitions = new Dictionary<long, EntityDefinition>();
        private readonly Dictionary<long, string> _passwords = new Dictionary<long, string>();
        private long _lastId;

        public Task<long> SaveAsync(IEntity entity)
        {
            var copy = ((Entity)entity).Copy();
            copy.Id ??= ++_lastId;
            copy.Version++;
            _entities[copy.Id.Value] = copy;
            return Task.FromResult(copy.Id.Value);
        }

        public Task<IEntity> GetAsync(long id, IEntityLoadConfiguration loadConfiguration)
        {
            return Copy(_entities.GetValueOrDefault(id));
        }

        public Task<IEntity> GetAsync(string identifier, IEntityLoadConfiguration loadConfiguration)
        {
            return Copy(_entities.Values.FirstOrDefault(e => identifier != null && e.Identifier == identifier));
        }

        Task IEntitiesClient.DeleteAsync(long id)
        {
            _entities.Remove(id);
            return Task.CompletedTask;
        }

        public Task<long> SaveAsync(IEntityDefinition definition)
        {
            var copy = ((EntityDefinition)definition).Copy();
            copy.Id ??= ++_lastId;
            _definitions[copy.Id.Value] = copy;
            return Task.FromResult(copy.Id.Value);
        }

        public Task<IEntityDefinition> GetAsync(long id)
        {
            return Task.FromResult<IEntityDefinition>(_definitions.GetValueOrDefault(id)?.Copy());
        }

        public Task<IEntityDefinition> GetAsync(string name)
        {
            return Task.FromResult<IEntityDefinition>(DefinitionNamed(name)?.Copy());
        }

        public Task<IList<IEntityDefinition>> GetManyAsync(IEnumerable<string> names)
        {
            return CopyAll(names.Select(DefinitionNamed));
        }

        public Task<IList<IEntityDefinition>> GetManyAsync(IEnumerable<long> ids)
        {
            return CopyAll(ids.Select(id => _definitions.GetValueOrDefault(id)));
        }

        Task IEntityDefinitionsClient.DeleteAsync(long id)
        {
            _definitions.Remove(id);
            return Task.CompletedTask;
        }

        public Task<IEntity> CreateAsync(string definitionName, CultureLoadOption cultureLoadOption)
        {
            var definition = DefinitionNamed(definitionName)
                             ?? throw new NotFoundException($"No entity definition is named '{definitionName}'.");
            return CreateAsync(definition, cultureLoadOption);
        }

        public Task<IEntity> CreateAsync(IEntityDefinition definition, CultureLoadOption cultureLoadOption)
        {
            var relations = definition.MemberGroups
                                      .SelectMany(mg => mg.MemberDefinitions)
                                      .OfType<RelationDefinition>()
                                      .Select(Relation.For)
                                      .ToList();
            return Task.FromResult<IEntity>(new Entity(definition.Name, cultureLoadOption.Cultures, relations));
        }

        public Task<IEntity> GetUserAsync(long id, IEntityLoadConfiguration loadConfiguration)
        {
            return Copy(ById(UserDefinition, id));
        }

        public Task<IEntity> GetUserAsync(string username, IEntityLoadConfiguration loadConfiguration)
        {
            return Copy(Find(UserDefinition, UsernameProperty, username).FirstOrDefault());
        }

        public Task<IList<IEntity>> GetUsersAsync(IEnumerable<long> ids, IEntityLoadConfiguration loadConfiguration)
        {
            return CopyAll(ids.Select(id => ById(UserDefinition, id)));
        }

        public Task<IList<IEntity>> GetUsersAsync(IEnumerable<string> usernames, IEntityLoadConfiguration loadConfiguration)
        {
            return CopyAll(usernames.Select(name => Find(UserDefinition, UsernameProperty, name).FirstOrDefault()));
        }

        public Task<IEntity> GetUserGroupAsync(long id, IEntityLoadConfiguration loadConfiguration)
        {
            return Copy(ById(UserGroupDefinition, id));
        }

        public Task<IEntity> GetUserGroupAsync(string groupName, IEntityLoadConfiguration loadConfiguration)
        {
            return Copy(Find(UserGroupDefinition, GroupNameProperty, groupName).FirstOrDefault());
        }

        public Task<IList<IEntity>> GetUserGroupsAsync(IEnumerable<long> ids, IEntityLoadConfiguration loadConfiguration)
        {
            return CopyAll(ids.Select(id => ById(UserGroupDefinition, id)));
        }

        public Task<IList<IEntity>> GetUserGroupsAsync(IEnumerable<string> groupNames, IEntityLoadConfiguration loadConfiguration)
        {
            return CopyAll(groupNames.Select(name => Find(UserGroupDefinition, GroupNameProperty, name).FirstOrDefault()));
        }

        public Task SetPasswordAsync(long userId, string password)
        {
            _passwords[ExistingUser(userId)] = password;
            return Task.CompletedTask;
        }

        public Task ResetPasswordAsync(long userId)
        {
            _passwords.Remove(ExistingUser(userId));
            return Task.CompletedTask;
        }

        /// <summary>
        /// The password last set for a user, or null when it has none or it was reset.
        /// </summary>
        public string GetPassword(long userId)
        {
            return _passwords.GetValueOrDefault(userId);
        }

        public Task<IEntity> GetSettingAsync(string category, string name, IEntityLoadConfiguration loadConfiguration)
        {
            return Copy(Find(SettingDefinition, CategoryProperty, category)
                            .FirstOrDefault(s => Equals(s.GetPropertyValue(SettingNameProperty), name)));
        }

        public Task<IList<IEntity>> GetSettingsForCategoryAsync(string category, IEntityLoadConfiguration loadConfiguration)
        {
            var settings = Find(SettingDefinition, CategoryProperty, category).ToList();
            if (settings.Count == 0)
                throw new NotFoundException($"No setting has the category '{category}'.");

            return CopyAll(settings);
        }

        public Task<QueryResult<IEntity>> QueryAsync(Query query, IEntityLoadConfiguration loadConfiguration)
        {
            return Task.FromResult(Run(query, query.Skip ?? 0, query.Take));
        }

        public IQueryIterator<IEntity> CreateEntityIterator(Query query, IEntityLoadConfiguration loadConfiguration)
        {
            return new EntityIterator(this, query);
        }

        /// <summary>
        /// Runs the query's LINQ function over the saved entities, sorts by its keys in order, then skips
        /// and takes.
        /// </summary>
        private QueryResult<IEntity> Run(Query query, int skip, int? take)
        {
            IEnumerable<Entity> found = query.Filter(new QueryableEntities<IQueryableEntity>(_entities.Values)).Cast<Entity>();
            IOrderedEnumerable<Entity> sorted = null;
            foreach (var sorting in query.Sorting ?? Enumerable.Empty<Sorting>())
            {
                Func<Entity, object> key = e => SortKey(e, sorting);
                if (sorting.Order == QuerySortOrder.Descending)
                    sorted = sorted == null ? found.OrderByDescending(key) : sorted.ThenByDescending(key);
                else
                    sorted = sorted == null ? found.OrderBy(key) : sorted.ThenBy(key);
            }

            found = (sorted ?? found).Skip(skip);
            if (take != null)
                found = found.Take(take.Value);

            return new QueryResult<IEntity> { Items = found.Select(e => (IEntity)e.Copy()).ToList() };
        }

        private static object SortKey(Entity entity, Sorting sorting)
        {
            if (sorting.FieldType == SortFieldType.System)
                return typeof(Entity).GetProperty(sorting.Field, BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance)
                                     ?.GetValue(entity);

            return sorting.Culture == null
                ? entity.GetPropertyValue(sorting.Field)
                : entity.GetPropertyValue(sorting.Field, CultureInfo.GetCultureInfo(sorting.Culture));
        }

        private EntityDefinition DefinitionNamed(string name)
        {
            return _definitions.Values.FirstOrDefault(d => d.Name == name);
        }

        private Entity ById(string definitionName, long id)
        {
            var entity = _entities.GetValueOrDefault(id);
            return entity?.DefinitionName == definitionName ? entity : null;
        }

        private IEnumerable<Entity> Find(string definitionName, string property, object value)
        {
            return _entities.Values.Where(e => e.DefinitionName == definitionName && Equals(e.GetPropertyValue(property), value));
        }

        private long ExistingUser(long userId)
        {
            return ById(UserDefinition, userId) == null
                ? throw new NotFoundException($"No user has the id {userId}.")
                : userId;
        }

        private static Task<IEntity> Copy(Entity entity)
        {
            return Task.FromResult<IEntity>(entity?.Copy());
        }

        private static Task<IList<IEntity>> CopyAll(IEnumerable<Entity> entities)
        {
            return Task.FromResult<IList<IEntity>>(entities.Select(e => (IEntity)e?.Copy()).ToList());
        }

        private static Task<IList<IEntityDefinition>> CopyAll(IEnumerable<EntityDefinition> definitions)
        {
            return Task.FromResult<IList<IEntityDefinition>>(definitions.Where(d => d != null)
                                                                        .Select(d => (IEntityDefinition)d.Copy())
                                                                        .ToList());
        }

        /// <summary>
        /// Pages through a query: Take entities a page, or DefaultPageSize when Take is null. The query
        /// is read again at each page, so a change made to it meanwhile is seen.
        /// </summary>
        private class EntityIterator : IQueryIterator<IEntity>
        {
            private readonly InMemoryServer _server;
            private readonly Query _query;
            private int _read;

            public EntityIterator(InMemoryServer server, Query query)
            {
                _server = server;
                _query = query;
            }

            public QueryResult<IEntity> Current { get; private set; }

            public Task<bool> MoveNextAsync()
            {
                var page = _server.Run(_query, (_query.Skip ?? 0) + _read, _query.Take ?? DefaultPageSize);
                if (page.Items.Count == 0)
                    return Task.FromResult(false);

                Current = page;
                _read += page.Items.Count;
                return Task.FromResult(true);
            }
        }
    }
}
