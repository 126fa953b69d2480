/*
 * Gives a member group a fluent wrapper whose properties read and write the wrapped object
 * directly. The add and remove methods change its member definitions list in place and return the
 * same wrapper, so calls can be chained.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dortenex.M.Framework.Essentials.LoadOptions;
using Dortenex.M.Sdk.Contracts.Base;
using Dortenex.M.Sdk.Models.Base;
using Dortenex.M.Sdk.Utilities;

namespace Dortenex.M.Sdk.Fluent.Models
{
    public class FluentMemberGroup
    {
        public FluentMemberGroup(IMemberGroup memberGroup)
        {
            SdkGuard.NotNull(nameof(memberGroup), memberGroup);

            Object = memberGroup;
        }

        public IMemberGroup Object { get; }
        public string Name { get => Object.Name; set => Object.Name = value; }
        public string ContentGroup { get => Object.ContentGroup; set => Object.ContentGroup = value; }
        public IDictionary<System.Globalization.CultureInfo, string> Labels { get => Object.Labels; }
        public bool IsSystemOwned { get => Object.IsSystemOwned; set => Object.IsSystemOwned = value; }
        public bool IsConditional { get => Object.IsConditional; }
        public bool IsSecured { get => Object.IsSecured; set => Object.IsSecured = value; }

        /// <summary>
        /// Only the entity definition's name goes into the relation, and a null entityDefinition
        /// throws when that name is read. The initializer runs after Name, Role and the associated
        /// name are set, so it can override them, and it runs before the definition joins the list.
        /// </summary>
        public FluentMemberGroup AddRelationDefinition(string name, RelationRole role, FluentEntityDefinition entityDefinition, Action<IRelationDefinition> initializer = null)
        {
            var relationDefinition = new RelationDefinition
            {
                Name = name,
                Role = role,
                AssociatedEntityDefinitionName = entityDefinition.Name
            };

            if (null != initializer)
            {
                initializer(relationDefinition);
            }

            Object.MemberDefinitions.Add(relationDefinition);
            return this;
        }

        public FluentMemberGroup RemoveDefinition(string name)
        {
            // Names match ignoring case. Only the first match is removed, and an unknown name
            // leaves the list as it was.
            var memberDefinition = Object.MemberDefinitions.FirstOrDefault(md => md.Name.Equals(name, StringComparison.OrdinalIgnoreCase));

            if (null != memberDefinition)
            {
                Object.MemberDefinitions.Remove(memberDefinition);
            }

            return this;
        }
    }
}
