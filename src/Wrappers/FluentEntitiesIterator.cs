using System.Collections.Generic;
using System.Linq;
using Dortenex.M.Framework.Essentials.LoadConfigurations;
using Dortenex.M.Sdk.Clients;
using Dortenex.M.Sdk.Contracts.Base;
using Dortenex.M.Sdk.Contracts.Querying.Generic;
using Dortenex.M.Sdk.Fluent.Common;
using Dortenex.M.Sdk.Fluent.Models;
using Dortenex.M.Sdk.Utilities;

namespace Dortenex.M.Sdk.Fluent.Wrappers
{
    /// <summary>
    /// Pages through a query's results, blocking on each page, and wraps every entity of the page as a
    /// <see cref="FluentEntity"/>.
    /// </summary>
    public class FluentEntitiesIterator
    {
        private readonly IQueryIterator<IEntity> _iterator;
        private readonly IEntitiesClient _entitiesClient;
        private readonly IEntityLoadConfiguration _entityLoadConfiguration;

        public FluentEntitiesIterator(IQueryIterator<IEntity> iterator, IEntitiesClient entitiesClient, IEntityLoadConfiguration entityLoadConfiguration)
        {
            SdkGuard.NotNull(nameof(iterator), iterator);
            SdkGuard.NotNull(nameof(entitiesClient), entitiesClient);

            _iterator = iterator;
            _entitiesClient = entitiesClient;
            _entityLoadConfiguration = entityLoadConfiguration;
        }

        /// <summary>
        ///     Gets the page read by the last <see cref="MoveNext"/> that answered true.
        /// </summary>
        public IList<FluentEntity> Current { get; private set; }

        /// <summary>
        ///     Reads the next page; false when no entity is left.
        /// </summary>
        public bool MoveNext()
        {
            if (!AsyncUtil.RunSync(() => _iterator.MoveNextAsync()))
                return false;

            Current = _iterator.Current.Items
                               .Select(entity => new FluentEntity(entity, _entitiesClient, _entityLoadConfiguration))
                               .ToList();
            return true;
        }
    }
}
