/*
 * Creates new entities, either from a definition name or from an existing FluentEntityDefinition,
 * and wraps each one as a FluentEntity. Both overloads pass the load configuration's
 * CultureLoadOption to the entity factory and run the async creation through AsyncUtil.RunSync.
 * The resulting wrapper gets the same entities client and load configuration held here.
 */
using Dortenex.M.Framework.Essentials.LoadConfigurations;
using Dortenex.M.Sdk.Clients;
using Dortenex.M.Sdk.Contracts.Base;
using Dortenex.M.Sdk.Factories;
using Dortenex.M.Sdk.Fluent.Common;
using Dortenex.M.Sdk.Fluent.Models;
using Dortenex.M.Sdk.Utilities;

namespace Dortenex.M.Sdk.Fluent.Wrappers
{
    public class FluentEntityFactory
    {
        private readonly IEntityFactory _entityFactory;
        private readonly IEntitiesClient _entitiesClient;
        /// <summary>
        /// Used twice per creation: its CultureLoadOption goes to the factory, and the whole
        /// configuration is handed to the new FluentEntity.
        /// </summary>
        private readonly IEntityLoadConfiguration _entityLoadConfiguration;

        public FluentEntityFactory(IEntityFactory entityFactory, IEntitiesClient entitiesClient, IEntityLoadConfiguration entityLoadConfiguration)
        {
            SdkGuard.NotNull(nameof(entityFactory), entityFactory);
            SdkGuard.NotNull(nameof(entitiesClient), entitiesClient);
            SdkGuard.NotNull(nameof(entityLoadConfiguration), entityLoadConfiguration);

            _entityFactory = entityFactory;
            _entitiesClient = entitiesClient;
            _entityLoadConfiguration = entityLoadConfiguration;
        }

        public FluentEntity Create(string definitionName)
        {
            SdkGuard.NotNullOrWhiteSpace(nameof(definitionName), definitionName);

            // Unlike the lookup wrappers, there is no null check here; whatever the factory
            // returns is wrapped.
            return new FluentEntity(
                AsyncUtil.RunSync<IEntity>(() => _entityFactory.CreateAsync(definitionName, _entityLoadConfiguration.CultureLoadOption)),
                _entitiesClient,
                _entityLoadConfiguration);
        }

        public FluentEntity Create(FluentEntityDefinition definition)
        {
            SdkGuard.NotNull(nameof(definition), definition);

            // The factory receives definition.Object, not the fluent wrapper itself.
            return new FluentEntity(
                AsyncUtil.RunSync<IEntity>(() => _entityFactory.CreateAsync(definition.Object, _entityLoadConfiguration.CultureLoadOption)),
                _entitiesClient,
                _entityLoadConfiguration);
        }
    }
}
