// Stand-in for the Dortenex M SDK (queries and what their LINQ functions read), written from its callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Dortenex.M.Base.Querying.Linq;

namespace Dortenex.M.Base.Querying
{
    public class Query
    {
        private Query(Func<QueryableEntities<IQueryableEntity>, IQueryable<IQueryableEntity>> filter)
        {
            Filter = filter;
        }

        internal Func<QueryableEntities<IQueryableEntity>, IQueryable<IQueryableEntity>> Filter { get; }

        /// <summary>
        /// The sort keys in order: each later key breaks the ties of the ones before it.
        /// </summary>
        public IList<Sorting> Sorting { get; set; }
        public int? Skip { get; set; }
        public int? Take { get; set; }

        public static Query CreateQuery(Func<QueryableEntities<IQueryableEntity>, IQueryable<IQueryableEntity>> filter)
        {
            return new Query(filter);
        }
    }

    public class Sorting
    {
        public string Field { get; set; }
        public SortFieldType FieldType { get; set; }
        public QuerySortOrder Order { get; set; }

        /// <summary>
        /// The culture name whose value of a per-culture property is sorted on; null for a plain one.
        /// </summary>
        public string Culture { get; set; }
    }

    /// <summary>
    /// Whether a sort field names a property or a system field of the entity, such as Id or Version.
    /// </summary>
    public enum SortFieldType
    {
        Property,
        System
    }

    public enum QuerySortOrder
    {
        Ascending,
        Descending
    }
}

namespace Dortenex.M.Base.Querying.Linq
{
    /// <summary>
    /// What a query's LINQ function reads of an entity.
    /// </summary>
    public interface IQueryableEntity
    {
        string DefinitionName { get; }
        object Property(string name);
    }

    /// <summary>
    /// The entities a query starts from, as an IQueryable that LINQ runs over in memory.
    /// </summary>
    public class QueryableEntities<T> : IQueryable<T>
    {
        private readonly IQueryable<T> _source;

        internal QueryableEntities(IEnumerable<T> source)
        {
            _source = source.AsQueryable();
        }

        public Type ElementType => _source.ElementType;
        public Expression Expression => _source.Expression;
        public IQueryProvider Provider => _source.Provider;

        public IEnumerator<T> GetEnumerator()
        {
            return _source.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
