using System;
using System.Collections.Generic;
using Dortenex.M.Sdk.Clients;
using Dortenex.M.Sdk.Fluent.Common;
using Dortenex.M.Sdk.Utilities;
using Dortenex.M.Sdk.Contracts.Base;
using Dortenex.M.Framework.Essentials.LoadConfigurations;

namespace Dortenex.M.Sdk.Fluent.Models
{
    /// <summary>
    ///     Returns a fluent model of <see cref="IEntity"/>, offering users 
    ///     the ability to 'execute' 'fluent' <see cref="IEntitiesClient"/> 
    ///     operations on the source <see cref="IEntity"/>.
    /// </summary>
    public class FluentEntity
    {
        private readonly IEntitiesClient _entities;
        /// <summary>
        /// The load configuration may be null; it is passed as it is to every GetAsync made by Save
        /// and Reload.
        /// </summary>
        private readonly IEntityLoadConfiguration _entityLoadConfiguration;

        /// <summary>
        /// The entity and client are required; the load configuration is optional and may stay
        /// null.
        /// </summary>
        public FluentEntity(IEntity entity, IEntitiesClient entities,
                            IEntityLoadConfiguration entityLoadConfiguration = null)
        {
            SdkGuard.NotNull(nameof(entity), entity);
            SdkGuard.NotNull(nameof(entities), entities);

            // Object is publicly settable, and Save and Reload replace it, so a reference taken
            // from it earlier can point at a stale instance.
            Object = entity;

            _entities = entities;
            _entityLoadConfiguration = entityLoadConfiguration;
        }

        /// <summary>
        ///     Gets the underlying <see cref="IEntity"/> this instance represents.
        /// </summary>
        public IEntity Object { get; set; }

        /// <summary>
        ///     Gets the identifier of the underlying <see cref="IEntity"/>.
        /// </summary>
        public long? Id => Object.Id;

        /// <summary>
        ///     Gets or sets the identifier of the underlying <see cref="IEntity"/>.
        /// </summary>
        public string Identifier
        {
            get { return Object.Identifier; }
            set { Object.Identifier = value; }
        }

        /// <inheritdoc cref="IEntity.IsNew" />
        public bool IsNew => Object.IsNew;

        /// <inheritdoc cref="IEntity.DefinitionName" />
        public string DefinitionName => Object.DefinitionName;

        /// <inheritdoc cref="IEntity.LockedBy" />
        public long? LockedBy => Object.LockedBy;

        /// <inheritdoc cref="IEntity.LockedOn" />
        public DateTime? LockedOn => Object.LockedOn;

        /// <inheritdoc cref="IEntity.IsPathRoot" />
        public bool IsPathRoot
        {
            get { return Object.IsPathRoot; }
            set { Object.IsPathRoot = value; }
        }

        /// <inheritdoc cref="IEntity.InheritsSecurity" />
        public bool InheritsSecurity
        {
            get { return Object.InheritsSecurity; }
            set { Object.InheritsSecurity = value; }
        }

        /// <inheritdoc cref="IEntity.IsSystemOwned" />
        public bool IsSystemOwned
        {
            get { return Object.IsSystemOwned; }
            set { Object.IsSystemOwned = value; }
        }

        /// <inheritdoc cref="IEntity.Version" />
        public long Version => Object.Version;

        /// <inheritdoc cref="IEntity.Cultures" />
        public IReadOnlyList<System.Globalization.CultureInfo> Cultures => Object.Cultures;

        /// <summary>
        ///     Indexer to get or set property values (non-culture) by its name.
        /// </summary>
        /// <param name="name">Name of the property to get or set.</param>
        public object this[string name]
        {
            get { return Object.GetPropertyValue(name); }
            set { Object.SetPropertyValue(name, value); }
        }

        /// <summary>
        ///     Indexer to get or set property values (culture-dependent) by its name.
        /// </summary>
        /// <param name="name">Name of the property to get or set.</param>
        public object this[string name, System.Globalization.CultureInfo cultureInfo]
        {
            get { return Object.GetPropertyValue(name, cultureInfo); }
            set { Object.SetPropertyValue(name, cultureInfo, value); }
        }

        /// <summary>
        /// Sets the property value.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        public FluentEntity SetPropertyValue(string name, object value)
        {
            Object.SetPropertyValue(name, value);
            return this;
        }

        /// <summary>
        /// Sets the property value.
        /// </summary>
        /// <param name="name">The name of the property.</param>
        /// <param name="culture">The culture.</param>
        /// <param name="value">The value to set.</param>
        public FluentEntity SetPropertyValue(string name, System.Globalization.CultureInfo culture, object value)
        {
            Object.SetPropertyValue(name, culture, value);
            return this;
        }

        /// <summary>
        /// Gets the property value of a given property and acccesses that value in a FluentEntity object.
        /// </summary>
        /// <typeparam name="T">The value type.</typeparam>
        /// <param name="name">The name of the property.</param>
        /// <param name="propertyValueAccessor">Accessor to retrieve the property value.</param>
        public FluentEntity GetPropertyValue<T>(string name, Action<T> propertyValueAccessor)
        {
            // The value is read and handed to the accessor at once, so a later change to the
            // entity is not seen through it; a null accessor throws here.
            propertyValueAccessor.Invoke(Object.GetPropertyValue<T>(name));
            return this;
        }

