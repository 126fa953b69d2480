/*
 * Runs queries through the queryable wrapper over the fixture's server. It covers a LINQ filter on
 * definition name and property value, sort keys applied in order, skip and take, and a page
 * iterator. Each test saves entities with chosen ratings and checks the order in which they come
 * back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Dortenex.M.Base.Querying;
using Dortenex.M.Base.Querying.Linq;
using Dortenex.M.Sdk.Fluent.Wrappers;
using Xunit;

namespace Dortenex.M.Sdk.Fluent.Tests
{
    public class QueryTests
    {
        private readonly Fixture _given = new Fixture();

        [Fact]
        public async Task GetResultsFiltersOnAPropertyAndSorts()
        {
            SaveAssets(2, 5, 1, 3);
            // A Tag rated 9 passes the rating test, so only the check on definition name keeps it
            // out.
            _given.Save("Tag", ("Rating", 9));

            var results = await Query(e => e.DefinitionName == "Asset" && (int)e.Property("Rating") > 1)
                .WithSorting("Rating", SortFieldType.Property, QuerySortOrder.Descending)
                .GetResults();

            // Of the ratings 2, 5, 1 and 3, the filter drops 1, and the rest sort in descending
            // order to 5, 3, 2.
            Assert.Equal(new object[] { 5, 3, 2 }, results.Select(e => e["Rating"]));
        }

        [Fact]
        public async Task ALaterSortingBreaksTheTiesOfAnEarlierOne()
        {
            foreach (var (kind, rating) in new[] { ("b", 1), ("a", 2), ("b", 3), ("a", 1) })
                _given.Save("Asset", ("Kind", kind), ("Rating", rating));

            var results = await Query(e => true)
                .WithSorting("Kind", SortFieldType.Property)
                .WithSorting("Rating", SortFieldType.Property, QuerySortOrder.Descending)
                .GetResults();

            // Kind sorts in ascending order, so a comes before b. Within each kind, Rating sorts
            // in descending order, which gives a2, a1, then b3, b1.
            Assert.Equal(new[] { "a2", "a1", "b3", "b1" }, results.Select(e => $"{e["Kind"]}{e["Rating"]}"));
        }

        [Fact]
        public async Task SkipAndTakeCutTheResults()
        {
            SaveAssets(1, 2, 3, 4, 5);

            // Sorting on the system field Id keeps the save order 1 to 5. Skipping one and taking
            // two leaves ratings 2 and 3.
            var results = await Query(e => true).WithSorting("Id", SortFieldType.System).WithSkip(1).WithTake(2).GetResults();

            Assert.Equal(new object[] { 2, 3 }, results.Select(e => e["Rating"]));
        }

        [Fact]
        public void TheIteratorVisitsEveryPageOnceThenStops()
        {
            SaveAssets(5, 4, 3, 2, 1);
            // Take sets the page size, so five ratings sorted in ascending order give pages of 2,
            // 2 and 1.
            var iterator = Query(e => true).WithSorting("Rating", SortFieldType.Property).WithTake(2).GetIterator();

            var pages = new List<object[]>();
            while (iterator.MoveNext())
                pages.Add(iterator.Current.Select(e => e["Rating"]).ToArray());

            Assert.Equal(new[] { new object[] { 1, 2 }, new object[] { 3, 4 }, new object[] { 5 } }, pages);
            // After the last page, MoveNext is expected to keep returning false.
            Assert.False(iterator.MoveNext());
        }

        private void SaveAssets(params int[] ratings)
        {
            foreach (var rating in ratings)
                _given.Save("Asset", ("Rating", rating));
        }

        private FluentQueryableEntities Query(Expression<Func<IQueryableEntity, bool>> filter)
        {
            // The filter is wrapped into the query's function over the starting entities, and the
            // same server fills both service arguments.
            return new FluentQueryableEntities(q => q.Where(filter), _given.Server, _given.Server, _given.Configuration);
        }
    }
}
