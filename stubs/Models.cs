// Stand-in for the Dortenex M SDK (the models of entities, definitions, member groups and relations),
// written from its callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Dortenex.M.Base.Querying.Linq;
using Dortenex.M.Framework.Essentials.LoadOptions;
using Dortenex.M.Sdk.Contracts.Base;

namespace Dortenex.M.Sdk.Models.Base
{
    public class EntityDefinition : IEntityDefinition
    {
        public long? Id { get; internal set; }
        public bool IsNew => Id == null;
        public string Name { get; set; }
        public string DisplayTemplate { get; set; }
        public bool IsTaxonomyItemDefinition { get; set; }
        public bool IsPathEnabledDefinition { get; set; }
        public bool IsManualSortingAllowed { get; set; }
        public bool IsSystemOwned { get; set; }
        public IDictionary<CultureInfo, string> Labels { get; private set; } = new Dictionary<CultureInfo, string>();
        public IList<IMemberGroup> MemberGroups { get; private set; } = new List<IMemberGroup>();

        internal EntityDefinition Copy()
        {
            var copy = (EntityDefinition)MemberwiseClone();
            copy.Labels = new Dictionary<CultureInfo, string>(Labels);
            copy.MemberGroups = MemberGroups.Select(mg => (IMemberGroup)((MemberGroup)mg).Copy()).ToList();
            return copy;
        }
    }

    public class MemberGroup : IMemberGroup
    {
        public string Name { get; set; }
        public string ContentGroup { get; set; }
        public IDictionary<CultureInfo, string> Labels { get; private set; } = new Dictionary<CultureInfo, string>();
        public bool IsSystemOwned { get; set; }
        public bool IsConditional => false;
        public bool IsSecured { get; set; }
        public IList<IMemberDefinition> MemberDefinitions { get; private set; } = new List<IMemberDefinition>();

        internal MemberGroup Copy()
        {
            var copy = (MemberGroup)MemberwiseClone();
            copy.Labels = new Dictionary<CultureInfo, string>(Labels);
            copy.MemberDefinitions = MemberDefinitions.Select(md => (IMemberDefinition)((RelationDefinition)md).Copy()).ToList();
            return copy;
        }
    }

    public class RelationDefinition : IRelationDefinition
    {
        public string Name { get; set; }
        public RelationRole Role { get; set; }
        public string AssociatedEntityDefinitionName { get; set; }
        public RelationCardinality Cardinality { get; set; }

        internal RelationDefinition Copy()
        {
            return (RelationDefinition)MemberwiseClone();
        }
    }

    /// <summary>
    /// An entity as the stand-in server keeps it: property values by name and culture (a null culture
    /// for plain values), and its relations.
    /// </summary>
    internal class Entity : IEntity, IQueryableEntity
    {
        private Dictionary<(string, CultureInfo), object> _values = new Dictionary<(string, CultureInfo), object>();

        public Entity(string definitionName, IReadOnlyList<CultureInfo> cultures, List<Relation> relations)
        {
            DefinitionName = definitionName;
            Cultures = cultures;
            Relations = relations;
        }

        public long? Id { get; set; }
        public string Identifier { get; set; }
        public bool IsNew => Id == null;
        public string DefinitionName { get; }
        public long? LockedBy => null;
        public DateTime? LockedOn => null;
        public bool IsPathRoot { get; set; }
        public bool InheritsSecurity { get; set; }
        public bool IsSystemOwned { get; set; }
        public long Version { get; set; }
        public IReadOnlyList<CultureInfo> Cultures { get; }
        public List<Relation> Relations { get; private set; }

        public object GetPropertyValue(string name)
        {
            return GetPropertyValue(name, null);
        }

        public object GetPropertyValue(string name, CultureInfo culture)
        {
            return _values.TryGetValue((name, culture), out var value) ? value : null;
        }

        public T GetPropertyValue<T>(string name)
        {
            return GetPropertyValue<T>(name, null);
        }

        public T GetPropertyValue<T>(string name, CultureInfo culture)
        {
            var value = GetPropertyValue(name, culture);
            if (value == null)
                return default;
            if (value is T typed)
                return typed;

            return (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T), CultureInfo.InvariantCulture);
        }

        public void SetPropertyValue(string name, object value)
        {
            SetPropertyValue(name, null, value);
        }

        public void SetPropertyValue(string name, CultureInfo culture, object value)
        {
            _values[(name, culture)] = value;
        }

        public T GetRelation<T>(string name) where T : class
        {
            return Relations.Where(r => r.Name == name).OfType<T>().FirstOrDefault();
        }

        public object Property(string name)
        {
            return GetPropertyValue(name);
        }

        public Entity Copy()
        {
            var copy = (Entity)MemberwiseClone();
            copy._values = new Dictionary<(string, CultureInfo), object>(_values);
            copy.Relations = Relations.Select(r => r.Copy()).ToList();
            return copy;
        }
    }

    /// <summary>
    /// A relation of an entity, holding the related entity ids; its subclass is its kind.
    /// </summary>
    internal class Relation
    {
        public string Name { get; set; }
        protected List<long> Ids { get; private set; } = new List<long>();

        protected long? Single
        {
            get { return Ids.Count == 0 ? null : Ids[0]; }
            set
            {
                Ids.Clear();
                if (value != null)
                    Ids.Add(value.Value);
            }
        }

        public Relation Copy()
        {
            var copy = (Relation)MemberwiseClone();
            copy.Ids = new List<long>(Ids);
            return copy;
        }

        /// <summary>
        /// The relation an entity gets for a relation definition: its role and cardinality pick the kind.
        /// </summary>
        public static Relation For(RelationDefinition definition)
        {
            Relation relation;
            if (definition.Role == RelationRole.Parent)
                relation = definition.Cardinality == RelationCardinality.OneToOne
                    ? new ParentToOneChildRelation()
                    : new ParentToManyChildrenRelation();
            else
                relation = definition.Cardinality == RelationCardinality.ManyToMany
                    ? new ChildToManyParentsRelation()
                    : new ChildToOneParentRelation();

            relation.Name = definition.Name;
            return relation;
        }
    }

    internal class ParentToManyChildrenRelation : Relation, IParentToManyChildrenRelation
    {
        public IList<long> Children => Ids;
    }

    internal class ParentToOneChildRelation : Relation, IParentToOneChildRelation
    {
        public long? Child { get => Single; set => Single = value; }
    }

    internal class ChildToManyParentsRelation : Relation, IChildToManyParentsRelation
    {
        public IList<long> Parents => Ids;
    }

    internal class ChildToOneParentRelation : Relation, IChildToOneParentRelation
    {
        public long? Parent { get => Single; set => Single = value; }
    }
}
