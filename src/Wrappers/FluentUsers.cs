using System.Collections.Generic;
using System.Linq;
using Dortenex.M.Sdk.Clients;
using Dortenex.M.Sdk.Fluent.Common;
using Dortenex.M.Sdk.Fluent.Models;
using Dortenex.M.Sdk.Utilities;
using Dortenex.M.Sdk.Contracts.Base;
using Dortenex.M.Framework.Essentials.LoadConfigurations;

namespace Dortenex.M.Sdk.Fluent.Wrappers
{
    /// <summary>
    ///     Wraps up <see cref="IUsersClient"/> and <see cref="IEntitiesClient"/> to provide 
    ///     a more Fluent entity operations. This class is the equivalent of <see cref="IUsersClient"/> 
    ///     and <see cref="IEntitiesClient"/> but with a more Fluent
    ///     experience.
    /// </summary>
    public class FluentUsers
    {
        /// <summary>
        /// Every call here blocks on the matching async client call through AsyncUtil.RunSync, so a
        /// caller waits until the server answers.
        /// </summary>
        private readonly IUsersClient _usersClient;
        private readonly IEntitiesClient _entitiesClient;
        private readonly IEntityLoadConfiguration _entityLoadConfiguration;

        /// <summary>
        /// All three arguments are required; the guards run before any field is assigned, so a
        /// failed guard leaves no half-built instance.
        /// </summary>
        public FluentUsers(IUsersClient usersClient, IEntitiesClient entitiesClient,
                            IEntityLoadConfiguration entityLoadConfiguration)
        {
            SdkGuard.NotNull(nameof(usersClient), usersClient);
            SdkGuard.NotNull(nameof(entitiesClient), entitiesClient);
            SdkGuard.NotNull(nameof(entityLoadConfiguration), entityLoadConfiguration);

            _usersClient = usersClient;
            _entitiesClient = entitiesClient;
            _entityLoadConfiguration = entityLoadConfiguration;
        }

        /// <summary>
        /// Without a load configuration, every fetch loads with EntityLoadConfiguration.Full.
        /// </summary>
        public FluentUsers(IUsersClient usersClient, IEntitiesClient entitiesClient)
            : this(usersClient, entitiesClient, EntityLoadConfiguration.Full) { }

        /// <summary>
        ///     Gets the <see cref="FluentUser"/> represented by the given <paramref name="id"/>.
        /// </summary>
        /// <param name="id">The user identifier.</param>
        /// <returns>The <see cref="FluentUser"/>, or <c>null</c> if not found.</returns>
        public FluentUser GetUser(long id)
        {
            SdkGuard.ValidId(nameof(id), id);

            // The id has been checked by SdkGuard.ValidId before any request is sent; a server
            // answer of null becomes a null result rather than an exception.
            IEntity entity = AsyncUtil.RunSync(() => _usersClient.GetUserAsync(id, _entityLoadConfiguration));
            if (entity == null)
                return null;

            // Users get both clients, while user groups below are wrapped with the entities client
            // only.
            return new FluentUser(entity, _entitiesClient, _usersClient);
        }

        /// <summary>
        ///     Gets the fluent user represented by the given username.
        /// </summary>
        /// <param name="username">The name of the user.</param>
        /// <returns>The <see cref="FluentUser"/>, or <c>null</c> if not found.</returns>
        public FluentUser GetUser(string username)
        {
            SdkGuard.NotNullOrWhiteSpace(nameof(username), username);

            IEntity entity = AsyncUtil.RunSync(() => _usersClient.GetUserAsync(username, _entityLoadConfiguration));
            if (entity == null)
                return null;

            return new FluentUser(entity, _entitiesClient, _usersClient);
        }

        /// <summary>
        ///     Gets the <see cref="FluentEntity"/> user group represented by the given user group name.
        /// </summary>
        /// <param name="groupName">The name of the user group.</param>
        /// <returns>The <see cref="FluentEntity"/>, or <c>null</c> if not found.</returns>
        public FluentEntity GetUserGroup(string groupName)
        {
            SdkGuard.NotNullOrWhiteSpace(nameof(groupName), groupName);

            // A null answer from the server is passed on as null, so callers must check the result
            // before chaining.
            IEntity entity = AsyncUtil.RunSync(() => _usersClient.GetUserGroupAsync(groupName, _entityLoadConfiguration));
            if (entity == null)
                return null;

            // The load configuration used for the fetch is not passed on, so a later Save or
            // Reload on this wrapper gets a null configuration.
            return new FluentEntity(entity, _entitiesClient);
        }

        /// <summary>
        ///     Gets the <see cref="FluentEntity"/> user group represented by the given user group identifier.
        /// </summary>
        /// <param name="id">The identifier of the user group.</param>
        /// <returns>The <see cref="FluentEntity"/>, or <c>null</c> if not found.</returns>
        public FluentEntity GetUserGroup(long id)
        {
            SdkGuard.ValidId(nameof(id), id);

            IEntity entity = AsyncUtil.RunSync(() => _usersClient.GetUserGroupAsync(id, _entityLoadConfiguration));
            if (entity == null)
                return null;

            return new FluentEntity(entity, _entitiesClient);
        }

