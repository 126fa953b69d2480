/*
 * Reads settings entities, either one by category and name or all of them in a category, and
 * returns them as FluentEntity wrappers that share the entities client and load configuration.
 * Calls go through AsyncUtil.RunSync. A single lookup maps a null result to null. A category
 * lookup returns an empty list, not null, when the client returns null, returns no items, or
 * throws NotFoundException.
 */
using System.Collections.Generic;
using System.Linq;
using Dortenex.M.Framework.Essentials.LoadConfigurations;
using Dortenex.M.Sdk.Clients;
using Dortenex.M.Sdk.Contracts.Base;
using Dortenex.M.Sdk.Exceptions;
using Dortenex.M.Sdk.Fluent.Common;
using Dortenex.M.Sdk.Fluent.Models;
using Dortenex.M.Sdk.Utilities;

namespace Dortenex.M.Sdk.Fluent.Wrappers
{
    public class FluentSettings
    {
        private readonly ISettingsClient _settingsClient;
        private readonly IEntitiesClient _entitiesClient;
        private readonly IEntityLoadConfiguration _entityLoadConfiguration;

        public FluentSettings(ISettingsClient settingsClient, IEntitiesClient entitiesClient, IEntityLoadConfiguration entityLoadConfiguration)
        {
            SdkGuard.NotNull(nameof(settingsClient), settingsClient);
            SdkGuard.NotNull(nameof(entitiesClient), entitiesClient);
            SdkGuard.NotNull(nameof(entityLoadConfiguration), entityLoadConfiguration);

            _settingsClient = settingsClient;
            _entitiesClient = entitiesClient;
            _entityLoadConfiguration = entityLoadConfiguration;
        }

        public FluentEntity GetSetting(string category, string name)
        {
            // Category and name are passed straight to the client without guards here.
            IEntity entity = AsyncUtil.RunSync(() => _settingsClient.GetSettingAsync(category, name, _entityLoadConfiguration));

            return entity == null ? null : new FluentEntity(entity, _entitiesClient, _entityLoadConfiguration);
        }

        public IList<FluentEntity> GetSettingsForCategory(string category)
        {
            try
            {
                // Only NotFoundException from this call becomes an empty list; any other exception
                // propagates to the caller.
                IList<IEntity> settings = AsyncUtil.RunSync(() => _settingsClient.GetSettingsForCategoryAsync(category, _entityLoadConfiguration));

                // ToList builds all the wrappers at once, so the returned IList is fixed. For
                // example, three settings yield a list of three FluentEntity objects, and null or
                // zero settings yield a new empty list.
                return settings != null && settings.Any()
                    ? settings.Select(setting => new FluentEntity(setting, _entitiesClient, _entityLoadConfiguration)).ToList()
                    : new List<FluentEntity>();
            }
            catch (NotFoundException)
            {
                // If we can't find the specific category, there aren't any settings for
                // that category (yet). That's as good as a list of 0 settings.
                return new List<FluentEntity>();
            }
        }
    }
}
