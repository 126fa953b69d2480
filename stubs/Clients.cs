// Stand-in for the Dortenex M SDK (its async clients and the entity factory), written from their callers.
using System.Collections.Generic;
using System.Threading.Tasks;
using Dortenex.M.Base.Querying;
using Dortenex.M.Framework.Essentials.LoadConfigurations;
using Dortenex.M.Framework.Essentials.LoadOptions;
using Dortenex.M.Sdk.Contracts.Base;
using Dortenex.M.Sdk.Contracts.Querying.Generic;

namespace Dortenex.M.Sdk.Clients
{
    public interface IEntitiesClient
    {
        Task<long> SaveAsync(IEntity entity);
        Task<IEntity> GetAsync(long id, IEntityLoadConfiguration loadConfiguration);
        Task<IEntity> GetAsync(string identifier, IEntityLoadConfiguration loadConfiguration);
        Task DeleteAsync(long id);
    }

    public interface IEntityDefinitionsClient
    {
        Task<long> SaveAsync(IEntityDefinition definition);
        Task<IEntityDefinition> GetAsync(long id);
        Task<IEntityDefinition> GetAsync(string name);
        Task<IList<IEntityDefinition>> GetManyAsync(IEnumerable<string> names);
        Task<IList<IEntityDefinition>> GetManyAsync(IEnumerable<long> ids);
        Task DeleteAsync(long id);
    }

    public interface IUsersClient
    {
        Task<IEntity> GetUserAsync(long id, IEntityLoadConfiguration loadConfiguration);
        Task<IEntity> GetUserAsync(string username, IEntityLoadConfiguration loadConfiguration);
        Task<IList<IEntity>> GetUsersAsync(IEnumerable<long> ids, IEntityLoadConfiguration loadConfiguration);
        Task<IList<IEntity>> GetUsersAsync(IEnumerable<string> usernames, IEntityLoadConfiguration loadConfiguration);
        Task<IEntity> GetUserGroupAsync(long id, IEntityLoadConfiguration loadConfiguration);
        Task<IEntity> GetUserGroupAsync(string groupName, IEntityLoadConfiguration loadConfiguration);
        Task<IList<IEntity>> GetUserGroupsAsync(IEnumerable<long> ids, IEntityLoadConfiguration loadConfiguration);
        Task<IList<IEntity>> GetUserGroupsAsync(IEnumerable<string> groupNames, IEntityLoadConfiguration loadConfiguration);
        Task ResetPasswordAsync(long userId);
        Task SetPasswordAsync(long userId, string password);
    }

    public interface ISettingsClient
    {
        Task<IEntity> GetSettingAsync(string category, string name, IEntityLoadConfiguration loadConfiguration);

        /// <summary>
        /// Throws NotFoundException when no setting has that category.
        /// </summary>
        Task<IList<IEntity>> GetSettingsForCategoryAsync(string category, IEntityLoadConfiguration loadConfiguration);
    }

    public interface IQueryingClient
    {
        Task<QueryResult<IEntity>> QueryAsync(Query query, IEntityLoadConfiguration loadConfiguration);
        IQueryIterator<IEntity> CreateEntityIterator(Query query, IEntityLoadConfiguration loadConfiguration);
    }
}

namespace Dortenex.M.Sdk.Factories
{
    public interface IEntityFactory
    {
        Task<IEntity> CreateAsync(string definitionName, CultureLoadOption cultureLoadOption);
        Task<IEntity> CreateAsync(IEntityDefinition definition, CultureLoadOption cultureLoadOption);
    }
}
