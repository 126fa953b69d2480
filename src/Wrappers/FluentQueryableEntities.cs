/*
 * Builds an entity query from a LINQ-style function, lets callers chain sorting, skip and take
 * onto it, and then runs it either as one request or through an iterator. The Query is created
 * once in the constructor and changed in place by each With call, and each of those calls returns
 * this. Settings must therefore be applied before GetResults or GetIterator, and they persist for
 * later calls on the same instance. Results come back as FluentEntity wrappers that share the
 * entities client and load configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dortenex.M.Base.Querying;
using Dortenex.M.Base.Querying.Linq;
using Dortenex.M.Framework.Essentials.LoadConfigurations;
using Dortenex.M.Sdk.Clients;
using Dortenex.M.Sdk.Contracts.Base;
using Dortenex.M.Sdk.Contracts.Querying.Generic;
using Dortenex.M.Sdk.Fluent.Models;
using Dortenex.M.Sdk.Utilities;

namespace Dortenex.M.Sdk.Fluent.Wrappers
{
    public class FluentQueryableEntities
    {
        private readonly Query _query;
        private readonly IQueryingClient _queryingClient;
        private readonly IEntitiesClient _entitiesClient;
        private readonly IEntityLoadConfiguration _entityLoadConfiguration;

        public FluentQueryableEntities(Func<QueryableEntities<IQueryableEntity>, IQueryable<IQueryableEntity>> queryFunc, IQueryingClient queryingClient, IEntitiesClient entitiesClient, IEntityLoadConfiguration entityLoadConfiguration)
        {
            SdkGuard.NotNull(nameof(queryFunc), queryFunc);
            SdkGuard.NotNull(nameof(queryingClient), queryingClient);
            SdkGuard.NotNull(nameof(entitiesClient), entitiesClient);
            SdkGuard.NotNull(nameof(entityLoadConfiguration), entityLoadConfiguration);

            // The query function is turned into a Query only here; later calls change only its
            // sorting and paging.
            _query = Query.CreateQuery(queryFunc);
            _queryingClient = queryingClient;
            _entitiesClient = entitiesClient;
            _entityLoadConfiguration = entityLoadConfiguration;
        }

        public FluentQueryableEntities WithSorting(string field, SortFieldType fieldType, QuerySortOrder order = QuerySortOrder.Ascending, string culture = null)
        {
            // Copies the existing sortings into a new list and appends one, so keys accumulate in
            // call order: WithSorting("a", ...) then WithSorting("b", ...) gives [a, b]. A null
            // Sorting starts from an empty list.
            _query.Sorting = new List<Sorting>(_query.Sorting ?? Enumerable.Empty<Sorting>())
            {
                new Sorting
                {
                    Field = field,
                    FieldType = fieldType,
                    Order = order,
                    Culture = culture
                }
            };

            return this;
        }

        public FluentQueryableEntities WithSkip(int? skip)
        {
            // Overwrites any earlier value; passing null stores null.
            _query.Skip = skip;
            return this;
        }

        public FluentQueryableEntities WithTake(int? take)
        {
            // Like skip, this replaces the previous take, including with null.
            _query.Take = take;
            return this;
        }

        public async Task<IEnumerable<FluentEntity>> GetResults()
        {
            // Unlike the other wrappers, this path is awaited rather than run through
            // AsyncUtil.RunSync.
            var res = await _queryingClient.QueryAsync(_query, _entityLoadConfiguration);

            // The Select is lazy, so FluentEntity wrappers are built on each enumeration of the
            // returned sequence.
            return res.Items.Select(entity => new FluentEntity(entity, _entitiesClient, _entityLoadConfiguration));
        }

        public FluentEntitiesIterator GetIterator()
        {
            // The iterator is created from the shared Query object and the load configuration.
            var iterator = _queryingClient.CreateEntityIterator(_query, _entityLoadConfiguration);

            return new FluentEntitiesIterator(iterator, _entitiesClient, _entityLoadConfiguration);
        }
    }
}
