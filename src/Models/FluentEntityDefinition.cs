using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Dortenex.M.Sdk.Clients;
using Dortenex.M.Sdk.Fluent.Common;
using Dortenex.M.Sdk.Utilities;
using Dortenex.M.Sdk.Contracts.Base;
using Dortenex.M.Framework.Essentials.LoadConfigurations;
using Dortenex.M.Sdk.Models.Base;

namespace Dortenex.M.Sdk.Fluent.Models
{
    /// <summary>
    ///     Wraps <see cref="IEntityDefinition"/> to provide more Fluent experience.
    /// </summary>
    public class FluentEntityDefinition
    {
        private readonly IEntityDefinitionsClient _entityDefinitionsClient;

        public FluentEntityDefinition(IEntityDefinition entityDefinition, IEntityDefinitionsClient entityDefinitionsClient)
        {
            SdkGuard.NotNull(nameof(entityDefinition), entityDefinition);
            SdkGuard.NotNull(nameof(entityDefinitionsClient), entityDefinitionsClient);

            Object = entityDefinition;
            _entityDefinitionsClient = entityDefinitionsClient;
        }

        /// <summary>
        ///     Gets the underlying <see cref="IEntityDefinition"/> represented by this <see cref="FluentEntityDefinition"/>
        /// </summary>
        public IEntityDefinition Object { get; private set; }

        /// <inheritdoc cref="IEntityDefinition.Id" />
        public long? Id => Object.Id;

        /// <inheritdoc cref="IEntityDefinition.IsNew" />
        public bool IsNew => Object.IsNew;

        /// <inheritdoc cref="IEntityDefinition.Name" />
        public string Name => Object.Name;

        /// <inheritdoc cref="IEntityDefinition.DisplayTemplate" />
        public string DisplayTemplate
        {
            get { return Object.DisplayTemplate; }
            set { Object.DisplayTemplate = value; }
        }

        /// <inheritdoc cref="IEntityDefinition.IsTaxonomyItemDefinition" />
        public bool IsTaxonomyItemDefinition
        {
            get { return Object.IsTaxonomyItemDefinition; }
            set { Object.IsTaxonomyItemDefinition = value; }
        }

        /// <inheritdoc cref="IEntityDefinition.IsPathEnabledDefinition" />
        public bool IsPathEnabledDefinition
        {
            get { return Object.IsPathEnabledDefinition; }
            set { Object.IsPathEnabledDefinition = value; }
        }

        /// <inheritdoc cref="IEntityDefinition.IsManualSortingAllowed" />
        public bool IsManualSortingAllowed
        {
            get { return Object.IsManualSortingAllowed; }
            set { Object.IsManualSortingAllowed = value; }
        }

        /// <inheritdoc cref="IEntityDefinition.IsSystemOwned" />
        public bool IsSystemOwned
        {
            get { return Object.IsSystemOwned; }
            set { Object.IsSystemOwned = value; }
        }

        /// <inheritdoc cref="IEntityDefinition.Labels" />
        public IDictionary<CultureInfo, string> Labels => Object.Labels;

        /// <summary>
        ///     Saves the current entity definition object.
        /// </summary>
        public FluentEntityDefinition Save()
        {
            // The definition is saved, then read back by the returned id, so Object holds the
            // server's version. This fetch takes no load configuration.
            long newId = AsyncUtil.RunSync(() => _entityDefinitionsClient.SaveAsync(Object));
            Object = AsyncUtil.RunSync(() => _entityDefinitionsClient.GetAsync(newId));

            return this;
        }

        /// <summary>
        ///     Deletes the underlying <see cref="IEntityDefinition"/>, if the source <see cref="IEntityDefinition"/> has
        ///     an identifier.
        /// </summary>
        public void Delete()
        {
            // A definition with no id is never deleted; Object is kept either way.
            if (Object.Id != null)
                AsyncUtil.RunSync(() => _entityDefinitionsClient.DeleteAsync(Object.Id.Value));
        }

