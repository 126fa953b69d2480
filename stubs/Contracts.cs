// Stand-in for the Dortenex M SDK (the contracts of entities, definitions, relations and query results),
// written from its callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Dortenex.M.Framework.Essentials.LoadOptions;

namespace Dortenex.M.Sdk.Contracts.Base
{
    public interface IEntity
    {
        long? Id { get; }
        string Identifier { get; set; }
        bool IsNew { get; }
        string DefinitionName { get; }
        long? LockedBy { get; }
        DateTime? LockedOn { get; }
        bool IsPathRoot { get; set; }
        bool InheritsSecurity { get; set; }
        bool IsSystemOwned { get; set; }
        long Version { get; }
        IReadOnlyList<CultureInfo> Cultures { get; }
        object GetPropertyValue(string name);
        object GetPropertyValue(string name, CultureInfo culture);
        T GetPropertyValue<T>(string name);
        T GetPropertyValue<T>(string name, CultureInfo culture);
        void SetPropertyValue(string name, object value);
        void SetPropertyValue(string name, CultureInfo culture, object value);

        /// <summary>
        /// The relation of that name and kind, or null when the entity has none.
        /// </summary>
        T GetRelation<T>(string name) where T : class;
    }

    public interface IEntityDefinition
    {
        long? Id { get; }
        bool IsNew { get; }
        string Name { get; }
        string DisplayTemplate { get; set; }
        bool IsTaxonomyItemDefinition { get; set; }
        bool IsPathEnabledDefinition { get; set; }
        bool IsManualSortingAllowed { get; set; }
        bool IsSystemOwned { get; set; }
        IDictionary<CultureInfo, string> Labels { get; }
        IList<IMemberGroup> MemberGroups { get; }
    }

    public interface IMemberGroup
    {
        string Name { get; set; }
        string ContentGroup { get; set; }
        IDictionary<CultureInfo, string> Labels { get; }
        bool IsSystemOwned { get; set; }
        bool IsConditional { get; }
        bool IsSecured { get; set; }
        IList<IMemberDefinition> MemberDefinitions { get; }
    }

    public interface IMemberDefinition
    {
        string Name { get; }
    }

    public interface IRelationDefinition : IMemberDefinition
    {
        RelationCardinality Cardinality { get; set; }
    }

    public interface IParentToManyChildrenRelation
    {
        IList<long> Children { get; }
    }

    public interface IParentToOneChildRelation
    {
        long? Child { get; set; }
    }

    public interface IChildToManyParentsRelation
    {
        IList<long> Parents { get; }
    }

    public interface IChildToOneParentRelation
    {
        long? Parent { get; set; }
    }
}

namespace Dortenex.M.Sdk.Contracts.Querying.Generic
{
    public class QueryResult<T>
    {
        public IList<T> Items { get; set; }
    }

    /// <summary>
    /// Walks a query's results one page at a time; Current is the page MoveNextAsync last read.
    /// </summary>
    public interface IQueryIterator<T>
    {
        QueryResult<T> Current { get; }
        Task<bool> MoveNextAsync();
    }
}