        /// <summary>
        /// Gets the property value of a given property and acccesses that value in a FluentEntity object.
        /// </summary>
        /// <typeparam name="T">The value type.</typeparam>
        /// <param name="name">The name of the property.</param>
        /// <param name="culture">The culture.</param>
        /// <param name="propertyValueAccessor">Accessor to retrieve the property value.</param>
        public FluentEntity GetPropertyValue<T>(string name, System.Globalization.CultureInfo culture, Action<T> propertyValueAccessor)
        {
            propertyValueAccessor.Invoke(Object.GetPropertyValue<T>(name, culture));
            return this;
        }

        /// <summary>
        ///     Saves the current entity object.
        /// </summary>
        public FluentEntity Save()
        {
            // The entity is saved first, then fetched again by the id the server returns, so
            // Object shows the stored state, including the id given to a new entity.
            long newId = AsyncUtil.RunSync(() => _entities.SaveAsync(Object));
            // If this fetch returns null, Object becomes null and later members on this wrapper
            // will throw.
            Object = AsyncUtil.RunSync(() => _entities.GetAsync(newId, _entityLoadConfiguration));

            return this;
        }

        /// <summary>
        ///     Deletes the underlying <see cref="IEntity"/>, if the source <see cref="IEntity"/> has
        ///     an identifier.
        /// </summary>
        public void Delete()
        {
            // A new entity without an id is never sent for deletion; in that case the call does
            // nothing. Object is kept after deletion, so the wrapper still holds the old data.
            if (Object.Id != null)
                AsyncUtil.RunSync(() => _entities.DeleteAsync(Object.Id.Value));
        }

        /// <summary>
        ///     Reloads/Gets again the underlying loaded <see cref="IEntity"/>.
        /// </summary>
        /// <remarks>
        ///     If the underlying <see cref="IEntity"/> has no identifier, we will look
        ///     for the entity by its identifier. If it has an identifier, we will look 
        ///     it up by its identifier.
        /// </remarks>
        public FluentEntity Reload()
        {
            // An unsaved entity, having no id, is looked up by its Identifier string instead; a
            // null answer replaces Object with null.
            Object = Object.Id == null ? AsyncUtil.RunSync(() => _entities.GetAsync(Object.Identifier, _entityLoadConfiguration)) :
                                         AsyncUtil.RunSync(() => _entities.GetAsync(Object.Id.Value, _entityLoadConfiguration));

            return this;
        }

        /// <summary>
        /// Executes a delegate to a member object of a given relation.
        /// </summary>
        /// <param name="relationName">The name of the relation.</param>
        /// <param name="relationDelegate">The delegate to execute with the relation object as an input. Use this to call methods and access the properties associated with the operation.</param>
        public FluentEntity Parents(string relationName, Action<IChildToManyParentsRelation> relationDelegate)
        {
            // When the relation is not found, the delegate is never called and the chain goes on
            // quietly.
            var relation = Object.GetRelation<IChildToManyParentsRelation>(relationName);
            if (relation != null)
                relationDelegate(relation);

            return this;
        }

        /// <summary>
        /// Executes a delegate to a member object of a given relation.
        /// </summary>
        /// <param name="relationName">The name of the relation.</param>
        /// <param name="relationDelegate">The delegate to execute with the relation object as an input. Use this to call methods and access the properties associated with the operation.</param>
        public FluentEntity Parent(string relationName, Action<IChildToOneParentRelation> relationDelegate)
        {
            // Same rule as Parents: the delegate runs only when a relation of this type exists.
            var relation = Object.GetRelation<IChildToOneParentRelation>(relationName);
            if (relation != null)
                relationDelegate(relation);

            return this;
        }

        /// <summary>
        /// Executes a delegate to a member object of a given relation.
        /// </summary>
        /// <param name="relationName">The name of the relation.</param>
        /// <param name="relationDelegate">The delegate to execute with the relation object as an input. Use this to call methods and access the properties associated with the operation.</param>
        public FluentEntity Children(string relationName, Action<IParentToManyChildrenRelation> relationDelegate)
        {
            // The delegate runs only when a relation of this type exists; otherwise nothing
            // happens.
            var relation = Object.GetRelation<IParentToManyChildrenRelation>(relationName);
            if (relation != null)
                relationDelegate(relation);

            return this;
        }

        /// <summary>
        /// Executes a delegate to a member object of a given relation.
        /// </summary>
        /// <param name="relationName">The name of the relation.</param>
        /// <param name="relationDelegate">The delegate to execute with the relation object as an input. Use this to call methods and access the properties associated with the operation.</param>
        public FluentEntity Child(string relationName, Action<IParentToOneChildRelation> relationDelegate)
        {
            // The delegate runs only when a relation of this type exists; otherwise nothing
            // happens.
            var relation = Object.GetRelation<IParentToOneChildRelation>(relationName);
            if (relation != null)
                relationDelegate(relation);

            return this;
        }
    }
}
