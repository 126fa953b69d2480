/*
 * Wraps an entity definitions client to look up definitions by name or id, singly or in bulk, or
 * to start a new one locally. Each result comes back as a FluentEntityDefinition bound to the same
 * client. Every lookup runs the client's async call through AsyncUtil.RunSync, so callers get
 * plain values rather than tasks. Single lookups return null when the client returns null, and
 * bulk lookups return an empty sequence in that case.
 */
using System.Collections.Generic;
using System.Linq;
using Dortenex.M.Sdk.Clients;
using Dortenex.M.Sdk.Contracts.Base;
using Dortenex.M.Sdk.Fluent.Common;
using Dortenex.M.Sdk.Fluent.Models;
using Dortenex.M.Sdk.Models.Base;
using Dortenex.M.Sdk.Utilities;

namespace Dortenex.M.Sdk.Fluent.Wrappers
{
    public class FluentEntityDefinitions
    {
        /// <summary>
        /// The same client instance is handed to every FluentEntityDefinition this class builds.
        /// </summary>
        private readonly IEntityDefinitionsClient _entityDefinitionsClient;

        public FluentEntityDefinitions(IEntityDefinitionsClient entityDefinitionsClient)
        {
            SdkGuard.NotNull(nameof(entityDefinitionsClient), entityDefinitionsClient);

            _entityDefinitionsClient = entityDefinitionsClient;
        }

        public FluentEntityDefinition Get(string name)
        {
            SdkGuard.NotNullOrWhiteSpace(nameof(name), name);

            var definition = AsyncUtil.RunSync(() => _entityDefinitionsClient.GetAsync(name));

            // A null result is passed on as null rather than wrapped.
            return definition == null ? null : new FluentEntityDefinition(definition, _entityDefinitionsClient);
        }

        public FluentEntityDefinition Get(long id)
        {
            SdkGuard.ValidId(nameof(id), id);

            var definition = AsyncUtil.RunSync(() => _entityDefinitionsClient.GetAsync(id));

            return definition == null ? null : new FluentEntityDefinition(definition, _entityDefinitionsClient);
        }

        public IEnumerable<FluentEntityDefinition> GetMany(IEnumerable<string> names)
        {
            // Materializes the names once, reusing the array if it already is one. The guard and
            // the client call then see the same items, and a lazy sequence is not enumerated
            // twice.
            var namesArray = names as string[] ?? names.ToArray();

            SdkGuard.NotNullOrWhiteSpaceEach(nameof(names), namesArray);

            IList<IEntityDefinition> definitions = AsyncUtil.RunSync(() => _entityDefinitionsClient.GetManyAsync(namesArray));

            // Select is lazy, so wrappers are created on each enumeration, and enumerating twice
            // yields distinct wrapper objects.
            return definitions?.Select(ed => new FluentEntityDefinition(ed, _entityDefinitionsClient)) ?? Enumerable.Empty<FluentEntityDefinition>();
        }

        public IEnumerable<FluentEntityDefinition> GetMany(IEnumerable<long> ids)
        {
            // Same single materialization as for names, so a lazy ids sequence is enumerated only
            // once.
            var idsArray = ids as long[] ?? ids.ToArray();

            SdkGuard.ValidIds(nameof(ids), idsArray);

            IList<IEntityDefinition> definitions = AsyncUtil.RunSync(() => _entityDefinitionsClient.GetManyAsync(idsArray));

            return definitions?.Select(ed => new FluentEntityDefinition(ed, _entityDefinitionsClient)) ?? Enumerable.Empty<FluentEntityDefinition>();
        }

        public FluentEntityDefinition New(string name)
        {
            SdkGuard.NotNull(nameof(name), name);

            // The definition is built locally with only Name set; no client call is made here.
            var definition = new EntityDefinition
            {
                Name = name
            };

            return new FluentEntityDefinition(definition, _entityDefinitionsClient);
        }
    }
}