        /// <summary>
        ///     Reloads/Gets again the underlying loaded <see cref="IEntityDefinition"/>.
        /// </summary>
        /// <remarks>
        ///     If the underlying <see cref="IEntityDefinition"/> has no identifier, we will look
        ///     for the definition by its name. If it has an identifier, we will look 
        ///     it up by its identifier.
        /// </remarks>
        public FluentEntityDefinition Reload()
        {
            // Without an id the definition is looked up by Name; a null answer sets Object to
            // null.
            Object = Object.Id == null
                ? AsyncUtil.RunSync(() => _entityDefinitionsClient.GetAsync(Object.Name))
                : AsyncUtil.RunSync(() => _entityDefinitionsClient.GetAsync(Object.Id.Value));

            return this;
        }

        /// <summary>
        ///     Adds a new member group on the current entity definition.
        /// </summary>
        /// <param name="name">The name of the new member group.</param>
        public FluentEntityDefinition NewMemberGroup(string name, Action<FluentMemberGroup> initializer = null)
        {
            // The name is not checked, so an empty or duplicate name is added as it stands.
            var memberGroup = new MemberGroup
                              {
                                  Name = name
                              };

            // The initializer runs before the group is added, so an exception in it leaves the
            // definition unchanged.
            if (initializer != null) 
                initializer(new FluentMemberGroup(memberGroup));

            Object.MemberGroups.Add(memberGroup);

            return this;
        }

        /// <summary>
        /// Executes a delegate to a member group object of a given name.
        /// </summary>
        /// <param name="name">The name of the member group.</param>
        /// <param name="operations">The delegate to execute with the member group object as an input. Use this to call methods and access the properties associated with the operation.</param>
        public FluentEntityDefinition MemberGroup(string name, Action<FluentMemberGroup> operations = null)
        {
            // Names match case-insensitively and the first match wins; a group with a null Name
            // throws here.
            var existingMemberGroup =
                Object.MemberGroups.FirstOrDefault(
                    mg => mg.Name.Equals(name, StringComparison.OrdinalIgnoreCase));

            // An unknown name is ignored and the operations never run.
            if (existingMemberGroup == null)
                return this;

            operations?.Invoke(new FluentMemberGroup(existingMemberGroup));

            return this;
        }

        /// <summary>
        ///     Deletes existing <see cref="IMemberGroup"/> with the given name.
        /// </summary>
        /// <param name="name">The name of the member group.</param>
        public FluentEntityDefinition DeleteMemberGroup(string name)
        {
            // Same case-insensitive, first-match lookup as MemberGroup, so only one of several
            // duplicate groups is removed.
            var existingMemberGroup =
                Object.MemberGroups.FirstOrDefault(
                    mg => mg.Name.Equals(name, StringComparison.OrdinalIgnoreCase));

            if (existingMemberGroup == null)
                return this;

            // The removal only changes the local object; the server sees it only after Save.
            Object.MemberGroups.Remove(existingMemberGroup);

            return this;
        }

        /// <summary>
        ///     Deletes an existing relation by name, looping in all existing member groups.
        /// </summary>
        /// <param name="name">The name of the relation to delete.</param>
        public FluentEntityDefinition DeleteRelation(string name)
        {
            // Only relation definitions are considered; other member definitions with the same
            // name are left alone.
            foreach (var memberGroup in Object.MemberGroups)
            {
                var existingRelation =
                    memberGroup.MemberDefinitions
                               .OfType<RelationDefinition>()
                               .FirstOrDefault(
                                   r => r.Name.Equals(name, StringComparison.OrdinalIgnoreCase));

                if (existingRelation == null)
                    continue;

                memberGroup.MemberDefinitions.Remove(existingRelation);
                // The loop stops after the first match, so a same-named relation in a later group
                // stays.
                break;
            }

            return this;
        }
    }
}