        /// <summary>
        ///     Gets the user groups represented by the given <paramref name="groupNames"/>.
        /// </summary>
        /// <param name="groupNames">The names of the user groups to retrieve.</param>
        /// <returns>The user groups represented by the <paramref name="groupNames"/> if 
        /// any exists, empty list otherwise.</returns>
        public IList<FluentEntity> GetUserGroups(IEnumerable<string> groupNames)
        {
            // The sequence is enumerated once here, so a lazy source is not run again by the guard
            // and the request; an array is used as it is. A null argument fails at ToArray before
            // the guard runs.
            var groupNamesArray = groupNames as string[] ?? groupNames.ToArray();

            // Each name must be non-null and non-whitespace; one bad entry rejects the whole call
            // before any request.
            SdkGuard.NotNullOrWhiteSpaceEach(nameof(groupNames), groupNamesArray);

            IList<IEntity> entities = 
                AsyncUtil.RunSync(() => _usersClient.GetUserGroupsAsync(groupNamesArray, _entityLoadConfiguration));

            // Both a null and an empty server answer give a new empty list, never null.
            if (entities == null || !entities.Any())
                return Enumerable.Empty<FluentEntity>().ToList();

            // Null entries in the answer are dropped, so the result can hold fewer items than
            // names asked for, and its order follows the server answer.
            return
                entities.Where(i => i != null)
                        .Select(i => new FluentEntity(i, _entitiesClient)).ToList();
        }

        /// <summary>
        ///     Gets the user groups represented by the given <paramref name="ids"/>.
        /// </summary>
        /// <param name="ids">The identifiers of the user groups to retrieve.</param>
        /// <returns>The user groups represented by the <paramref name="ids"/> if 
        /// any exists, empty list otherwise.</returns>
        public IList<FluentEntity> GetUserGroups(IEnumerable<long> ids)
        {
            // Enumerated once, as for the names overload; an existing long[] is reused without
            // copying.
            var idsArray = ids as long[] ?? ids.ToArray();

            // Every id must pass SdkGuard.ValidIds before the request is sent.
            SdkGuard.ValidIds(nameof(ids), idsArray);

            IList<IEntity> entities =
                AsyncUtil.RunSync(() => _usersClient.GetUserGroupsAsync(idsArray, _entityLoadConfiguration));

            // A null or empty answer gives an empty list, never null.
            if (entities == null || !entities.Any())
                return Enumerable.Empty<FluentEntity>().ToList();

            // Null entries are skipped, so a missing group simply does not appear; the result
            // carries no placeholder for it.
            return
                entities.Where(i => i != null)
                        .Select(i => new FluentEntity(i, _entitiesClient)).ToList();
        }

        /// <summary>
        ///     Gets the users represented by the given <paramref name="usernames"/>.
        /// </summary>
        /// <param name="usernames">The names of the users to retrieve.</param>
        /// <returns>The users represented by the <paramref name="usernames"/> if 
        /// any exists, empty list otherwise.</returns>
        public IList<FluentUser> GetUsers(IEnumerable<string> usernames)
        {
            // Enumerated once so the guard and the request see the same names.
            var usernamesArray = usernames as string[] ?? usernames.ToArray();

            SdkGuard.NotNullOrWhiteSpaceEach(nameof(usernames), usernamesArray);

            // One request fetches all users; an empty or null answer becomes an empty list below.
            IList<IEntity> entities = AsyncUtil.RunSync(() => _usersClient.GetUsersAsync(usernamesArray, _entityLoadConfiguration));
            if (entities == null || !entities.Any())
                return Enumerable.Empty<FluentUser>().ToList();

            // Null entries are skipped, so the count can be smaller than the number of names
            // given.
            return
                entities.Where(i => i != null)
                        .Select(i => new FluentUser(i, _entitiesClient, _usersClient)).ToList();
        }

        /// <summary>
        ///     Gets the users represented by the given <paramref name="ids"/>.
        /// </summary>
        /// <param name="ids">The identifiers of the users to retrieve.</param>
        /// <returns>The users represented by the <paramref name="ids"/> if 
        /// any exists, empty list otherwise.</returns>
        public IList<FluentUser> GetUsers(IEnumerable<long> ids)
        {
            // Enumerated once; an existing long[] is reused as it is.
            long[] idsArray = ids as long[] ?? ids.ToArray();

            SdkGuard.ValidIds(nameof(ids), idsArray);

            // One request fetches all users by id with the shared load configuration.
            IList<IEntity> entities = AsyncUtil.RunSync(() => _usersClient.GetUsersAsync(idsArray, _entityLoadConfiguration));
            if (entities == null || !entities.Any())
                return Enumerable.Empty<FluentUser>().ToList();

            // Null entries are dropped, and each remaining user is wrapped with both clients.
            return
                entities.Where(i => i != null)
                        .Select(i => new FluentUser(i, _entitiesClient, _usersClient)).ToList();
        }
    }
}
