// Stand-in for the Dortenex M SDK (load configurations and options), written from its callers.
using System.Collections.Generic;
using System.Globalization;

namespace Dortenex.M.Framework.Essentials.LoadConfigurations
{
    using Dortenex.M.Framework.Essentials.LoadOptions;

    public interface IEntityLoadConfiguration
    {
        CultureLoadOption CultureLoadOption { get; }
    }

    public class EntityLoadConfiguration : IEntityLoadConfiguration
    {
        public static readonly EntityLoadConfiguration Full = new EntityLoadConfiguration(CultureLoadOption.All);

        public EntityLoadConfiguration(CultureLoadOption cultureLoadOption)
        {
            CultureLoadOption = cultureLoadOption;
        }

        public CultureLoadOption CultureLoadOption { get; }
    }
}

namespace Dortenex.M.Framework.Essentials.LoadOptions
{
    /// <summary>
    /// The cultures an entity loads; naming none, as <see cref="All"/> does, loads every culture.
    /// </summary>
    public class CultureLoadOption
    {
        public static readonly CultureLoadOption All = new CultureLoadOption();

        public CultureLoadOption(params CultureInfo[] cultures)
        {
            Cultures = cultures;
        }

        public IReadOnlyList<CultureInfo> Cultures { get; }
    }

    public enum RelationRole
    {
        Parent,
        Child
    }

    /// <summary>
    /// How many parents and children a relation allows, read as parents to children.
    /// </summary>
    public enum RelationCardinality
    {
        OneToMany,
        ManyToMany,
        OneToOne
    }
}
