using System.Globalization;
using Dortenex.M.Framework.Essentials.LoadConfigurations;
using Dortenex.M.Framework.Essentials.LoadOptions;
using Dortenex.M.Sdk.Fluent.Models;
using Dortenex.M.Sdk.Fluent.Wrappers;
using Dortenex.M.Sdk.Stubs;

namespace Dortenex.M.Sdk.Fluent.Tests
{
    /// <summary>
    /// One stand-in server with the wrappers joined to it as a caller joins them.
    /// </summary>
    internal class Fixture
    {
        public static readonly CultureInfo English = CultureInfo.GetCultureInfo("en-US");

        public readonly InMemoryServer Server = new InMemoryServer();
        public readonly EntityLoadConfiguration Configuration = new EntityLoadConfiguration(new CultureLoadOption(English));

        public FluentEntityDefinitions Definitions => new FluentEntityDefinitions(Server);
        public FluentEntityFactory Factory => new FluentEntityFactory(Server, Server, Configuration);

        /// <summary>
        /// Saves an entity of the definition with these values, saving the definition first when there is none.
        /// </summary>
        public FluentEntity Save(string definition, params (string Name, object Value)[] values)
        {
            if (Definitions.Get(definition) == null)
                Definitions.New(definition).Save();

            var entity = Factory.Create(definition);
            foreach (var (name, value) in values)
                entity.SetPropertyValue(name, value);

            return entity.Save();
        }
    }
}
